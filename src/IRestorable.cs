/// <summary>
/// Keeps a copy of its saved state in memory and can write it back.
/// </summary>
public interface IRestorable
{
    void Backup();

    void Restore();
}

/// <summary>
/// An instance that InstancePool hands out again and again: Init when it is popped, Dispose when it is pushed back.
/// </summary>
public interface IReservedInstance
{
    void Init();
    void Dispose();
}

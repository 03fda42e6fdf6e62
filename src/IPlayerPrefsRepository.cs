public interface IPlayerPrefsRepository : IReadOnlyPlayerPrefsRepository
{
    /// <summary>
    /// Stores the value as JSON.
    /// </summary>
    void Set<T>(string key, T value);

    void SetBool(string key, bool value);
}

/// <summary>
/// Reads values kept in PlayerPrefs: objects as JSON strings, flags as 0 or 1.
/// </summary>
public interface IReadOnlyPlayerPrefsRepository
{
    /// <summary>
    /// The stored JSON, or defaultJson when the key is absent, read as T.
    /// </summary>
    T Get<T>(string key, string defaultJson);

    bool GetBool(string key, bool defaultValue);
}

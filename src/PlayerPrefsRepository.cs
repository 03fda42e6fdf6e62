using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Base of the repositories kept in PlayerPrefs. Its members are reached through the two
/// interfaces, so a subclass states whether it reads or writes.
/// </summary>
public abstract class PlayerPrefsRepository : IPlayerPrefsRepository
{
    T IReadOnlyPlayerPrefsRepository.Get<T>(string key, string defaultJson)
    {
        return JsonConvert.DeserializeObject<T>(PlayerPrefs.GetString(key, defaultJson));
    }

    bool IReadOnlyPlayerPrefsRepository.GetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    void IPlayerPrefsRepository.Set<T>(string key, T value)
    {
        PlayerPrefs.SetString(key, JsonConvert.SerializeObject(value));
    }

    void IPlayerPrefsRepository.SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}

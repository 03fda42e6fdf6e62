using System;
using System.Globalization;
using Newtonsoft.Json;

/// <summary>
/// Fields shared by the store's goods (bicycles, avatars, helmets) as the server sends them.
/// </summary>
[Serializable]
public class StoreBase
{
    public int id;
    public string name;
    public string overview;
    public int iconId;
    public string iconUrl;
    public int price;

    /// <summary>
    /// End of sale as an ISO 8601 date, or null when the item is always on sale.
    /// </summary>
    public string expiredTime;

    /// <summary>
    /// true once expiredTime has passed; the store leaves such items out.
    /// </summary>
    [JsonIgnore]
    public bool IsExpired =>
        !string.IsNullOrEmpty(expiredTime) &&
        DateTime.TryParse(expiredTime, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var end) &&
        end <= DateTime.UtcNow;
}

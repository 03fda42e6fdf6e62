/*
 * Challenge data read from JSON: with OptIn only the four JsonProperty members are serialized, and
 * IsCompleted and IsSuccess are set in code.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class Challenge
{
    [JsonProperty("id")]
    public ChallengeId Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }
    [JsonProperty("endTime")]
    public int EndTime { get; set; }
    [JsonProperty("current")]
    public int Current { get; set; }
    public bool IsCompleted { get; set; }
    public bool IsSuccess { get; set; }
}

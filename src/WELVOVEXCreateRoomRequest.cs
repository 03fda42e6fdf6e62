/*
 * JSON body for the room-creation POST, with attributes giving the lowercase wire field names.
 */
using Newtonsoft.Json;

public class WELVOVEXCreateRoomRequest
{
    [JsonProperty("visitorNumber")]
    public int VisitorNumber { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("id")]
    public int Id { get; set; }
}

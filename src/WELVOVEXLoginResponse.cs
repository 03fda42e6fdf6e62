/*
 * Parsed login reply; AccessToken becomes the Bearer token in later requests.
 */
using Newtonsoft.Json;

public class WELVOVEXLoginResponse
{
    [JsonProperty("access_token")]
    public string AccessToken { get; set; }

    [JsonProperty("refresh_token")]
    public string RefreshToken { get; set; }
}

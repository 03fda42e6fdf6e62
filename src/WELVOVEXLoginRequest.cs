/*
 * JSON login body; Username is sent under the email field.
 */
using Newtonsoft.Json;

public class WELVOVEXLoginRequest
{
    [JsonProperty("email")]
    public string Username { get; set; }

    [JsonProperty("password")]
    public string Password { get; set; }
}

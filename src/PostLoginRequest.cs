using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

/// <summary>
/// Logs in with e-mail and password; the answer holds the token pair. Error answers carry
/// {"statusCode", "message"}, and the Api files show the message for the statuses below.
/// </summary>
[Path("api/login")]
public class PostLoginRequest : Networking.RequestBase<PostLoginRequest.PostObject, PostLoginRequest.ResponseObject>
{
    public override bool IsAuthorize => false;

    [Serializable]
    public class PostObject
    {
        [JsonProperty("email")] public string Email;
        [JsonProperty("password")] public string Password;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
        [JsonProperty("accessToken")] public string AccessToken;
        [JsonProperty("refreshToken")] public string RefreshToken;
    }

    public enum StatusCode
    {
        ERROR_CODE_400 = 400,
        ERROR_CODE_403 = 403
    }
}

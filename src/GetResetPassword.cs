using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

[Path("api/reset-password-verify-game")]
public class GetResetPassword : RequestBase<GetResetPassword.PostObject, GetResetPassword.ResponceObject>
{
    [System.Serializable]
    public class PostObject
    {
        // You can put the POSTing data here, as PostObject is serialized
    }
    /// <summary>
    /// No deserialization override, so the base class decodes this; the JSON key "success" fills
    /// Success.
    /// </summary>
    [System.Serializable]
    public class ResponceObject : ResponceObjectBase
    {
        [JsonProperty("success")]
        public bool Success;
    }
}

using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

/// <summary>
/// Registers the voice room of a share ride. It is sent to Api.Config.Domain + "voice", so the
/// path starts with a slash.
/// </summary>
[Path("/rooms")]
public class PostCreateVoiceChatRoomRequest : Networking.RequestBase<PostCreateVoiceChatRoomRequest.PostObject, PostCreateVoiceChatRoomRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject
    {
        [JsonProperty("id")] public int Id;
        [JsonProperty("type")] public string Type;
        [JsonProperty("visitorNumber")] public int VisitorNumber;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }
}

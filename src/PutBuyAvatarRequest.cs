/*
 * Sent as an authorised request with only the avatar's id in the body. The answer adds no fields
 * to ResponceObjectBase.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

/// <summary>
/// Buys a avatar with points.
/// </summary>
[Path("api/players/buy-avatar")]
public class PutBuyAvatarRequest : Networking.RequestBase<PutBuyAvatarRequest.PutObject, PutBuyAvatarRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PutObject
    {
        /// <summary>
        /// The field is named Id but goes out under the key "avatarId".
        /// </summary>
        [JsonProperty("avatarId")] public int Id;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }
}

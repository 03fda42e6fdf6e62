/*
 * Sent as an authorised request whose body holds only the avatar's id. The answer adds no fields
 * to ResponceObjectBase.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

/// <summary>
/// Equips an owned avatar.
/// </summary>
[Path("api/players/customize/avatar")]
public class PutCustomizeAvatarRequest : Networking.RequestBase<PutCustomizeAvatarRequest.PutObject, PutCustomizeAvatarRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PutObject
    {
        /// <summary>
        /// Sent under the key "avatarId", the same key PutBuyAvatarRequest uses.
        /// </summary>
        [JsonProperty("avatarId")] public int Id;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }
}

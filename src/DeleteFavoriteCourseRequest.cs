/*
 * Defines the body and the empty response for removing a favourite at api/favorite. Sending the
 * request is left to RequestBase.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

/// <summary>
/// Sent with DELETE and a body naming the favourite.
/// </summary>
[Path("api/favorite")]
public class DeleteFavoriteCourseRequest : Networking.RequestBase<DeleteFavoriteCourseRequest.DeleteObject, DeleteFavoriteCourseRequest.ResponseObject>
{
    /// <summary>
    /// Marks the request as needing the signed-in user's authorization.
    /// </summary>
    public override bool IsAuthorize => true;

    [Serializable]
    public class DeleteObject
    {
        /// <summary>
        /// The type and id together name the favourite to remove.
        /// </summary>
        [JsonProperty("relatedType")] public string RelatedType;
        [JsonProperty("relatedId")] public int RelatedId;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }
}

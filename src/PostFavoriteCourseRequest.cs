/*
 * Marks an item as a favourite through an authorised POST. relatedType names the kind of item and
 * relatedId its id, and the answer adds nothing to ResponceObjectBase.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

[Path("api/favorite")]
public class PostFavoriteCourseRequest : Networking.RequestBase<PostFavoriteCourseRequest.PostObject, PostFavoriteCourseRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject
    {
        [JsonProperty("relatedType")] public string RelatedType;
        [JsonProperty("relatedId")] public int RelatedId;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }
}

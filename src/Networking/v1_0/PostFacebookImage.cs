using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// Uploads a picture (form field "file"); a 201 answer carries the stored picture's url.
    /// </summary>
    [Path("api/facebook/image")]
    public class PostFacebookImage : Networking.RequestBase<PostFacebookImage.PostObject, PostFacebookImage.ResponseObject>
    {
        public override bool IsAuthorize => true;

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponseObject : ResponceObjectBase
        {
            [JsonProperty("url")] public string url;
        }
    }
}

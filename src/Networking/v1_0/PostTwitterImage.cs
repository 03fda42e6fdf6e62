using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// Posts a picture to Twitter: form fields file, accessToken, refreshToken and caption.
    /// </summary>
    [Path("api/twitter/image")]
    public class PostTwitterImage : Networking.RequestBase<PostTwitterImage.PostObject, PostTwitterImage.ResponseObject>
    {
        public override bool IsAuthorize => true;

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponseObject : ResponceObjectBase
        {
        }
    }
}

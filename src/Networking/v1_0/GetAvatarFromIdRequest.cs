/*
 * Fetches one avatar from Domain + "api/avatar/" followed by the id, and wraps the object body in
 * ResponceObject.avatar.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// The id is appended to the path; the body is one avatar.
    /// </summary>
    [Path("api/avatar/")]
    public class GetAvatarFromIdRequest : Networking.RequestBase<GetAvatarFromIdRequest.PostObject, GetAvatarFromIdRequest.ResponceObject>
    {
        public override bool IsAuthorize => true;

        /// <summary>
        /// Malformed JSON throws here, and Send turns it into the ErrorMessage "Cannot read the
        /// response of ..."; an empty body skips this and leaves avatar null.
        /// </summary>
        public override ResponceObject DeserializeDataToResponseObject =>
            new ResponceObject()
                {avatar = JsonConvert.DeserializeObject<Avatar>(Data)};

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponceObject
        {
            public Avatar avatar;
        }
    }
}

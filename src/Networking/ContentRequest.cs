using System;

namespace Networking
{
    /// <summary>
    /// A request to a full address (HttpClient.CreateRequest(url, method)); ResponseData is the body
    /// text as it came.
    /// </summary>
    public class ContentRequest : RequestBase<ContentRequest.PostObject, string>
    {
        [Serializable]
        public class PostObject
        {
        }

        public override string DeserializeDataToResponseObject => Data;
    }
}

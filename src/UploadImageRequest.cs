/*
 * Defines the authorized request for api/images/upload, whose response type holds only a url,
 * mapped from the JSON key url.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

[Path("api/images/upload")]
public class UploadImageRequest : RequestBase<UploadImageRequest.PostObject, UploadImageRequest.RequestObject>{
    public override bool IsAuthorize => true;
    [System.Serializable]
    public class PostObject{

    }
    [System.Serializable]
    public class RequestObject{
        [JsonProperty("url")]
        public string url ;
    }
}

/*
 * Defines the request for api/vimeos, with IsAuthorize set to false, and keeps its response body
 * as raw JSON text.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

[Path("api/vimeos")]
public class GetVimeoVideosRequest : RequestBase<GetVimeoVideosRequest.PostObject, GetVimeoVideosRequest.ResponceObject>
{
    [System.Serializable]

    public class PostObject
    {
    }

    public override bool IsAuthorize => false;
    [System.Serializable]
    public class ResponceObject
    {
        public string vimeoVideosJSON;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            // Not parsed here: vimeoVideosJSON holds Data exactly, so a malformed body only fails
            // when a caller later parses it.
            responceObject.vimeoVideosJSON = Data;
            return responceObject;
        }
    }
}

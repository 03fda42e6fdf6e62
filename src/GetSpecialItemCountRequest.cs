/*
 * Defines the authorized request for api/item/count. Its JSON object body is parsed as an Amount
 * and reduced to that Amount's count.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
[Path("api/item/count")]
public class GetSpecialItemCountRequest : RequestBase<GetSpecialItemCountRequest.PostObject, GetSpecialItemCountRequest.ResponceObject>
{
    [System.Serializable]
    public class PostObject
    {

    }
    public override bool IsAuthorize => true;
    [System.Serializable]
    public class ResponceObject
    {
        public int count;
    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            // Only count is kept from the parsed Amount. A JSON null body makes the Amount null,
            // so reading count throws a NullReferenceException.
            responceObject.count = JsonConvert.DeserializeObject<Amount>(Data).count;
            return responceObject;
        }
    }
}

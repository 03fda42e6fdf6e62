/*
 * Defines the authorized request for api/item/ and parses its JSON object body into one
 * SpecialItem.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
/// <summary>
/// Ends in a slash, unlike GetSpecialItemStoreListRequest at api/item. This request reads a single
/// item where that one reads an array.
/// </summary>
[Path("api/item/")]
public class GetSpecialItemFromIdRequest : RequestBase<GetSpecialItemFromIdRequest.PostObject, GetSpecialItemFromIdRequest.ResponceObject>
{
    [System.Serializable]
    public class PostObject
    {

    }
    public override bool IsAuthorize => true;
    [System.Serializable]

    public class ResponceObject
    {
        public SpecialItem specialItem;
    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            responceObject.specialItem = JsonConvert.DeserializeObject<SpecialItem>(Data);
            return responceObject;
        }
    }

}

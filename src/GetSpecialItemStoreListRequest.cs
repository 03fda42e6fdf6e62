/*
 * Defines the authorized request for api/item and reads its JSON array body into SpecialItem
 * records stored in specialItems.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
[Path("api/item")]
public class GetSpecialItemStoreListRequest : RequestBase<GetSpecialItemStoreListRequest.PostObject, GetSpecialItemStoreListRequest.ResponceObject>
{
    [System.Serializable]
    public class PostObject
    {

    }
    public override bool IsAuthorize => true;
    [System.Serializable]
  
    public class ResponceObject
    {
        public SpecialItem[] specialItems;
    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            // Each SpecialItem carries ownerStatus and useStatus as plain ints, and this request
            // does not interpret them.
            responceObject.specialItems = JsonConvert.DeserializeObject<SpecialItem[]>(Data);
            return responceObject;
        }
    }

}

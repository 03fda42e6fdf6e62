/*
 * Requests the helmet list and parses the body as a Helmet array into helmets. Unlike
 * GetHelmetFromIdRequest, its route has no trailing slash and its result is an array.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

#region GET Helmet STORE LIST
[Path("api/helmet")]
public class GetHelmetStoreListRequest : Networking.RequestBase<GetHelmetStoreListRequest.PostObject, GetHelmetStoreListRequest.ResponceObject>
{

    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            {helmets= JsonConvert.DeserializeObject<Helmet[]>(Data)};

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public Helmet[] helmets;
    }
}
#endregion

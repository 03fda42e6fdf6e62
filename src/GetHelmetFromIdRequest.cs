/*
 * Requests a single helmet from a route ending in a slash and parses the whole body as one Helmet,
 * stored in avatar.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

#region Get Helmet Infor
[Path("api/helmet/")]
public class GetHelmetFromIdRequest : Networking.RequestBase<GetHelmetFromIdRequest.PostObject, GetHelmetFromIdRequest.ResponceObject>
{

    public override bool IsAuthorize => true;

    /// <summary>
    /// A JSON array body would throw here, because the target is a single object.
    /// </summary>
    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            {avatar = JsonConvert.DeserializeObject<Helmet>(Data)};

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public Helmet avatar;
    }
}
#endregion

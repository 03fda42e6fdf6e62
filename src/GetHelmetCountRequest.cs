/*
 * Fetches a helmet count. The body is parsed as an Amount object, and only its count value is
 * copied into ResponceObject.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

#region GET Helmet count
[Path("api/helmet/count")]
public class GetHelmetCountRequest : Networking.RequestBase<GetHelmetCountRequest.PostObject, GetHelmetCountRequest.ResponceObject>
{

    public override bool IsAuthorize => true;

    /// <summary>
    /// The rest of the Amount is discarded once count has been read.
    /// </summary>
    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            {count = JsonConvert.DeserializeObject<Amount>(Data).count};

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public int count;
    }
}
#endregion

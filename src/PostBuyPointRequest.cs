using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

/// <summary>
/// Starts a point purchase; the code names the transaction, which the payment page
/// "api/transaction/payment?access_token=...&code=..." then completes.
/// </summary>
[Path("api/transaction")]
public class PostBuyPointRequest : Networking.RequestBase<PostBuyPointRequest.PostObject, PostBuyPointRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject
    {
        [JsonProperty("pointId")] public int Id;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
        [JsonProperty("code")] public string Code;
    }
}

/*
 * Sent as an authorised request with only the helmet's id in the body. The answer adds no fields
 * to ResponceObjectBase.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

/// <summary>
/// Buys a helmet with points.
/// </summary>
[Path("api/players/buy-helmet")]
public class PutBuyHelmetRequest : Networking.RequestBase<PutBuyHelmetRequest.PutObject, PutBuyHelmetRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PutObject
    {
        /// <summary>
        /// The field is named Id but goes out under the key "helmetId".
        /// </summary>
        [JsonProperty("helmetId")] public int Id;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }
}

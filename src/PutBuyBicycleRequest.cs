/*
 * Sent as an authorised request with only the bicycle's id in the body. The answer adds no fields
 * to ResponceObjectBase.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

/// <summary>
/// Buys a bicycle with points.
/// </summary>
[Path("api/players/buy-bicycle")]
public class PutBuyBicycleRequest : Networking.RequestBase<PutBuyBicycleRequest.PutObject, PutBuyBicycleRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PutObject
    {
        /// <summary>
        /// The field is named Id but goes out under the key "bicycleId".
        /// </summary>
        [JsonProperty("bicycleId")] public int Id;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }
}

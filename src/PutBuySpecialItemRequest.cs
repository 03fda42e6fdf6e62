/*
 * Sent as an authorised request whose body names one item by id and how many to buy. The answer
 * adds no fields to ResponceObjectBase.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

/// <summary>
/// Buys special items with points.
/// </summary>
[Path("api/players/buy-item")]
public class PutBuySpecialItemRequest : Networking.RequestBase<PutBuySpecialItemRequest.PutObject, PutBuySpecialItemRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PutObject
    {
        [JsonProperty("itemId")] public int Id;
        /// <summary>
        /// Written under "quantity", while Id goes out as "itemId".
        /// </summary>
        [JsonProperty("quantity")] public int quantity;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }
}

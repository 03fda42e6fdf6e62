/*
 * Sent as an authorised request whose body holds only the helmet's id. The answer adds no fields
 * to ResponceObjectBase.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

/// <summary>
/// Equips an owned helmet.
/// </summary>
[Path("api/players/customize/helmet")]
public class PutCustomizeHelmetRequest : Networking.RequestBase<PutCustomizeHelmetRequest.PutObject, PutCustomizeHelmetRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PutObject
    {
        /// <summary>
        /// Sent under the key "helmetId", the same key PutBuyHelmetRequest uses.
        /// </summary>
        [JsonProperty("helmetId")] public int Id;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }
}

using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

/// <summary>
/// Equips an owned bicycle. The frame colour is a number as text, or "string" for none.
/// </summary>
[Path("api/players/customize/bicycle")]
public class PutCustomizeBicycleRequest : Networking.RequestBase<PutCustomizeBicycleRequest.PutObject, PutCustomizeBicycleRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PutObject
    {
        [JsonProperty("bicycleId")] public int Id;
        [JsonProperty("frameChangeState")] public int FrameChangeState;
        [JsonProperty("frameColor")] public string FrameColor;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }
}

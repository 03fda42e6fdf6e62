/*
 * Redeems a subscription gift code through an authorised POST that sends the code as a string, and
 * reads back a success flag.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

[Path("api/subscription/gift-code")]
public class PostSubscriptionGiftCode : Networking.RequestBase<PostSubscriptionGiftCode.PostObject, PostSubscriptionGiftCode.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject
    {
        [JsonProperty("code")] public string Code;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
        [JsonProperty("success")] public bool Success;
    }
}

/*
 * Defines two mailbox requests. GetMailRequest parses the body as a Mail array. PutMailRequest
 * sends a PutObject whose ReadOnly field is written under the JSON key readOnly.
 */
using System;
using Networking.Attributes;
using Networking;
using Newtonsoft.Json;


#region GET MAIL REQUEST
[Path("api/mailbox")]
public class GetMailRequest : Networking.RequestBase<GetMailRequest.PostObject, GetMailRequest.ResponceObject>
{

    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            { mails = JsonConvert.DeserializeObject<Mail[]>(Data)};

    [Serializable]
    public class PostObject
    {
    
    }

    [Serializable]
    public class ResponceObject
    {
        public Mail[] mails;

    }
}
#endregion

#region PUT MAIL READ
/// <summary>
/// This class defines no DeserializeDataToResponseObject override, so its empty ResponceObject
/// receives nothing from the reply here.
/// </summary>
[Path("api/mailbox/")]
public class PutMailRequest : Networking.RequestBase<PutMailRequest.PutObject, PutMailRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PutObject
    {
        [JsonProperty("readOnly")] public bool ReadOnly;
    }

    [Serializable]
    public class ResponceObject
    {
    }
}  
#endregion

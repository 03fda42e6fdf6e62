/*
 * Defines the authorized request for api/subscription/check and parses its JSON body straight into
 * ResponceObject, with no wrapper step.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

[Path("api/subscription/check")]
public class GetSubscriptionCheckRequest : RequestBase<GetSubscriptionCheckRequest.PostObject, GetSubscriptionCheckRequest.ResponceObject>
{
    [System.Serializable]
    public class PostObject
    {
        // You can put the POSTing data here, as PostObject is serialized
    }

    public override bool IsAuthorize => true;

    [System.Serializable]
    public class ResponceObject
    {
        public bool isMember;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            // The body must be an object such as {"isMember":true}, which sets isMember to true. A
            // missing key leaves it false, and a JSON null body returns null.
            return JsonConvert.DeserializeObject<ResponceObject>(Data);
        }
    }
}

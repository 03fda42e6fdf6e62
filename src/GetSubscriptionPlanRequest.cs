/*
 * Defines the authorized request for api/plan and unwraps the data array from its JSON envelope
 * into Plan records. It also defines the Plan and PlanResponseData shapes, and SubscriptionInfo in
 * UserInfo.cs reuses Plan.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/plan")]
public class GetSubscriptionPlanRequest : RequestBase<GetSubscriptionPlanRequest.PostObject, GetSubscriptionPlanRequest.ResponceObject>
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
        public Plan[] plans;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            // Expects a body like {"data":[...]}. A body without data leaves plans null, and a
            // JSON null body throws a NullReferenceException when .data is read.
            responceObject.plans = JsonConvert.DeserializeObject<PlanResponseData>(Data).data;
            return responceObject;
        }
    }
}


/// <summary>
/// Plain data that Newtonsoft fills by field name. Price and deleteFlg stay ints with no meaning
/// applied here.
/// </summary>
public class Plan
{
    public int id;
    public string name;
    public string description;
    public int price;
    public string ios;
    public string android;
    public int deleteFlg;
}
[Serializable]
public class PlanResponseData
{
    public Plan[] data;
}

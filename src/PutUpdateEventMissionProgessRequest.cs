/*
 * Request definition for the event mission player endpoint, sent with authorization; its body is a
 * single integer progress, and its response adds no fields.
 */
using Newtonsoft.Json;
using System.ComponentModel.Design.Serialization;
using Networking.Attributes;

[Path("api/mission-event-player/")]
public class PutUpdateEventMissionProgessRequest : Networking.RequestBase<PutUpdateEventMissionProgessRequest.PutObject, PutUpdateEventMissionProgessRequest.ResponseObject>
{
	public override bool IsAuthorize => true;

	[System.Serializable]
	public class PutObject
    {
		[JsonProperty("progress")]
		public int Progress;
	}

	[System.Serializable]
	public class ResponseObject : Networking.ResponceObjectBase
    {

	}
}

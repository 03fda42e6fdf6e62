/*
 * Defines the authorized request for api/course-reserved/count/ and reads its body as a bare JSON
 * integer into count.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
[Path("api/course-reserved/count/")]

public class GetReservedCountRequest : RequestBase<GetReservedCountRequest.PostObject, GetReservedCountRequest.ResponceObject>
{

	[System.Serializable]

	public class PostObject
	{

	}

	public override bool IsAuthorize => true;
	[System.Serializable]

	public class ResponceObject
	{
		public int count;
	}
	public override ResponceObject DeserializeDataToResponseObject
	{
		get
		{
			var response = new ResponceObject();
			// A body of 4 gives count 4. The body is not unwrapped from an object, so {"count":4}
			// fails to parse here.
			response.count = JsonConvert.DeserializeObject<int>(Data);
			return response;
		}
	}

}

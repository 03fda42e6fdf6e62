/*
 * Defines the authorized request for api/profile and parses its JSON object body into one
 * UserInfo.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
/// <summary>
/// PutUserInfoRequest uses the same path and also reads a UserInfo back from its response.
/// </summary>
[Path("api/profile")]
public class GetUserInfoRequest : RequestBase<GetUserInfoRequest.PostObject, GetUserInfoRequest.ResponceObject> {
	[System.Serializable]
	public class PostObject{
	}
	public override bool IsAuthorize => true;
	[System.Serializable]
	public class ResponceObject{
		public UserInfo userInfo;
	}
	public override ResponceObject DeserializeDataToResponseObject
	{
		get
		{
			var responceObject = new ResponceObject();
			responceObject.userInfo = JsonConvert.DeserializeObject<UserInfo>(Data);
            return responceObject;
		}
	}
}

/*
 * Defines the authorized request for api/share-rides/ and parses its JSON object body into a
 * single ShareRideCourse.
 */
using Networking;

using Networking.Attributes;
using Newtonsoft.Json;

/// <summary>
/// Same path as GetShareRideRequest plus a trailing slash. This request expects one object, and
/// that one expects an array.
/// </summary>
[Path("api/share-rides/")]
public class GetShareRideFromIdRequest : RequestBase<GetShareRideFromIdRequest.PostObject, GetShareRideFromIdRequest.ResponceObject> {
	[System.Serializable]
	public class PostObject{
	}
	public override bool IsAuthorize => true;
	[System.Serializable]
	public class ResponceObject{
        public ShareRideCourse shareRideCourse;
	}
	public override ResponceObject DeserializeDataToResponseObject{
		get{
			var responceObject = new ResponceObject();
			responceObject.shareRideCourse = JsonConvert.DeserializeObject<ShareRideCourse>(Data);
			return responceObject;
		}
	}
}

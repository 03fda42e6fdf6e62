/*
 * Defines the authorized request for api/share-rides and reads its JSON array body into
 * ShareRideCourse entries in shareRideInfos.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
[Path("api/share-rides")]
public class GetShareRideRequest : RequestBase<GetShareRideRequest.PostObject, GetShareRideRequest.ResponceObject> {
	[System.Serializable]
	public class PostObject{
	}
	public override bool IsAuthorize => true;
	[System.Serializable]
	public class ResponceObject{
		public ShareRideCourse[] shareRideInfos;
	}
	public override ResponceObject DeserializeDataToResponseObject{
		get{
			var responceObject = new ResponceObject();
			// A JSON null body leaves shareRideInfos null rather than empty, so callers must check
			// before iterating.
			responceObject.shareRideInfos = JsonConvert.DeserializeObject<ShareRideCourse[]>(Data);
			return responceObject;
		}
	}
}

using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

/// <summary>
/// Singular share-ride, unlike the plural share-rides requests; the body must be a JSON array of
/// PlayerInfo.
/// </summary>
[Path("api/share-ride/")]
public class GetShareRidePlayersRequest : RequestBase<GetShareRidePlayersRequest.PostObject, GetShareRidePlayersRequest.ResponceObject> {
	[System.Serializable]
	public class PostObject{
	}
	public override bool IsAuthorize => true;
	[System.Serializable]
	public class ResponceObject{
		public PlayerInfo[] sharePlayerInfos;
	}
	public override ResponceObject DeserializeDataToResponseObject{
		get{
			var responceObject = new ResponceObject();
			responceObject.sharePlayerInfos = JsonConvert.DeserializeObject<PlayerInfo[]>(Data);
			return responceObject;
		}
	}
	public class ShareRideInfos{
		/// <summary>
		/// Status of a share ride, sent as a number (the status query parameter of the share-ride lists).
		/// </summary>
		public enum Status{
			INVALID = 0,
			VALID = 1
		}
	}
}

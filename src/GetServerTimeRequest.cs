/*
 * Defines the request for api/server-time and hands the response body back unparsed as
 * ServerTimestamp.
 */
using Networking;
using Networking.Attributes;

/// <summary>
/// Does not override IsAuthorize, unlike most requests here.
/// </summary>
[Path("api/server-time")]
public class GetServerTimeRequest : RequestBase<GetServerTimeRequest.PostObject, GetServerTimeRequest.ResponceObject>
{
	[System.Serializable]
	public class PostObject
	{
	}

	[System.Serializable]
	public class ResponceObject
	{
		public string ServerTimestamp;
	}
	public override ResponceObject DeserializeDataToResponseObject
	{
		get
		{
			ResponceObject responceObject = new ResponceObject();
			// Copied as raw text, so any JSON quotes or whitespace in the body remain in
			// ServerTimestamp and the caller must parse it.
			responceObject.ServerTimestamp = Data;
			return responceObject;
		}
	}
}

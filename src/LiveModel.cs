/*
 * Fetches live video entries. The body is parsed whole as liveData, an envelope holding a
 * videoLive array and a total, and is stored in Videos.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;


#region Get Live CameraInfo
[Path("api/live")]
public class GetLiveRequest : Networking.RequestBase<GetLiveRequest.PostObject, GetLiveRequest.ResponceObject>
{

    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            { Videos = JsonConvert.DeserializeObject<liveData>(Data) };

    [Serializable]
    public class PostObject
    {

    }

    [Serializable]
    public class ResponceObject
    {
        public liveData Videos;
    }

}

public class liveData
{
    public videoLive[] data;
    public int total;
}

public class videoLive
{
    public int id;
    public string title;
    public string overview;
    public string url;
    public string thumbnail;
    /// <summary>
    /// Times and status remain raw strings, so callers must parse them before comparing or ordering
    /// them.
    /// </summary>
    public string startTime;
    public string endTime;
    public string notifyTime;
    public string notifyImageUrl;
    public string notifyImageName;
    public string status;

}
#endregion

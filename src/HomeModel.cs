/*
 * Fetches home-screen ad banners as an AdsData array. Each banner may point to a mission through
 * connectiveId, which is read through MissionIdLinked with -1 standing for none.
 */
using System;
using Networking.Attributes;
using Networking;
using Newtonsoft.Json;
using UnityEngine;

#region GET IMAGE LIST
[Path("api/images/ads/display")]
public class GetImageListHome : Networking.RequestBase<GetImageListHome.PostObject, GetImageListHome.ResponceObject>
{

    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            { imageHome = JsonConvert.DeserializeObject<AdsData[]>(Data) };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public AdsData[] imageHome;
    }
}
#endregion

#region DATA FORMAT
[SerializeField]
public class AdsData
{
    /// <summary>
    /// Banner ID
    /// </summary>
    public int id;
    /// <summary>
    /// Banner name
    /// </summary>
    public string name;
    /// <summary>
    /// Image URL
    /// </summary>
    public string url;
    public string link;
    
    public bool isActive;
    public AdsType type;
    /// <summary>
    /// Mission Id
    /// </summary>
    public int? connectiveId;
    /// <summary>
    /// The ??= operator assigns -1 to connectiveId the first time a null value is read, so the
    /// field itself changes. JsonIgnore keeps this property out of JSON, but connectiveId then
    /// serializes as -1.
    /// </summary>
    [JsonIgnore]
    public int MissionIdLinked => connectiveId ??= -1;
    
    public int sort;
}
#endregion

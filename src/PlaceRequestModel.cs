/*
 * Fetches places for a course. The body is kept whole as ListPlace, an envelope of a total plus a
 * PlaceInCourse array.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

[Path("api/place")]
public class GetPlaceInCourse : Networking.RequestBase<GetPlaceInCourse.PostObject, GetPlaceInCourse.ResponceObject>
{

    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            {listPlace = JsonConvert.DeserializeObject<ListPlace>(Data)};

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public ListPlace listPlace;
    }
}

public class ListPlace
{
    public int total;
    public PlaceInCourse[] data;
}

public class PlaceInCourse
{
    public int id;
    public int courseId;
    public string name;
    public string description;
    /// <summary>
    /// Altitude, longitude, latitude and distance are strings, so a value like "35.68" must be
    /// parsed, with culture in mind, before it is used as a number.
    /// </summary>
    public string altitude;
    public string longitude;
    public string latitude;
    public int videoTime;
    public string distance;
}

/*
 * Declares two request types that fetch course lists from two routes, plus the Course record both
 * of them fill. Each request's DeserializeDataToResponseObject parses the inherited Data string as
 * a JSON array of Course and wraps it in its own ResponceObject. The empty PostObject carries no
 * fields.
 */
#region GET COURSE
using System;
using JetBrains.Annotations;
using Networking.Attributes;
using Newtonsoft.Json;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;


[Path("api/course")]
public class GetCourseRequest : Networking.RequestBase<GetCourseRequest.PostObject, GetCourseRequest.ResponceObject>
{

    public override bool IsAuthorize => true;

    /// <summary>
    /// A new object is built on each read of the property. A JSON array of two course objects
    /// yields courses with length 2, and a literal null body yields courses set to null.
    /// </summary>
    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            {courses = JsonConvert.DeserializeObject<Course[]>(Data)};

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public Course[] courses;
    }
}

/// <summary>
/// Same shape as GetCourseRequest; only the route differs.
/// </summary>
[Path("api/course/vr")]
public class GetVRCourseRequest : Networking.RequestBase<GetVRCourseRequest.PostObject, GetVRCourseRequest.ResponceObject>
{

    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            {courses = JsonConvert.DeserializeObject<Course[]>(Data)};

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public Course[] courses;
    }
}


[Serializable]
public class Course
{
    public int id;
    public string name;
    public string overview;
    public int type;
    /// <summary>
    /// Nullable ints stay null when the JSON omits the key or sends null, while plain ints such as
    /// videoTime fall back to 0.
    /// </summary>
    public int? playerNumber;
    public int? videoId;
    public int? resolutionId;
    
    /// <summary>
    /// CanBeNull is an analyzer hint only and does not change how the field is filled.
    /// </summary>
    [CanBeNull]
    public Resolution[] resolutions;

    [CanBeNull]
    public string videoUrlOne;

    [CanBeNull]
    public string videoUrlTwo;

    [CanBeNull]
    public string videoUrlThree;

    [CanBeNull]
    public string videoUrlFour;

    public int videoTime;
    public int? reservedPlayerNumber;
    public int? spectatorNumber;
    
    [CanBeNull]
    public string startDate;
    [CanBeNull]
    public string endDate;
    public int? item;
    public string[] recordPlayerProId;
    public int? ratingStar;
    public int? laps;
    public float? lapDistance;
    public float totalDistance;
    public float? slopeMax;
    public float? slopeAverage;
    
    [CanBeNull]
    public string venue;
    
    [CanBeNull]
    public string mapUrl;
    
    [CanBeNull]
    public string streamVideo;
    
    [CanBeNull]
    public string imageUrl;
    public string[] tags;
    public int year;
    public int month;
    public int day;
    public int joinNumber;
    public int[] musicId;
    public bool isNew;
    public bool isFavorite;
    public string createdAt;
    public MissionData[] missions;
    public int? ghostPriorityId;
    public string slopeType;
    
    [CanBeNull]
    public string streamVideo180;
}
#endregion

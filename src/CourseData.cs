/*
 * Serializable data classes that describe a course: its info record with video, geometry, landmark
 * and point lists, plus a plain coordinate array type.
 */
using System.Collections.Generic;
using System;

[System.Serializable]
public class CourseData
{
    public CourseInfo CourseInfo;
}

[System.Serializable]
public class CourseInfo
{
    public string _id;
    /// <summary>
    /// Wraps the public _id field, so reads and writes through either name reach the same stored
    /// value.
    /// </summary>
    public string ID
    {
        set
        {
            _id = value;
        }
        get
        {
            return _id;
        }
    }
    public string Name;
    public string Overview;
    public string StreamVideo;
    public float Length;
    public int Track;
    public float RoadWidth;
    public string shareRideId;

    public bool isRace360;

    /// <summary>
    /// These lists start empty rather than null, so code building a CourseInfo by hand can add to
    /// them straight away.
    /// </summary>
    public List<VideoInfo> VideoList = new List<VideoInfo>();

    public List<Resolution> listResolution = new List<Resolution>();
    public List<GeometryInfo> GeometryList = new List<GeometryInfo>();
    public List<FamousPlaceInfo> PlaceList = new List<FamousPlaceInfo>();
    public List<Place> PointList = new List<Place>();
    public List<int> listIdSound = new List<int>();
}
[System.Serializable]
public class GeometryInfo
{
    /// <summary>
    /// Coordinates here are double, while FamousPlaceInfo and Place store them as float, which
    /// holds fewer significant digits.
    /// </summary>
    public double Latitude;
    public double Longitude;
    public float Altitude;
    public float Distance;
    public float VideoTime;
}

[System.Serializable]
public class FamousPlaceInfo
{
    public string Name;
    public string Description;
    public string ImageUrl;

    public float Latitude;
    public float Longitude;
    public float Altitude;

    public float Distance;
    public float VideoTime;
    public bool isRight;
}

[System.Serializable]
public class VideoInfo
{
    public string URL;
    public int Quality;
    public double Size;
}

[System.Serializable]
public class GameData
{
    public Geometry[] geometryList;
}

[System.Serializable]
public class Geometry
{
    public float x;
    public float y;
    public float z;
}

[System.Serializable]
public class Place
{
    public string Name;
    public string Description;
    public string ImageUrl;
    public float VideoTime;
    public float Latitude;
    public float Longitude;
    public float Altitude;
    /// <summary>
    /// Side is free text, unlike the isRight flag on FamousPlaceInfo.
    /// </summary>
    public string Side;
}

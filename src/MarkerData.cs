using System;

/// <summary>
/// One route point shown on a course map: where it is and the labels of its marker.
/// </summary>
[Serializable]
public class MarkerData
{
    public string title;
    public double longitude;
    public double latitude;
    public string population;
}

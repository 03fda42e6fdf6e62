using System;
using UnityEngine;

/// <summary>
/// Turns GPS coordinates into world positions in metres: x to the east, z to the north, y 0. The
/// first point converted becomes the local origin (a course's first point), so points near it keep
/// their true distances and directions.
/// </summary>
public static class GPSEncoder
{
    private const double MetresPerDegree = 111319.49079327357;

    private static bool hasOrigin;
    private static double originLatitude;
    private static double originLongitude;

    /// <summary>
    /// x is the latitude and y the longitude.
    /// </summary>
    public static Vector3 GPSToUCS(Vector2 latLon)
    {
        return GPSToUCS(latLon.x, latLon.y);
    }

    public static Vector3 GPSToUCS(float latitude, float longitude)
    {
        if (!hasOrigin)
        {
            hasOrigin = true;
            originLatitude = latitude;
            originLongitude = longitude;
        }

        var east = (longitude - originLongitude) * MetresPerDegree * Math.Cos(originLatitude * Math.PI / 180);
        var north = (latitude - originLatitude) * MetresPerDegree;
        return new Vector3((float)east, 0f, (float)north);
    }
}

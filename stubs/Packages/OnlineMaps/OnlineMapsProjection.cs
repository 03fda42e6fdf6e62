// Stand-in for Online Maps' projections: coordinates (longitude, latitude) to tile numbers at a zoom.
using System;

public abstract class OnlineMapsProjection
{
    public abstract void CoordinatesToTile(double lng, double lat, int zoom, out double tx, out double ty);
}

/// <summary>Web Mercator: x grows to the east, y to the south, 2^zoom tiles across.</summary>
public class OnlineMapsProjectionSphericalMercator : OnlineMapsProjection
{
    public override void CoordinatesToTile(double lng, double lat, int zoom, out double tx, out double ty)
    {
        lat = Math.Max(-85.05112878, Math.Min(85.05112878, lat));
        var n = Math.Pow(2, zoom);
        var sin = Math.Sin(lat * Math.PI / 180);
        tx = (lng + 180) / 360 * n;
        ty = (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * n;
    }
}

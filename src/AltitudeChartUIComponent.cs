using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// A course's altitude profile over the chart's rectangle: x is the distance along the course (0 at the left edge,
/// the course length at the right), y the altitude between the lowest point (bottom) and the highest (top). The line
/// holds the profile's points; the progress fill shows how much of the course the local rider has ridden.
/// </summary>
public class AltitudeChartUIComponent : MonoBehaviour
{
    [SerializeField] protected RectTransform chartArea;
    [SerializeField] protected UILineRenderer line;
    [SerializeField] protected Image progress;

    protected readonly List<GeometryInfo> points = new List<GeometryInfo>();
    protected float length;
    private float minAltitude;
    private float maxAltitude;

    /// <summary>Draws the profile of these points; paths are the points' places in the world, in the same order.</summary>
    public virtual void CreateChart(List<GeometryInfo> geometry, List<Transform> paths, float lengthCourse)
    {
        points.Clear();
        if (geometry != null)
        {
            points.AddRange(geometry.OrderBy(x => x.Distance));
        }
        length = lengthCourse > 0 ? lengthCourse : (points.Count > 0 ? points[points.Count - 1].Distance : 0);
        minAltitude = points.Count > 0 ? points.Min(x => x.Altitude) : 0;
        maxAltitude = points.Count > 0 ? points.Max(x => x.Altitude) : 0;
        line.Points = points.Select(x => ChartPoint(x.Distance, x.Altitude)).ToArray();
        progress.fillAmount = 0;
    }

    /// <summary>Shows the local rider's share of the course as the progress fill.</summary>
    public void UpdateChart()
    {
        var manager = SingletonMonoBehaviour<PlayerManager>.Instance;
        if (manager == null || manager.LocalBiker == null || length <= 0)
        {
            return;
        }
        progress.fillAmount = Mathf.Clamp01(manager.LocalBiker.controller.Player.distance / length);
    }

    /// <summary>The point of the chart at that distance, on the profile (altitude interpolated between the points).</summary>
    public Vector2 PointAt(float distance)
    {
        if (points.Count == 0)
        {
            return ChartPoint(distance, 0);
        }
        var altitude = points[points.Count - 1].Altitude;
        for (var i = 1; i < points.Count; i++)
        {
            if (distance <= points[i].Distance)
            {
                var a = points[i - 1];
                var b = points[i];
                var t = b.Distance > a.Distance ? Mathf.Clamp01((distance - a.Distance) / (b.Distance - a.Distance)) : 0;
                altitude = Mathf.Lerp(a.Altitude, b.Altitude, t);
                break;
            }
        }
        if (distance <= points[0].Distance)
        {
            altitude = points[0].Altitude;
        }
        return ChartPoint(distance, altitude);
    }

    protected Vector2 ChartPoint(float distance, float altitude)
    {
        var rect = chartArea.rect;
        var x = length > 0 ? Mathf.Clamp01(distance / length) : 0;
        var y = maxAltitude > minAltitude ? (altitude - minAltitude) / (maxAltitude - minAltitude) : 0;
        return new Vector2(rect.x + x * rect.width, rect.y + y * rect.height);
    }
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The slope chart: the course profile drawn from its slope breakpoints only (where the climb turns into a descent
/// or the flat), with the grade of each slope in percent listed in the grades text.
/// </summary>
public class SlopAltitudeChartUIComponent : AltitudeChartUIComponent
{
    [SerializeField] private Text grades;

    public override void CreateChart(List<GeometryInfo> geometry, List<Transform> paths, float lengthCourse)
    {
        base.CreateChart(geometry, paths, lengthCourse);
        var lines = new List<string>();
        for (var i = 1; i < points.Count; i++)
        {
            var run = points[i].Distance - points[i - 1].Distance;
            var grade = run > 0 ? (points[i].Altitude - points[i - 1].Altitude) / run * 100f : 0;
            lines.Add(string.Format("{0:0.0}km {1:+0.0;-0.0;0.0}%", points[i - 1].Distance / 1000f, grade));
        }
        grades.text = string.Join("\n", lines);
    }
}

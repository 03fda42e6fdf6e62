using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Online Maps view of the course screens: the start and finish markers of the course in
/// RuntimeData.courseInfo, and its route drawn as LinesOnMap. Used when AppConfig.USE_MAP_BOX is off.
/// </summary>
public class OnlineMapsComponent : BaseMapComponent
{
    public void OnCreateDataVideoSuccess()
    {
        OnCreateDataVideoSuccess(RuntimeData.courseInfo);
    }

    protected override void UpdateMarkers()
    {
        base.UpdateMarkers();
        DrawLine();
    }

    private void DrawLine()
    {
        if (control == null || LinesOnMap == null)
        {
            return;
        }

        var positions = new List<Vector3>();
        foreach (var point in route)
        {
            var position = control.GetWorldPosition(point.Longitude, point.Latitude);
            position.y += 0.1f;
            positions.Add(position);
        }

        LinesOnMap.positionCount = positions.Count;
        LinesOnMap.SetPositions(positions.ToArray());
    }
}

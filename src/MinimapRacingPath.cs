/*
 * Draws two lines on the map: the travelled path on LinesOnMap and the remaining path on
 * LinesOnMap2, all points at height 5. Start waits for course info, then draws the first vertex
 * twice as the travelled line and the whole course reversed as the remaining line.
 * MapFollowLocalPlayer replaces both lists as the rider passes vertices and moves the travelled
 * line's last point every frame with UpdatePath. Map updates recompute every point's world
 * position from the stored coordinates.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx.Async;
using UnityEngine;

public class MinimapRacingPath : MonoBehaviour
{
    [SerializeField] private BaseMapComponent baseMapComponent;
    public static readonly int _RepeatCount = Shader.PropertyToID("_RepeatCount");
    private OnlineMaps map;
    private OnlineMapsTileSetControl control;
    private List<GeometryInfo> markers = new List<GeometryInfo>();
    private List<GeometryInfo> overviewPathMarkers = new List<GeometryInfo>();
    private Material lineMaterial;

    async private void Start()
    {
        map = OnlineMaps.instance;
        control = OnlineMapsTileSetControl.instance;

        map.OnMapUpdated += UpdateMarkers;

        var lineRenderer = baseMapComponent.LinesOnMap;
        // Material of the travelled line; LoadPath passes it the point count.
        lineMaterial = lineRenderer.material;

        await UniTask.WaitUntil(
                () => RuntimeData.courseInfo != null);

        // Load local path in the map
        var currentGeometryList = new List<GeometryInfo>();
        // The first vertex is added twice, so the travelled line has a last point UpdatePath can
        // move while the start stays put.
        currentGeometryList.Add(RuntimeData.courseInfo.GeometryList[0]);
        currentGeometryList.Add(RuntimeData.courseInfo.GeometryList[0]);
        LoadPath(currentGeometryList);
        // Load the local overview path
        var remainingGeometriesList = RuntimeData.courseInfo.GeometryList.Select(x => x).Reverse().ToList();
        LoadOverviewPath(remainingGeometriesList);
    }

    private void UpdateMarkers()
    {
        var positions = new List<Vector3>();
        foreach (var marker in markers)
        {
            var pos = control.GetWorldPosition(marker.Longitude, marker.Latitude);
            // Height is fixed at 5 regardless of the map's world Y.
            positions.Add(new Vector3(pos.x, 5, pos.z));
        }

        baseMapComponent.LinesOnMap.positionCount = positions.Count;
        baseMapComponent.LinesOnMap.SetPositions(positions.ToArray());

        var positions2 = new List<Vector3>();
        foreach (var marker2 in overviewPathMarkers)
        {
            var pos = control.GetWorldPosition(marker2.Longitude, marker2.Latitude);
            positions2.Add(new Vector3(pos.x, 5, pos.z));
        }
        baseMapComponent.LinesOnMap2.positionCount = positions2.Count;
        baseMapComponent.LinesOnMap2.SetPositions(positions2.ToArray());
    }

    public void LoadPath(List<GeometryInfo> paths)
    {
        if (paths != null)
        {
            // Keeps the caller's list, so later map updates redraw from it.
            markers = paths;
            var positions = new List<Vector3>();
            foreach (var marker in markers)
            {
                var pos = control.GetWorldPosition(marker.Longitude, marker.Latitude);
                positions.Add(new Vector3(pos.x, 5, pos.z));
            }

            baseMapComponent.LinesOnMap.positionCount = positions.Count;
            baseMapComponent.LinesOnMap.SetPositions(positions.ToArray());
            lineMaterial.SetRepeatCount(paths.Count);
        }
    }

    public void LoadOverviewPath(List<GeometryInfo> paths)
    {
        if (paths != null)
        {
            overviewPathMarkers = paths;
            var positions = new List<Vector3>();
            foreach (var marker in overviewPathMarkers)
            {
                var pos = control.GetWorldPosition(marker.Longitude, marker.Latitude);
                positions.Add(new Vector3(pos.x, 5, pos.z));
            }
            baseMapComponent.LinesOnMap2.positionCount = positions.Count;
            baseMapComponent.LinesOnMap2.SetPositions(positions.ToArray());
        }
    }

    public void UpdatePath(double lng, double lat)
    {
        var pos = control.GetWorldPosition(lng, lat);
        // With more than one point, only the last point is replaced, leaving the recorded vertices
        // intact.
        if (baseMapComponent.LinesOnMap.positionCount > 1)
        {
            baseMapComponent.LinesOnMap.SetPosition(baseMapComponent.LinesOnMap.positionCount - 1, pos);
        }
        else
        {
            baseMapComponent.LinesOnMap.SetPosition(baseMapComponent.LinesOnMap.positionCount, pos);
        }
    }

    public void UpdateOverviewPath(double lng, double lat)
    {
        var pos = control.GetWorldPosition(lng, lat);
        // Replaces the last point of the remaining line, if it has any points.
        if (baseMapComponent.LinesOnMap2.positionCount > 0)
        {
            baseMapComponent.LinesOnMap2.SetPosition(baseMapComponent.LinesOnMap2.positionCount - 1, pos);
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a course on an Online Maps map: a marker at the start and at the finish, the map centred on
/// the start with the highest zoom at which the whole route fits. LinesOnMap and LinesOnMap2 are the
/// lines drawn over the map (the minimap's ridden and remaining route). Markers follow the map on
/// every map update once SetMapListener has run.
/// </summary>
public class BaseMapComponent : MonoBehaviour
{
    public LineRenderer LinesOnMap;
    public LineRenderer LinesOnMap2;
    [SerializeField] protected GameObject markerPrefab;
    [SerializeField] protected Transform markerContainer;

    protected OnlineMaps map;
    protected OnlineMapsTileSetControl control;
    protected List<MarkerInstance> markers = new List<MarkerInstance>();
    protected List<GeometryInfo> route = new List<GeometryInfo>();

    public void SetMapListener()
    {
        // The map this component sits on (a course screen has its own), else the scene's map.
        map = GetComponentInParent<OnlineMaps>(true);
        if (map == null)
        {
            map = OnlineMaps.instance != null ? OnlineMaps.instance : FindObjectOfType<OnlineMaps>(true);
        }
        control = map != null ? map.GetComponent<OnlineMapsTileSetControl>() : null;
        if (control == null)
        {
            control = OnlineMapsTileSetControl.instance;
        }
        if (map == null)
        {
            Debug.LogError("BaseMapComponent: no OnlineMaps in the scene");
            return;
        }

        // Removed first so repeated calls keep a single handler.
        map.OnMapUpdated -= UpdateMarkers;
        map.OnMapUpdated += UpdateMarkers;
    }

    public void OnCreateDataVideoSuccess(CourseInfo courseInfo)
    {
        if (map == null)
        {
            SetMapListener();
        }

        ClearMarkers();
        if (map == null || courseInfo == null || courseInfo.GeometryList == null || courseInfo.GeometryList.Count == 0)
        {
            return;
        }

        route = new List<GeometryInfo>(courseInfo.GeometryList);
        var start = route[0];
        var finish = route[route.Count - 1];
        AddMarker("Start", start);
        AddMarker("Finish", finish);

        map.zoom = FitZoom(route);
        map.SetPosition(start.Longitude, start.Latitude);
        UpdateMarkers();
    }

    /// <summary>
    /// The highest zoom at which the route's extent fits in the map's view.
    /// </summary>
    protected int FitZoom(List<GeometryInfo> points)
    {
        for (var zoom = OnlineMaps.MaxZoom; zoom > OnlineMaps.MinZoom; zoom--)
        {
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (var p in points)
            {
                map.projection.CoordinatesToTile(p.Longitude, p.Latitude, zoom, out var tx, out var ty);
                minX = System.Math.Min(minX, tx);
                maxX = System.Math.Max(maxX, tx);
                minY = System.Math.Min(minY, ty);
                maxY = System.Math.Max(maxY, ty);
            }

            if ((maxX - minX) * OnlineMaps.TileSize <= map.width && (maxY - minY) * OnlineMaps.TileSize <= map.height)
            {
                return zoom;
            }
        }

        return OnlineMaps.MinZoom;
    }

    protected virtual void UpdateMarkers()
    {
        if (control == null)
        {
            return;
        }

        foreach (var marker in markers)
        {
            var position = control.GetWorldPosition(marker.data.longitude, marker.data.latitude);
            marker.gameObject.transform.position = position;
            marker.gameObject.SetActive(map.InMapView(marker.data.longitude, marker.data.latitude));
        }
    }

    protected void ClearMarkers()
    {
        foreach (var marker in markers)
        {
            if (marker.gameObject != null)
            {
                Destroy(marker.gameObject);
            }
        }

        markers.Clear();
    }

    private void AddMarker(string title, GeometryInfo point)
    {
        var go = markerPrefab != null
            ? Instantiate(markerPrefab, markerContainer != null ? markerContainer : transform)
            : new GameObject(title);
        if (markerPrefab == null)
        {
            go.transform.SetParent(markerContainer != null ? markerContainer : transform, false);
        }

        go.name = title;
        markers.Add(new MarkerInstance
        {
            data = new MarkerData { title = title, latitude = point.Latitude, longitude = point.Longitude, population = $"{point.Altitude}m" },
            gameObject = go,
            transform = go.transform as RectTransform
        });
    }

    protected virtual void OnDestroy()
    {
        if (map != null)
        {
            map.OnMapUpdated -= UpdateMarkers;
        }
    }
}

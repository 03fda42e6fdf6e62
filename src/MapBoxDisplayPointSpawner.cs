using System.Collections.Generic;
using Mapbox.Unity.Map;
using Mapbox.Utils;
using UnityEngine;

/// <summary>
/// Places the start and finish displays of a course on the Mapbox map. When the two would overlap on
/// screen, a single start-and-finish display is shown instead. It keeps the route's start and finish
/// locations, so the displays follow the map each time it updates.
/// </summary>
public class MapBoxDisplayPointSpawner : MonoBehaviour
{
    [SerializeField] private GameObject startPointDisplay;
    [SerializeField] private GameObject endPointDisplay;
    [SerializeField] private GameObject startAndFinishPointDisplay;
    [SerializeField] private Camera mapCamera;
    /// <summary>
    /// Screen distance, in pixels, under which the start and finish displays count as overlapping.
    /// </summary>
    [SerializeField] private float intersectDistance = 60f;

    private readonly List<Vector2d> locations = new List<Vector2d>();
    private AbstractMap map;

    public GameObject StartPointDisplay => startPointDisplay;
    public GameObject EndPointDisplay => endPointDisplay;

    private void Awake()
    {
        map = GetComponent<AbstractMap>();
        if (map != null)
        {
            map.OnUpdated += OnMapUpdated;
        }
    }

    private void OnDestroy()
    {
        if (map != null)
        {
            map.OnUpdated -= OnMapUpdated;
        }
    }

    public void ResetLocations()
    {
        locations.Clear();
        startAndFinishPointDisplay.SetActive(false);
    }

    /// <summary>
    /// The first location added is the start, the last the finish.
    /// </summary>
    public void AddToLocations(double latitude, double longitude)
    {
        locations.Add(new Vector2d(latitude, longitude));
    }

    public void SetDisplayPointToPosition(Vector3 position, bool isStart)
    {
        var display = isStart ? startPointDisplay : endPointDisplay;
        display.transform.position = position;
        display.SetActive(true);
        if (!isStart)
        {
            // The finish has its own display again, so the merged one goes.
            startAndFinishPointDisplay.SetActive(false);
        }
    }

    public bool CheckIfStartAndFinishPointIntersect(Vector3 startPosition, Vector3 finishPosition)
    {
        return ScreenDistance(startPosition, finishPosition) < intersectDistance;
    }

    /// <summary>
    /// Shows the merged display at the start and hides the two single ones.
    /// </summary>
    public void HandleWhenStartAndFinishPointIntersect()
    {
        startAndFinishPointDisplay.transform.position = startPointDisplay.transform.position;
        startAndFinishPointDisplay.SetActive(true);
        startPointDisplay.SetActive(false);
        endPointDisplay.SetActive(false);
    }

    /// <summary>
    /// Re-places the displays for the first and last of the given points.
    /// </summary>
    public void UpdatePosMarker(List<Vector2d> routePoints)
    {
        if (map == null || routePoints == null || routePoints.Count == 0)
        {
            return;
        }

        var start = map.GeoToWorldPosition(routePoints[0]);
        var finish = map.GeoToWorldPosition(routePoints[routePoints.Count - 1]);
        SetDisplayPointToPosition(start, true);
        if (CheckIfStartAndFinishPointIntersect(start, finish))
        {
            endPointDisplay.transform.position = finish;
            HandleWhenStartAndFinishPointIntersect();
        }
        else
        {
            SetDisplayPointToPosition(finish, false);
        }
    }

    private void OnMapUpdated()
    {
        if (locations.Count > 0)
        {
            UpdatePosMarker(locations);
        }
    }

    /// <summary>
    /// On an orthographic camera looking down at the map, a world distance shows as
    /// distance * pixelHeight / (2 * orthographicSize) pixels.
    /// </summary>
    private float ScreenDistance(Vector3 a, Vector3 b)
    {
        var camera = mapCamera != null ? mapCamera : Camera.main;
        var worldDistance = Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));
        if (camera == null)
        {
            return worldDistance;
        }

        if (camera.orthographic)
        {
            return worldDistance * camera.pixelHeight / (2f * camera.orthographicSize);
        }

        return Vector3.Distance(camera.WorldToScreenPoint(a), camera.WorldToScreenPoint(b));
    }
}

using Mapbox.Unity.Map;
using Mapbox.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Pans the Mapbox course map by dragging and zooms it with the scroll wheel. After each change the
/// map is updated and the course line and the start and finish displays follow.
/// </summary>
public class MapBoxPan : MonoBehaviour, IDragHandler, IScrollHandler
{
    [System.NonSerialized] public MapboxComponent mapboxComponent;

    [SerializeField] private Camera mapCamera;
    [SerializeField] private float zoomStep = 0.5f;
    [SerializeField] private float minZoom = 2f;
    [SerializeField] private float maxZoom = 20f;

    private AbstractMap map;

    private void Awake()
    {
        map = GetComponent<AbstractMap>();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (map == null) return;
        // A drag moves the map with the pointer, so the centre moves the other way. On an
        // orthographic camera one pixel is 2 * orthographicSize / pixelHeight world units.
        var camera = mapCamera != null ? mapCamera : Camera.main;
        var worldPerPixel = camera != null && camera.orthographic ? 2f * camera.orthographicSize / camera.pixelHeight : 1f;
        var center = map.GeoToWorldPosition(map.CenterLatitudeLongitude);
        var target = center - new Vector3(eventData.delta.x, 0f, eventData.delta.y) * worldPerPixel;
        map.SetCenterLatitudeLongitude(map.WorldToGeoPosition(target));
        Refresh();
    }

    public void OnScroll(PointerEventData eventData)
    {
        if (map == null || Mathf.Approximately(eventData.scrollDelta.y, 0f)) return;
        map.SetZoom(Mathf.Clamp(map.Zoom + Mathf.Sign(eventData.scrollDelta.y) * zoomStep, minZoom, maxZoom));
        Refresh();
    }

    private void Refresh()
    {
        map.UpdateMap();
        if (mapboxComponent != null)
        {
            mapboxComponent.DrawLine();
            mapboxComponent.OnZoomMap();
        }
    }
}

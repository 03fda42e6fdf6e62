// Stand-in for Infinity Code's Online Maps: the map keeps its centre (longitude, latitude) and zoom, converts
// coordinates to tiles (Web Mercator, 256-pixel tiles) and raises OnMapUpdated at the end of a frame in which it
// changed. It loads and draws no tiles.
using System;
using UnityEngine;

public class OnlineMaps : MonoBehaviour
{
    public const int TileSize = 256;
    public const int MinZoom = 1;
    public const int MaxZoom = 20;

    public static OnlineMaps instance;

    /// <summary>Size of the map in pixels.</summary>
    public int width = 1024;
    public int height = 1024;

    [SerializeField] private double longitude;
    [SerializeField] private double latitude;
    [SerializeField] private float _zoom = 15f;

    private bool needRedraw = true;

    public readonly OnlineMapsProjection projection = new OnlineMapsProjectionSphericalMercator();

    public event Action OnMapUpdated;

    public int zoom
    {
        get => (int)_zoom;
        set
        {
            var z = Mathf.Clamp(value, MinZoom, MaxZoom);
            if (Math.Abs(z - _zoom) < float.Epsilon) return;
            _zoom = z;
            needRedraw = true;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        instance = this;
        needRedraw = true;
    }

    private void LateUpdate()
    {
        if (!needRedraw) return;
        needRedraw = false;
        OnMapUpdated?.Invoke();
    }

    public void SetPosition(double lng, double lat)
    {
        lat = Math.Max(-85.05112878, Math.Min(85.05112878, lat));
        lng = ((lng + 180) % 360 + 360) % 360 - 180;
        if (lng == longitude && lat == latitude) return;
        longitude = lng;
        latitude = lat;
        needRedraw = true;
    }

    public void GetPosition(out double lng, out double lat)
    {
        lng = longitude;
        lat = latitude;
    }

    public bool InMapView(double lng, double lat)
    {
        projection.CoordinatesToTile(longitude, latitude, zoom, out var cx, out var cy);
        projection.CoordinatesToTile(lng, lat, zoom, out var px, out var py);
        var max = 1 << zoom;
        var dx = px - cx;
        if (dx > max / 2.0) dx -= max;
        if (dx < -max / 2.0) dx += max;
        return Math.Abs(dx) * TileSize <= width / 2.0 && Math.Abs(py - cy) * TileSize <= height / 2.0;
    }
}

// Stand-in for Online Maps' controls: the tileset control places coordinates in the world (the map's view is a plane
// sizeInScene wide, centred on the control's position, x east and z north) and on the screen; the orbit camera raises
// OnCameraControl when it turns; the raw-image forwarder maps map-screen points into its own rectangle.
using System;
using UnityEngine;

public class OnlineMapsControlBase : MonoBehaviour
{
    public bool allowZoom = true;

    protected OnlineMaps map
    {
        get
        {
            var m = GetComponent<OnlineMaps>();
            return m != null ? m : OnlineMaps.instance;
        }
    }

    /// <summary>Screen position of a coordinate: the map's pixel within its view, the view covering the screen.</summary>
    public virtual Vector2 GetScreenPosition(double lng, double lat)
    {
        var m = map;
        m.GetPosition(out var clng, out var clat);
        m.projection.CoordinatesToTile(clng, clat, m.zoom, out var cx, out var cy);
        m.projection.CoordinatesToTile(lng, lat, m.zoom, out var px, out var py);
        var sx = Screen.width / (double)m.width;
        var sy = Screen.height / (double)m.height;
        return new Vector2(
            (float)(Screen.width / 2.0 + (px - cx) * OnlineMaps.TileSize * sx),
            (float)(Screen.height / 2.0 - (py - cy) * OnlineMaps.TileSize * sy));
    }
}

public class OnlineMapsTileSetControl : OnlineMapsControlBase
{
    public static OnlineMapsTileSetControl instance;

    /// <summary>Size of the map's view in world units.</summary>
    public Vector2 sizeInScene = new Vector2(1024, 1024);

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        instance = this;
    }

    public Vector3 GetWorldPosition(double lng, double lat)
    {
        var m = map;
        m.GetPosition(out var clng, out var clat);
        m.projection.CoordinatesToTile(clng, clat, m.zoom, out var cx, out var cy);
        m.projection.CoordinatesToTile(lng, lat, m.zoom, out var px, out var py);
        var ux = sizeInScene.x / m.width;
        var uz = sizeInScene.y / m.height;
        return transform.position + new Vector3(
            (float)((px - cx) * OnlineMaps.TileSize * ux),
            0f,
            (float)(-(py - cy) * OnlineMaps.TileSize * uz));
    }
}

public class OnlineMapsCameraOrbit : MonoBehaviour
{
    public static OnlineMapsCameraOrbit instance;

    /// <summary>x is the tilt, y the turn around the map, in degrees.</summary>
    public Vector2 rotation;
    public float distance = 1000f;

    public event Action OnCameraControl;

    private Vector2 lastRotation;
    private float lastDistance;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        instance = this;
    }

    private void LateUpdate()
    {
        if (rotation == lastRotation && Math.Abs(distance - lastDistance) < float.Epsilon) return;
        lastRotation = rotation;
        lastDistance = distance;
        OnCameraControl?.Invoke();
    }
}

public class OnlineMapsRawImageTouchForwarder : MonoBehaviour
{
    /// <summary>The rectangle the map's picture is shown in; with none, points pass unchanged.</summary>
    public RectTransform targetRect;

    public Vector2 MapToForwarderSpace(Vector2 point)
    {
        if (targetRect == null) return point;
        var rect = targetRect.rect;
        var fx = point.x / Screen.width;
        var fy = point.y / Screen.height;
        var origin = targetRect.position;
        return new Vector2(origin.x + rect.x + fx * rect.width, origin.y + rect.y + fy * rect.height);
    }
}

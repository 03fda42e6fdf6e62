/*
 * In PrimeMinister mode, puts a clickable UI marker over the minimap for each observation point on
 * the course and keeps it aligned with the map. Start waits for course info, builds the markers,
 * then hands the course to BaseMapComponent. Positions are recomputed whenever the map updates or
 * the orbit camera moves. Clicking a marker moves the game to that point's 360 view and recentres
 * the map. In any other mode the expand button is hidden and nothing else is set up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using jp.co.galvivio.Application.RoomManagement;
using UniRx.Async;

public class MiniMapObservationPoints : MonoBehaviour
{
    [Serializable]
    public class PointData
    {
        public string name;
        public double longitude;
        public double latitude;
        public double altitude;
        public bool isRight;

        public PointData(double longitude, double latitude, double altitude, string name, string Side)
        {
            this.longitude = longitude;
            this.latitude = latitude;
            this.altitude = altitude;
            this.name = name;
            // True only for the exact lowercase string "right"; any other value, or null, means
            // left.
            isRight = "right".Equals(Side);
        }
    }

    [Serializable]
    public class PointInstance
    {
        public PointData data;
        public GameObject gameObject;
        public RectTransform transform;
    }

    [SerializeField] private List<PointInstance> markers;
    public OnlineMapsRawImageTouchForwarder forwarder;
    public RectTransform container;
    public GameObject prefab;

    private Canvas canvas;
    private OnlineMaps map;
    private OnlineMapsTileSetControl control;

    [SerializeField] private BaseMapComponent baseMapComponent;
    [SerializeField] private GameObject btnExpandMap;

    /// <summary>
    /// RectTransformUtility needs a null camera for overlay canvases and the canvas camera
    /// otherwise.
    /// </summary>
    public Camera worldCamera
    {
        get
        {
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                return null;
            }
            return canvas.worldCamera;
        }
    }

    private void OnEnable()
    {
        // Cached on enable so worldCamera works as soon as markers are positioned.
        canvas = container.GetComponentInParent<Canvas>();
    }

    async private void Start()
    {
        if (RoomManager.mode != (int)ModeGame.PrimeMinister)
        {
            btnExpandMap.SetActive(false);
            return;
        }
        map = OnlineMaps.instance;
        control = OnlineMapsTileSetControl.instance;

        // Both the map and the orbit camera trigger a full marker reposition.
        map.OnMapUpdated += UpdateMarkers;
        OnlineMapsCameraOrbit.instance.OnCameraControl += UpdateMarkers;

        markers = new List<PointInstance>();

        // The markers and BaseMapComponent are set up only after the course info is loaded.
        await UniTask.WaitUntil(
                () => RuntimeData.courseInfo != null);
        CreateMarker();

        baseMapComponent.SetMapListener();
        baseMapComponent.OnCreateDataVideoSuccess(RuntimeData.courseInfo);
    }

    public void CreateMarker()
    {
        foreach (var point in RuntimeData.courseInfo.PointList)
        {
            // One prefab instance per course point, parented to the container at unit scale.
            var markerObj = Instantiate(prefab) as GameObject;
            RectTransform markerTrans = markerObj.transform as RectTransform;
            markerTrans.SetParent(container);
            markerObj.transform.localScale = Vector3.one;
            markerObj.name = point.Name;

            var marker = new PointInstance();
            // The stored name is the image file name without its extension, for example "cp03"
            // from ".../cp03.jpg"; it later builds the 360-image path.
            marker.data = new PointData(point.Longitude, point.Latitude, point.Altitude, Path.GetFileNameWithoutExtension(point.ImageUrl), point.Side);
            marker.gameObject = markerObj;
            marker.transform = markerTrans;

            Button buttonComponent = markerObj.GetComponentInChildren<Button>();
            if (buttonComponent)
            {
                // The lambda captures this iteration's marker, so each button uses its own point.
                buttonComponent.onClick.AddListener(() =>
                {
                    Vector3 positionTeleport = CourseDataEncoder.Instance.GetGamePosition(
                        (float)marker.data.latitude,
                        (float)marker.data.longitude,
                        (float)marker.data.altitude);
                    // Facing yaw is 90 for right-side points and 270 otherwise.
                    Vector3 rotation = new Vector3(0,
                        marker.data.isRight ? 90 : 270,
                        0);
                    // Path built from the app's persistent data folder, the course ID and the
                    // point's stored name.
                    string path = String.Format(StringManager.IMAGE_360_PATH,
                        Application.persistentDataPath,
                        RuntimeData.courseInfo.ID,
                        marker.data.name);

                    GameController.Instance.SetObservationView(positionTeleport, rotation, path);
                    OnlineMaps.instance.SetPosition(marker.data.longitude, marker.data.latitude);
                });
            }
            markers.Add(marker);
        }
        // Positions the new markers right away instead of waiting for a map update.
        UpdateMarkers();
    }

    private void UpdateMarkers()
    {
        foreach (var marker in markers)
        {
            UpdateMarker(marker);
        }
    }

    private void UpdateMarker(PointInstance marker)
    {
        // Map position to screen space
        double markerlng = marker.data.longitude;
        double markerlat = marker.data.latitude;
        // Map coordinates to screen pixels through the tile-set control.
        Vector2 point = control.GetScreenPosition(markerlng, markerlat);

        // With a forwarder the map is shown through a RawImage, so points outside the map view are
        // hidden and the rest converted into forwarder space.
        if (forwarder != null)
        {
            // Perform if found marker is inside the map view
            if (!map.InMapView(markerlng, markerlat))
            {
                marker.gameObject.SetActive(false);
                return;
            }
            point = forwarder.MapToForwarderSpace(point);
        }

        //Position over the screen bound or not
        if (point.x < 0 || point.x > Screen.width || point.y < 0 ||
            point.y > Screen.height)
        {
            marker.gameObject.SetActive(false);
            return;
        }
        RectTransform markerTrans = marker.transform;
        if (!marker.gameObject.activeSelf)
        {
            marker.gameObject.SetActive(true);
        }

        Vector2 point2d;

        // Screen point to the container's local space, using null for overlay canvases.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(markerTrans.parent as RectTransform,
            point, this.worldCamera, out point2d);

        markerTrans.localPosition = point2d;
    }
}

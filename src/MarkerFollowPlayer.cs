/*
 * Places a map marker for one rider and glides it along that rider's course. Start finds the
 * PlayerController whose GameObject has the same name, puts the marker at the rider's interpolated
 * position and sets its icon. Each Update, GetPlayerPos picks the next vertex and the time left,
 * AngleCalculate sets the bearing, and MoveMarker steps lng/lat at a speed recomputed to arrive on
 * time before SetMarkerPos places the transform. MapFollowLocalPlayer reads lng/lat through
 * GetMarkerPosition when it jumps to this rider.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MarkerFollowPlayer : MonoBehaviour
{
    /// <summary>
    /// Set in GetPlayer by matching GameObject names; Start and Update dereference it.
    /// </summary>
    [HideInInspector]
    public PlayerController Player;
    public Image icon;

    /// <summary>
    /// Bearing to the target in tile space minus 90 degrees; MoveMarker adds 180 before stepping.
    /// </summary>
    private float rotation;
    private OnlineMaps Map;
    private double lng;
    private double lat;
    private double targetLng;
    private double targetLat;
    private double MoveTime;
    private double Realspeed;
    private double RealDistance;
    /// <summary>
    /// Speed per hour, turned into a per-frame distance with deltaTime / 3600.
    /// </summary>
    private double MapSpeed;
    private OnlineMapsTileSetControl control;

    // Use this for initialization
    void Start()
    {
        Map = transform.root.GetComponentInChildren<OnlineMaps>();
        GetPlayer();
        control = OnlineMapsTileSetControl.instance;
        CurrentPosition(Player.CurrentBikePlayer);
        SetPlayerIcon();
    }

   /// <summary>
   /// Returns the marker's current interpolated coordinates, not the rider's exact position.
   /// </summary>
   public void GetMarkerPosition(out double Lng,out double Lat)
    {
        Lng = lng;
        Lat = lat;
    }

    // Update is called once per frame
    void Update()
    {
        GetPlayerPos();
        AngleCalculate();
        MoveMarker();
    }

    /// <summary>
    /// When set, its data is kept in step with lng/lat; while null, only this transform moves.
    /// </summary>
    private MarkerInstance _markerInstance;

    private void SetMarkerPos()
    {
        // Converts the coordinates to a world position through the tile-set control.
        transform.position = control.GetWorldPosition(lng, lat);
        if (_markerInstance == null)
        {
            return;
        }
        _markerInstance.data.longitude = lng;
        _markerInstance.data.latitude = lat;
    }

    private void GetPlayer()
    {
        // If several controllers share the name, the last one found wins.
        foreach (PlayerController element in FindObjectsOfType<PlayerController>())
        {
            if (element.name == gameObject.name)
            {
                Player = element;
            }
        }
        // The local rider's icon is hidden.
        icon.gameObject.SetActive(!Player.IsLocalPlayer());
    }

    private void SetPlayerIcon()
    {
        // The local rider gets no icon.
        if (Player.Player.isLocalPlayer)
        {
            return;
        }
        if (!string.IsNullOrEmpty(Player.Player.iconUrl))
        {
            // Downloads the icon cropped to 64x64 with no caching; the sprite is replaced only
            // when a sprite comes back.
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(
                Player.Player.iconUrl,
                delegate (Sprite imgSprite, object[] @params)
                {
                    if (imgSprite != null)
                    {
                        this.icon.sprite = imgSprite;
                    }
                },
                new object[]
                {
                ImageAction.CROP,
                64,
                64,
                CacheType.None
                });
            return;
        }
        // Without a URL, the built-in icon list is indexed by iconId.
        icon.sprite = AssetModels.Instance.UserIconList[(int)Player.Player.iconId];
    }

    private void GetPlayerPos()
    {
        BikePlayer currentplayer = Player.CurrentBikePlayer;
        // Same vertex and speed logic as MapFollowLocalPlayer.MinimapUpdate, but without
        // rebuilding paths.
        if (currentplayer.DataCourse.courseInfo.GeometryList[currentplayer.IndexRoad].Latitude != currentplayer.DataCourse.courseInfo.GeometryList[currentplayer.DataCourse.courseInfo.GeometryList.Count - 1].Latitude)
        {
            if (targetLat != currentplayer.DataCourse.courseInfo.GeometryList[currentplayer.IndexRoad + 1].Latitude)
            {
                targetLng = currentplayer.DataCourse.courseInfo.GeometryList[currentplayer.IndexRoad + 1].Longitude;
                targetLat = currentplayer.DataCourse.courseInfo.GeometryList[currentplayer.IndexRoad + 1].Latitude;
            }

            // route Distance and CurrentLength are in m
            RealDistance = (currentplayer.DataCourse.courseInfo.GeometryList[currentplayer.IndexRoad + 1].Distance - currentplayer.CurrentLength) / 1000f;
            // Used with RealDistance in km by TimeCalculate, and the per-hour step in MoveMarker
            // reads MoveTime as hours.
            Realspeed = currentplayer.Speed;
        }
        else
        {
            Realspeed = 0;
        }
        TimeCalculate();
    }

    void MoveMarker()
    {
        // Steps with last frame's speed, then recomputes the speed from what remains.
        OnlineMapsUtils.
            GetCoordinateInDistance(lng, lat, (float)MapSpeed * Time.deltaTime / 3600, rotation + 180, out lng, out lat);
        OnlineMapsUtils.
            DistanceBetweenPoints(lng, lat, targetLng, targetLat, out double dxm, out double dym);

        if (MoveTime > 0)
        {
            MapSpeed = Math.Sqrt(dxm * dxm + dym * dym) / MoveTime;
        }
        else
        {
            MapSpeed = 0;
        }

        SetMarkerPos();
        // Within 0.001 of the target, the next frame's step is zeroed.
        if (Math.Sqrt(dxm * dxm + dym * dym) > 0.001)
        {
            return;
        }

        MapSpeed = 0;
    }

    void TimeCalculate()
    {
        if (Realspeed > 0)
        {
            MoveTime = RealDistance / Realspeed;
        }
        else
        {
            MoveTime = 0;
        }
    }

    void CurrentPosition(BikePlayer newplayer)
    {
        if (newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad].Latitude != newplayer.DataCourse.courseInfo.GeometryList[newplayer.DataCourse.courseInfo.GeometryList.Count - 1].Latitude)
        {
            // Distance already ridden past the current vertex, in km. Example: CurrentLength 1250
            // m and vertex Distance 1000 m give 0.25.
            float distance = (newplayer.CurrentLength - newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad].Distance) / 1000f;
            Map.projection.CoordinatesToTile(newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad].Longitude, newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad].Latitude, Map.zoom, out double RoadTileX, out double RoadTileY);
            Map.projection.CoordinatesToTile(newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad + 1].Longitude, newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad + 1].Latitude, Map.zoom, out double RoadTileTargetX, out double RoadTileTargetY);
            // The marker is placed from the current vertex along the segment's tile-space heading,
            // using the same +180 offset as MoveMarker.
            var yaw =
                (float)OnlineMapsUtils.Angle2D(RoadTileX, RoadTileY, RoadTileTargetX,
                        RoadTileTargetY) - 90;
            OnlineMapsUtils.GetCoordinateInDistance(
                newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad].Longitude,
                newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad].Latitude, distance, yaw + 180, out lng, out lat);
            SetMarkerPos();
        }
        // A finished road pins the marker to the course's last vertex.
        if (newplayer.IsFinishRoad)
        {
            lng = newplayer.DataCourse.courseInfo.GeometryList[newplayer.DataCourse.courseInfo.GeometryList.Count - 1].Longitude;
            lat = newplayer.DataCourse.courseInfo.GeometryList[newplayer.DataCourse.courseInfo.GeometryList.Count - 1].Latitude;
            SetMarkerPos();
        }
    }

    void AngleCalculate()
    {
        Map.projection.CoordinatesToTile(lng, lat, Map.zoom, out double currentTileX, out double currentTileY);
        Map.projection.CoordinatesToTile(targetLng, targetLat, Map.zoom, out double targetTileX, out double targetTileY);
        rotation =
            (float)OnlineMapsUtils.Angle2D(currentTileX, currentTileY, targetTileX, targetTileY) - 90;
    }

    private void OnDestroy()
    {
        if (_markerInstance != null)
        {
            Destroy(_markerInstance.gameObject);
        }
    }
}

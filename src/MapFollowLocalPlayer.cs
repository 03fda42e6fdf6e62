/*
 * Keeps the minimap centred on the selected rider and glides it toward that rider's next course
 * vertex every frame. Update runs MinimapUpdate, AngleCalculate and MoveMap in that order.
 * MinimapUpdate picks the target vertex and the time left to reach it. AngleCalculate turns the
 * heading into a bearing and a canvas rotation. MoveMap advances lng/lat at a speed recomputed
 * each frame so the map arrives when the rider does. When the selected rider changes, the map
 * jumps to that rider's MarkerFollowPlayer position, and for PRODUCT users the marker show/hide
 * check against the game view is skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MapFollowLocalPlayer : MonoBehaviour
{
    [SerializeField] private bool isOverViewMode = true;
    public Transform Marker;
    public Transform CanvasMiniMap;

    public List<PlayerController> bikePlayers;
    private OnlineMaps Map;
    /// <summary>
    /// Current map centre; MoveMap steps it and CurrentPosition overwrites it when the followed
    /// rider changes.
    /// </summary>
    private double lng;
    private double lat;
    /// <summary>
    /// Next course vertex of the selected rider, set in MinimapUpdate and used as the heading and
    /// distance reference.
    /// </summary>
    private double targetLng;
    private double targetLat;
    /// <summary>
    /// Bearing from the centre to the target in tile space, offset by -90 degrees; MoveMap adds 180
    /// before stepping.
    /// </summary>
    private float rotation;
    /// <summary>
    /// Speed per hour: MoveMap multiplies it by deltaTime in seconds and divides by 3600 to get the
    /// distance for one frame.
    /// </summary>
    private double MapSpeed;
    /// <summary>
    /// Hours left to reach the target, from RealDistance / Realspeed; zero stops the map.
    /// </summary>
    private double MoveTime;
    private double Realspeed;
    private double RealDistance;
    /// <summary>
    /// Name of the rider the map last jumped to; empty at start, so the first selected rider always
    /// triggers a jump.
    /// </summary>
    private string CurrentPlayerName = "";
    [SerializeField] private Image TargetImage;
    [SerializeField] private Button place1Button;
    private OnlineMapsTileSetControl zoomControl;
    private GameController gameController;
    [SerializeField] private Camera mapCamera;
    [SerializeField] private RectTransform CanvasRect;
    private MinimapRacingPath minimapRacingPath;

    void Start()
    {
        // Created before GetBikePlayers, which appends to it.
        bikePlayers = new List<PlayerController>();
        Map = GetComponent<OnlineMaps>();
        GetBikePlayers();
        zoomControl = Map.GetComponent<OnlineMapsTileSetControl>();
        gameController = FindObjectOfType<GameController>();
        minimapRacingPath = FindObjectOfType<MinimapRacingPath>();
    }

    void Update()
    {
        // PRODUCT users always follow, whether or not the game controller has a current view.
        if (RuntimeData.user.type == (int)Define.TentonType.PRODUCT)
        {
            if (bikePlayers == null)
            {
                return;
            }
            MinimapUpdate();
            AngleCalculate();
            MoveMap();
            // Zoom is enabled only while the pointer is over an element carrying MouseTargetUI.
            zoomControl.allowZoom = isMouseOverUI();
            return;
        }

        zoomControl.allowZoom = isMouseOverUI();
        // With no current view the marker is hidden and the map stays still for this frame.
        if (gameController.currentView == null)
        {
            if (Marker.gameObject.activeInHierarchy)
            {
                Marker.gameObject.SetActive(false);
            }
            return;
        }
        else
        {
            if (!Marker.gameObject.activeInHierarchy)
            {
                Marker.gameObject.SetActive(true);
            }
        }

        MinimapUpdate();
        AngleCalculate();
        MoveMap();
    }

    private bool isMouseOverUI()
    {
        // Raycasts every UI element under the mouse and reports true on the first hit that has a
        // MouseTargetUI component; with no hits it returns false.
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;

        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, raycastResults);

        for (int i = 0; i < raycastResults.Count; i++)
        {
            if (raycastResults[i].gameObject.GetComponent<MouseTargetUI>() != null)
            {
                return true;
            }
        }

        return false;
    }
    
    void CurrentPosition(BikePlayer newplayer)
    {
        // Matches markers by the name of their rider's current bike, writes that marker's
        // coordinates straight into lng/lat and moves the map there. If no marker matches, the
        // centre is left unchanged.
        foreach (MarkerFollowPlayer marker in FindObjectsOfType<MarkerFollowPlayer>())
        {
            if (marker.Player.CurrentBikePlayer.name == newplayer.name)
            {
                Debug.Log("Get player");
                marker.GetMarkerPosition(out lng, out lat);
                this.Map.SetPosition(lng, lat);
                return;
            }
        }
    }

    void MoveMap()
    {
        // Steps first with the speed from the previous frame, then measures what is left to the
        // target. Example: MapSpeed 30 and deltaTime 0.02 give 30 * 0.02 / 3600 ≈ 0.000167 per
        // frame.
        OnlineMapsUtils.
            GetCoordinateInDistance(lng, lat, (float)MapSpeed * Time.deltaTime / 3600, rotation + 180, out lng, out lat);
        OnlineMapsUtils.
            DistanceBetweenPoints(lng, lat, targetLng, targetLat, out double dxm, out double dym);

        if (MoveTime > 0)
        {
            // Remaining distance divided by remaining time, so the map arrives on schedule.
            // Example: 0.5 left and MoveTime 0.0167 h give a MapSpeed of about 30.
            MapSpeed = Math.Sqrt(dxm * dxm + dym * dym) / MoveTime;
        }
        else
        {
            MapSpeed = 0;
        }

        Map.SetPosition(lng, lat);
        // The path's moving tip follows the new centre.
        minimapRacingPath.UpdatePath(lng, lat);
        // Within 0.001 of the target, the speed is zeroed so the next frame's step does not move;
        // MoveMap recomputes it right after that step.
        if (Math.Sqrt(dxm * dxm + dym * dym) > 0.001)
        {
            return;
        }
        MapSpeed = 0;
    }

    void TimeCalculate()
    {
        // A non-positive speed gives MoveTime 0, and MoveMap then holds MapSpeed at 0.
        if (Realspeed > 0)
        {
            MoveTime = RealDistance / Realspeed;
        }
        else
        {
            MoveTime = 0;
        }
    }

    void MinimapUpdate()
    {
        foreach (PlayerController player in bikePlayers)
        {
            if (player.IsSelected())
            {
                var currentplayer = player.CurrentBikePlayer;
                // When the selection changes, this only jumps to the new rider and returns, so
                // target, path and finish checks wait until the next frame.
                if (CurrentPlayerName != currentplayer.name)
                {
                    CurrentPlayerName = currentplayer.name;
                    CurrentPosition(currentplayer);
                    return;
                }

                // Matching latitudes are taken to mean the rider is on the last vertex; only then
                // is IndexRoad + 1 skipped, which keeps the index inside the list.
                if (currentplayer.DataCourse.courseInfo.GeometryList[currentplayer.IndexRoad].Latitude != currentplayer.DataCourse.courseInfo.GeometryList[currentplayer.DataCourse.courseInfo.GeometryList.Count - 1].Latitude)
                {
                    // The target changes only when the next vertex does, so both path lines are
                    // rebuilt once per vertex rather than every frame.
                    if (targetLat != currentplayer.DataCourse.courseInfo.GeometryList[currentplayer.IndexRoad + 1].Latitude)
                    {
                        targetLng = currentplayer.DataCourse.courseInfo.GeometryList[currentplayer.IndexRoad + 1].Longitude;
                        targetLat = currentplayer.DataCourse.courseInfo.GeometryList[currentplayer.IndexRoad + 1].Latitude;

                        var overviewPath = new List<GeometryInfo>();
                        var remainingGeometriesList = new List<GeometryInfo>();
                        // Travelled line: vertices 0..IndexRoad plus the current vertex again,
                        // which serves as the tip UpdatePath moves. Example: IndexRoad 2 gives
                        // [v0, v1, v2, v2].
                        for (int i = 0; i <= currentplayer.IndexRoad; i++)
                        {
                            overviewPath.Add(currentplayer.DataCourse.courseInfo.GeometryList[i]);
                        }
                        overviewPath.Add(currentplayer.DataCourse.courseInfo.GeometryList[currentplayer.IndexRoad]);
                        minimapRacingPath.LoadPath(overviewPath);
                        // Remaining line, from the last vertex back to IndexRoad + 1. Example: six
                        // vertices and IndexRoad 2 give [v5, v4, v3].
                        for (int i = currentplayer.DataCourse.courseInfo.GeometryList.Count - 1; i > currentplayer.IndexRoad; i--)
                        {
                            remainingGeometriesList.Add(currentplayer.DataCourse.courseInfo.GeometryList[i]);
                        }
                        minimapRacingPath.LoadOverviewPath(remainingGeometriesList);
                    }

                    // route Distance and CurrentLength are in m
                    RealDistance = (currentplayer.DataCourse.courseInfo.GeometryList[currentplayer.IndexRoad + 1].Distance - currentplayer.CurrentLength) / 1000f;
                    Realspeed = currentplayer.Speed;
                }
                else
                {
                    Realspeed = 0;
                }
                // Runs every frame for the selected rider, so MoveTime follows the rider's current
                // speed.
                TimeCalculate();
            }
            // Once the local rider finishes, the whole minimap hierarchy, from this object's root,
            // is deactivated.
            if (player.IsLocalPlayer() && player.IsFinish())
            {
                transform.root.gameObject.SetActive(false);
            }
        }
    }

    IEnumerator Loading(BikePlayer bikeplayer)
    {
        // Sets the target image's alpha, waits one second, then sets alpha to 0.
        Color tempColor = TargetImage.color;
        tempColor.a = 232;
        TargetImage.color = tempColor;
        yield return new WaitForSeconds(1f);
        tempColor.a = 0;
        TargetImage.color = tempColor;
    }

    void AngleCalculate()
    {
        // Both points are converted to tile coordinates at the current zoom, so the angle matches
        // the map as drawn.
        Map.projection.CoordinatesToTile(lng, lat, Map.zoom, out double currentTileX, out double currentTileY);
        Map.projection.CoordinatesToTile(targetLng, targetLat, Map.zoom, out double targetTileX, out double targetTileY);
        rotation =
            (float)OnlineMapsUtils.Angle2D(currentTileX, currentTileY, targetTileX, targetTileY) - 90;

        // After the outer negation, the Z angle works out to Angle2D + 90; each call starts a
        // 2-second DOTween rotation of the minimap canvas toward it.
        var angleEuler = new Vector3(0f,
                                    0f,
                                    -(float)OnlineMapsUtils.Angle2D(currentTileX, currentTileY, targetTileX, targetTileY) - 90) * -1;
        CanvasMiniMap.DOLocalRotate(angleEuler, 2, RotateMode.Fast);
    }

    public void GetBikePlayers()
    {
        // Adds every PlayerController in the scene whose name is not already listed, so repeated
        // calls add only newcomers.
        var player = FindObjectsOfType<PlayerController>();
        foreach (PlayerController bike in player)
        {
            if (bikePlayers.Count == 0)
            {
                bikePlayers.Add(bike);
            }
            else if (!CheckListPlayers(bike))
            {
                bikePlayers.Add(bike);
            }
        }
    }

    public void removeBikePlayer(PlayerController player)
    {
        bikePlayers.Remove(player);
    }

    /// <summary>
    /// Players are compared by GameObject name, not by reference.
    /// </summary>
    private bool CheckListPlayers(PlayerController player)
    {
        foreach (PlayerController element in bikePlayers)
        {
            if (player.name == element.name)
            {
                return true;
            }
        }
        return false;
    }
}

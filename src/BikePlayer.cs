/*
 * Moves one rider along the course's path points. Each frame it eases the transform toward a
 * target position that UpdatePlayerState takes from the networked Player record, turns it toward
 * upcoming points, and shows or hides the model by its distance to the local rider. PlayerSetting
 * (local) or PlayerOtherSetting (remote) must run first: Prepare puts the rider in a start-grid
 * slot of three lanes, registers it in ListPlayerPanel's lane lists and sets isPrepare, and the
 * model and info panel are loaded after it. TrackingLane and TrakingOvertakingInLane shift riders
 * between lanes, or fade one model, when a rider closes within two units of another in the same
 * lane. A remote rider whose road index reaches the last point is flagged; LateUpdate fires the
 * finish once it settles, and Update then runs it on past the end while fading it out.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using jp.co.galvivio.Application.RoomManagement;
using Zenject;
using System;
using System.Collections.Generic;
using UniRx.Async;
using System.Threading;
using Newtonsoft.Json;

/// <summary>
/// Both comparison interfaces order riders by Player.distance minus the model's z offset,
/// ascending, which is the order List.Sort gives the lane lists in ChangeRoadLane.
/// </summary>
public class BikePlayer : MonoBehaviour, IComparer<BikePlayer>, IComparable<BikePlayer>
{
    private bool isLaneLeft = false;
    public UnityEvent playerFinish = new UnityEvent();
    public float Speed;
    public float videoTime;
    /// <summary>
    /// The grid slot used by the local rider and by a selected rider outside mode 6 (row 0, lane
    /// 0). Prepare skips this slot when it searches free slots for remote riders.
    /// </summary>
    public const int LOCAL_ROAD_INDEX_DEFAULT = 0;
    public static int LOCAL_LANE_INDEX_DEFAULT = 0;
    /// <summary>
    /// Copied from GameController.timeCount when SetFinishGame runs.
    /// </summary>
    public int finishTime;
    public bool isFinish;
    GameObject rootPointObj;
    GameObject nextPointObj;
    List<Transform> pathPoints;

    /// <summary>
    /// isPrepare is set only at the end of Prepare, and Update does not move or rotate the rider
    /// until it is true.
    /// </summary>
    bool isLean, isPrepare;
    int playerGender;
    /// <summary>
    /// Appearance ids start at -1. The getters below return 1 for any value under 1.
    /// </summary>
    int indexAvatar = -1, indexBicycle = -1, indexHelmet = -1, indexInList;
    string bicycleColor = "string";

    /// <summary>
    /// nextIndexRoad is the path index the rider is heading toward. indexRoadStart is the
    /// start-grid row, which is the slot number divided by 3.
    /// </summary>
    int nextIndexRoad, indexRoadStart;

    /// <summary>
    /// Set to a slot number modulo 3 in Prepare, then changed by TrackingLane and MoveToLane.
    /// </summary>
    [SerializeField]
    int indexLane;
    /// <summary>
    /// Signed degrees computed by SetLean. ResetLean reads only its sign.
    /// </summary>
    float angleLean;
    MinimapPlayers MapComponent;
    MapFollowLocalPlayer Map;
    PositionPlayerOnMapComponent posComponent;
    public ModelPlayerComponent modelPlayer;
    public InfomationComponent info;
    CourseDataEncoder dataCourse;
    public PlayerController controller;
    PlayerWindComponent playerWindComponent;
    [SerializeField]
    RuntimeAnimatorController animator;


    /// <summary>
    /// Velocity state that Vector3.SmoothDamp in Move carries from one frame to the next.
    /// </summary>
    private Vector3 currentVelocity = Vector3.zero;
    private float smoothTime = 0.5f;
    /// <summary>
    /// Becomes true once a remote rider on its last point has settled on its target. It switches
    /// Update to finish handling.
    /// </summary>
    private bool _isFinalRoadComplete;
    /// <summary>
    /// Latest position reported by UpdatePlayerState. Move eases the transform toward it.
    /// </summary>
    private Vector3 targetPosition;

    /// <summary>
    /// True while this rider passes another inside lane 2. TrakingOvertakingInLane clears it.
    /// </summary>
    public bool _isOvertakingInLane;
    /// <summary>
    /// Bounds of the gap over which the overtaken model fades. A gap of 1 or less gives alpha 0, a
    /// gap of 1.5 or more gives alpha 1, and 1.25 gives 0.5.
    /// </summary>
    private float minOvertakingTargetDistance = 1f;
    private float maxOvertakingTargetDistance = 1.5f;

    /// <summary>
    /// Reads the controller fetched in Awake, so it is valid only after Awake has run.
    /// </summary>
    public bool IsLocal
    {
        get
        {
            return controller.IsLocalPlayer();
        }
    }

    public bool IsRunning
    {
        get
        {
            return controller.IsRunning();
        }
    }

    /// <summary>
    /// Set from Player.distance in UpdatePlayerState. CheckShowModel compares it with the local
    /// rider's value.
    /// </summary>
    public float CurrentLength
    {
        get; set;
    }

    public bool IsFinishRoad
    {
        get => controller.IsFinish();
    }

    /// <summary>
    /// The local rider reads PlayerManager's local choice and a remote rider reads its own field.
    /// Both fall back to 1 below 1, so -1 gives 1.
    /// </summary>
    public int IndexAvatar
    {
        get
        {
            if (IsLocal)
            {
                if (SingletonMonoBehaviour<PlayerManager>.Instance.IndexAvatarLocal >= 1) return SingletonMonoBehaviour<PlayerManager>.Instance.IndexAvatarLocal;
                else return 1;
            }
            else
            {
                if (indexAvatar >= 1) { return indexAvatar; }
                return 1;
            }
        }
        set
        {
            indexAvatar = value;
        }
    }
    /// <summary>
    /// Same local/remote split and fallback to 1 as IndexAvatar.
    /// </summary>
    public int IndexBicycle
    {
        get
        {
            if (IsLocal)
            {
                if (SingletonMonoBehaviour<PlayerManager>.Instance.IndexBicycleLocal >= 1) return SingletonMonoBehaviour<PlayerManager>.Instance.IndexBicycleLocal;
                else return 1;
            }
            else
            {
                if (indexBicycle >= 1) { return indexBicycle; }
                return 1;
            }
        }
        set
        {
            indexBicycle = value;
        }
    }
    /// <summary>
    /// Same rule as IndexAvatar, read from PlayerManager's helmet value for the local rider.
    /// </summary>
    public int IndexHelmet
    {
        get
        {
            if (IsLocal)
            {
                if (SingletonMonoBehaviour<PlayerManager>.Instance.IndeHelmetLocal >= 1) return SingletonMonoBehaviour<PlayerManager>.Instance.IndeHelmetLocal;
                else return 1;
            }
            else
            {
                if (indexHelmet >= 1) { return indexHelmet; }
                return 1;
            }
        }
        set
        {
            indexHelmet = value;
        }
    }
    /// <summary>
    /// No fallback here. A remote rider returns whatever string was last assigned.
    /// </summary>
    public string BicycleColor
    {
        get
        {
            if (IsLocal)
            {
                return SingletonMonoBehaviour<PlayerManager>.Instance.BicycleColorLocal;
            }
            else
            {
                return bicycleColor;
            }
        }
        set
        {
            bicycleColor = value;
        }
    }
    /// <summary>
    /// 0 : male - 1 : female
    /// </summary>
    public int BikerGender
    {
        // The setter writes only the field, so for the local rider a value set here is not what
        // the getter returns.
        get
        {
            if (IsLocal)
            {
                return SingletonMonoBehaviour<PlayerManager>.Instance.BikerGender;
            }
            else
            {
                return playerGender;
            }
        }
        set
        {
            playerGender = value;
        }
    }

    /// <summary>
    /// Path index of the point most recently reached. It starts at 0 and SetNextRoad advances it.
    /// </summary>
    public int IndexRoad { get; set; } = 0;

    /// <summary>
    /// False when the model component is absent. Otherwise the model's corner test decides.
    /// </summary>
    public bool shouldHideModel
    {
        get
        {
            if (!modelPlayer) return false;
            return modelPlayer.AngleTooBigAndInConer;
        }
    }

    public Color32 MyColor
    {
        get
        {
            return info.MyColor;
        }
    }

    public CourseDataEncoder DataCourse
    {
        get
        {
            return dataCourse;
        }
    }

    /// <summary>
    /// Once true, Update stops calling Move and PlayerRotate and runs the finish run-out instead.
    /// </summary>
    bool isNeedMovingMoreWhenFinish;
    /// <summary>
    /// Last speed reported by the server, including after the finish. It sets the run-out speed.
    /// </summary>
    public float SpeedAtTheEnd;
    /// <summary>
    /// Makes the run-out target be computed only once.
    /// </summary>
    bool isCaculate;
    Vector3 targetPositionCaculate, targetPositionFadeOut;
    bool isNeedFade;
    /// <summary>
    /// Fetches sibling components and course data, subscribes ShowLike to room likes (OnDestroy
    /// unsubscribes), and picks random appearance ids. Remote riders keep these ids until
    /// SetIndexAvatar or PlayerOtherSetting replaces them.
    /// </summary>
    private void Awake()
    {
        dataCourse = SingletonMonoBehaviour<CourseDataEncoder>.Instance;

        modelPlayer = GetComponent<ModelPlayerComponent>();
        posComponent = GetComponent<PositionPlayerOnMapComponent>();
        controller = GetComponent<PlayerController>();

        playerWindComponent = GetComponent<PlayerWindComponent>();

        // Holds the course's list itself. Update returns early when it is null or empty.
        pathPoints = dataCourse.paths;


        MapComponent = FindObjectOfType<MinimapPlayers>();
        Map = FindObjectOfType<MapFollowLocalPlayer>();

        RoomManager.Instance.GameRoom.onPlayerLiked += ShowLike;
        // The local rider's getters ignore these random values and read PlayerManager instead.
        indexAvatar = AssetModels.Instance.RandomCharacterId();
        IndexBicycle = AssetModels.Instance.RandomCharacterId();
        indexHelmet = SingletonMonoBehaviour<PlayerManager>.Instance.RandomHelmet();
        Debug.LogError("RandomHelmet: " + indexHelmet);
    }

    void Start()
    {
        playerWindComponent.EnableEffect(false);

        // Saves the rider's items through GameController whenever playerFinish is invoked.
        playerFinish.AddListener(() =>
        {
            SingletonMonoBehaviour<GameController>.Instance.SavePlayerItems(controller.Player);
        }
        );
        isFinish = false;
    }

    void Update()
    {
        // Remote riders at the last point switch to the run-out once the finish has fired. Setting
        // this flag stops Move and PlayerRotate below.
        if (IndexRoad >= pathPoints.Count - 1 && !IsLocal && _isFinalRoadComplete)
        {
            isNeedMovingMoreWhenFinish = true;
            MovingMoreWhenFinish();
        }

        // After the finish has fired for a rider on its finish road, only visibility is kept up to
        // date.
        if (IsFinishRoad && _isFinalRoadComplete)
        {
            CheckShowModel();

            controller.IsSelected();
            return;
        }
        // A remote rider on its last point settles there even at speed 0, so the finish can fire.
        if (!isPrepare || (!IsRunning && !_isFinalRoadPoint)) return;

        // Guards the pathPoints indexing in Move and PlayerRotate.
        if (pathPoints == null || pathPoints.Count == 0) return;
        if (!isNeedMovingMoreWhenFinish)
        {
            Move();
            PlayerRotate();
            CheckShowModel();
        }
    }
    /// <summary>
    /// Check moving more when finish country
    /// </summary>
    void MovingMoreWhenFinish()
    {
        // -forward points along the direction of travel, because rotations come from LookRotation
        // of (own position minus a point ahead). The run-out length grows by 2 per grid row, so
        // row 2 gives 15 + 4 = 19 units.
        if (!isCaculate)
        {
            Vector3 dir = -transform.forward.normalized;
            float distance = 15 + indexRoadStart * 2;

            targetPositionCaculate = transform.position + dir * distance;
            isCaculate = true;
        }
        transform.position = Vector3.MoveTowards(transform.position, targetPositionCaculate,
            SpeedAtTheEnd * Time.deltaTime);
        // Full opacity while 10 or more units remain, 0.5 at 5 units, and 0 on arrival.
        float alpha = Mathf.Clamp01(Vector3.Distance(transform.position, targetPositionCaculate) / 10f);
        modelPlayer.SetAlpha(alpha, controller.Player.name, false);
    }
    public void StartGame()
    {
        modelPlayer?.Run();
    }
    public void PrepareModel()
    {
        modelPlayer?.StartGame();
    }
    /// <summary>
    /// Countdown timer is end
    /// </summary>
    public void FinishGame()
    {
        if (IsLocal) modelPlayer?.StopGame();
        else
        {
            if (indexRoadStart < 1) modelPlayer?.StopGame();
        }

        if (IsLocal)
            SoundManager.Instance.StopBicycleRunMusic();
    }


    /// <summary>
    /// Acts only for the selected rider. The start gate shows on point 0, and the finish gate shows
    /// once the next point is the last one.
    /// </summary>
    void ShowGate()
    {
        if (!controller.IsSelected()) { return; }

        SingletonMonoBehaviour<CourseDataEncoder>.Instance.startGate.SetActive(IndexRoad == 0);
        SingletonMonoBehaviour<CourseDataEncoder>.Instance.finishGate.SetActive(nextIndexRoad >= pathPoints.Count - 1);
    }
    public bool isTurning = false;
    bool isLeftTurn = false;
    bool turned = false;
    /// <summary>
    /// Wraps the heading difference into 0..359 for inputs in that range. For example, current 350
    /// and target 10 give -340 + 360 = 20, which is a right turn. A difference over 180 is a left
    /// turn. While isTurning is true nothing happens, and this method only ever sets it.
    /// </summary>
    void TurnDir(int CurrentRotation, int TargetRotation)
    {
        int difAngle = TargetRotation - CurrentRotation;

        if (difAngle < 0)
        {
            difAngle += 360;
        }

        if (isTurning)
        {
            return;
        }
        if (difAngle > 345 || difAngle < 15) // không xoay vòng nữa
        {
            // Straightening is sent once after a turn. turned then blocks new leans until the
            // heading is straight again.
            if (!turned) return;
            modelPlayer?.SetLeanAngle(isLeftTurn ? 359.9f : 0);
            isTurning = true;
            turned = false;
            return;
        }
        if (turned)
        {
            return;
        }
        if (difAngle > 180) // turn left
        {
            isTurning = true;
            isLeftTurn = true;
            turned = true;
            modelPlayer?.UpdateLeanAngle(isLeftTurn, difAngle);
        }
        else // turn right
        {
            isTurning = true;
            isLeftTurn = false;
            turned = true;
            modelPlayer?.UpdateLeanAngle(isLeftTurn, difAngle);
        }
    }
    /// <summary>
    /// On a segment longer than 80 units the rider aligns with the segment, and within 15 units of
    /// its end it looks ahead to the following point. On shorter segments it always looks at the
    /// point after next. Slerp by Time.deltaTime eases the rotation over several frames.
    /// </summary>
    void PlayerRotate()
    {
        float distanceToPoint = Vector3.Distance(transform.position, nextPointObj.transform.position);

        // Compares positions rather than indexes, so a point at the same place as the last one
        // also stops rotation.
        if (pathPoints[IndexRoad].transform.position == pathPoints[pathPoints.Count - 1].transform.position)
        {
            return;
        }

        Quaternion rot;
        // nextIndexRoad is at least 1 after Prepare, so index nextIndexRoad - 1 stays in range.
        var distance = Vector3.Distance(pathPoints[nextIndexRoad - 1].gameObject.transform.position, pathPoints[nextIndexRoad].gameObject.transform.position);
        if (distance > 80)
        {
            if (distanceToPoint < 15 && nextIndexRoad < pathPoints.Count - 1)
            {
                rot = Quaternion.LookRotation((transform.position - pathPoints[nextIndexRoad + 1].gameObject.transform.position).normalized, Vector3.up);
            }
            else
            {
                if (rootPointObj.transform.position - nextPointObj.transform.position == Vector3.zero)
                {
                    return;
                }
                rot = Quaternion.LookRotation((rootPointObj.transform.position - nextPointObj.transform.position).normalized, Vector3.up);
            }
        }
        else
        {
            if (rootPointObj.transform.position - nextPointObj.transform.position == Vector3.zero)
            {
                return;
            }
            // Looking at nextIndexRoad + 1 needs two points beyond IndexRoad. This return keeps
            // that index in range.
            if (IndexRoad >= pathPoints.Count - 2) { return; }
            rot = Quaternion.LookRotation((transform.position - pathPoints[nextIndexRoad + 1].gameObject.transform.position).normalized, Vector3.up);
        }
        transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime);
    }

    /// <summary>
    /// Only non-selected riders are shown or hidden. A rider is shown when its length is within 15
    /// of the local rider's (for example 130 against 120) and the local rider's model is not hidden
    /// in a corner.
    /// </summary>
    void CheckShowModel()
    {
        if (!SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker) { return; }
        if (!SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker || !controller.IsSelected())
        {
            bool isShow = true;

            if (Mathf.Abs(CurrentLength - SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.CurrentLength) < 15 &&
                !SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.shouldHideModel)
                isShow = true;
            else
                isShow = false;

            ShowModel(isShow);
        }
    }

    /// <summary>
    /// Every rider instance receives each like. Only the instance whose player is the room host
    /// acts on it, and only in mode 6.
    /// </summary>
    public void ShowLike(string res)
    {
        if (RoomManager.mode == 6 && RoomManager.Instance.GameRoom.HostId == controller.Player.userId)
        {
            LikeData data = JsonConvert.DeserializeObject<LikeData>(res);
            SingletonMonoBehaviour<GameController>.Instance.PlayLikeAnimation(data);
        }
    }

    /// <summary>
    /// Set status show or hide of player
    /// </summary>
    /// <param name="isShow"></param>
    public void ShowModel(bool isShow)
    {
        info?.CanShow(isShow);
        modelPlayer.ShowModel(isShow);
    }

    /// <summary>
    /// Remote player setting of GhostInfo
    /// </summary>
    /// <param name="indexInList"></param>
    public void PlayerOtherSetting(int indexInList)
    {
        this.indexInList = indexInList;
        Prepare(); //Set Position player to start

        // Other modes only place the rider. They load no model and create no info panel.
        if(RoomManager.mode == 4 || RoomManager.mode == 1 ||
            RoomManager.mode == 5 || 
            RoomManager.mode == 6) //Self ride, GhostMode
        {
            if (modelPlayer)
            {
                if (controller.Player.type == PlayerType.GHOST.ToPlayerString()) {
                    // Pro racing fixes the avatar and bicycle at 10 and keeps the random helmet
                    // from Awake. Otherwise the GhostInfo ids are used, raised to at least 1.
                    if (RuntimeData.isProRacing) {
                        indexAvatar = 10;
                        IndexBicycle = 10;
                        IndexHelmet = indexHelmet;
                    } else {
                        Debug.LogError(string.Format("Ghost avatarId: {0} - bicycleId: {1}", RuntimeData.GhostInfo.avatarId, RuntimeData.GhostInfo.bicycleId));
                        indexAvatar = RuntimeData.GhostInfo.avatarId < 1 ? 1 : RuntimeData.GhostInfo.avatarId;
                        indexBicycle = RuntimeData.GhostInfo.bicycleId < 1 ? 1 : RuntimeData.GhostInfo.bicycleId;
                        indexHelmet = RuntimeData.GhostInfo.helmetId < 1 ? 1 : RuntimeData.GhostInfo.helmetId;
                    }

                    modelPlayer.LoadModel(IndexAvatar, IndexBicycle, IndexHelmet, BicycleColor, true, RuntimeData.GhostInfo.gender);
                    GhostInfoMainScreen ghostInfoMainScreen = FindObjectOfType<GhostInfoMainScreen>(true);
                    if (ghostInfoMainScreen)
                    {
                        ghostInfoMainScreen.LoadData(this);
                    }
                }
                else if(controller.Player.type == PlayerType.NPC.ToPlayerString() || RoomManager.mode == 5)
                {
                    modelPlayer.LoadModel(IndexAvatar, IndexBicycle, IndexHelmet, BicycleColor, true);
                }
            }

            // Another user's ghost gets no info panel, position marker or minimap marker unless
            // the ghost racing mode is on or the mode is 5.
            if (!SingletonMonoBehaviour<PlayerManager>.Instance.IsGhostRacingMode && 
                controller.Player.type == PlayerType.GHOST.ToPlayerString() && 
                controller.Player.owner != RuntimeData.user.info.userId && RoomManager.mode != 5) return;
            SetDataInit(indexInList, "",IsLocal);
        }
    }

    /// <summary>
    /// Local player setting
    /// </summary>
    /// <param name="indexInList"></param>
    public void PlayerSetting(int indexInList)
    {
        this.indexInList = indexInList;
        Prepare(); //Set Position player to start
        if (modelPlayer)
        {
            modelPlayer.LoadModel(IndexAvatar, IndexBicycle, IndexHelmet, BicycleColor, true, 0, true);
        }
        SetDataInit(indexInList, "",IsLocal);
    }

    public void UpdatePlayerGender()
    {
        if (modelPlayer)
        {
            modelPlayer.UpdateGender(false);
        }
    }

    /// <summary>
    /// Faces the rider along the course, then picks a grid slot n and maps it to lane n % 3 and row
    /// n / 3. For example, slot 7 gives lane 1, row 2. The slot is marked taken in GameController
    /// before the model moves there.
    /// </summary>
    void Prepare()
    {
        int cntSideLine = 3;
        if (pathPoints != null && pathPoints.Count > 1)
        {
            nextIndexRoad = IndexRoad + 1;
            rootPointObj = pathPoints[IndexRoad].gameObject;
            nextPointObj = pathPoints[nextIndexRoad].gameObject;

            // The forward axis points from the next point back to the rider. The other rotations
            // in this class keep that convention.
            Quaternion rot = Quaternion.LookRotation((transform.position - nextPointObj.transform.position).normalized, Vector3.up);
            // A rider that is already on its finish road faces along the last segment instead.
            if (IsFinishRoad) { rot = Quaternion.LookRotation((pathPoints[pathPoints.Count - 2].position - pathPoints[pathPoints.Count - 1].position).normalized, Vector3.up); }

            transform.rotation = rot;
        }
        // Default slot from the biker count. It stays in place for a remote rider only when the
        // search below finds no free slot.
        indexLane = PlayerManager.CountAllBiker % cntSideLine;
        indexRoadStart = PlayerManager.CountAllBiker / cntSideLine;

        if (RoomManager.mode == 6)
        {
            // Mode 6 uses the rider's position in the share-ride join order as its slot.
            var path = RuntimeData.playerJoinRaceShareRide.IndexOf((int)controller.Player.userId);
            Debug.LogError(string.Format("PlayerIndex: {0} - userId: {1} - list: {2}", path, (int)controller.Player.userId, JsonConvert.SerializeObject(RuntimeData.playerJoinRaceShareRide)));
            indexLane = path % cntSideLine;
            indexRoadStart = path / cntSideLine;
        }
        else if (IsLocal)
        {
            indexRoadStart = 0;
            indexLane = LOCAL_LANE_INDEX_DEFAULT;
        }
        else
        {
            for (var i = 0; i < SingletonMonoBehaviour<GameController>.Instance.ArrayRoadLane.Length; i++)
            {
                if (!SingletonMonoBehaviour<GameController>.Instance.ArrayRoadLane[i])
                {
                    indexLane = i % cntSideLine;
                    indexRoadStart = i / cntSideLine;
                    // Slot 0 belongs to the local rider, so the search keeps going when it is the
                    // first free slot.
                    if (indexLane != LOCAL_LANE_INDEX_DEFAULT || indexRoadStart != 0) break;
                    Debug.LogError("Check 2");
                }
            }
        }
        SingletonMonoBehaviour<GameController>.Instance.SetRoadLane(indexRoadStart, indexLane, true);

        ChangeRoadLane(indexRoadStart, indexLane, isLaneLeft);

        isPrepare = true;
    }

    /// <summary>
    /// Tells the model to move, then adds the rider to the lane list 0, 1 or 2 unless a rider with
    /// the same sessionId is already there. The list is re-sorted by adjusted distance after each
    /// add.
    /// </summary>
    void ChangeRoadLane(int indexRoad, int indexLane, bool isLaneLeft)
    {
        if (modelPlayer)
        {
            modelPlayer.ChangeRoadLane(indexRoad, indexLane, isLaneLeft);
        }
        switch (indexLane)
        {
            case 0:
                if (!SingletonMonoBehaviour<ListPlayerPanel>.Instance.lane0.Any(x => x.controller.Player.sessionId == controller.Player.sessionId))
                {
                    SingletonMonoBehaviour<ListPlayerPanel>.Instance.lane0.Add(this);
                    SingletonMonoBehaviour<ListPlayerPanel>.Instance.lane0.Sort();
                }
                break;
            case 1:
                if (!SingletonMonoBehaviour<ListPlayerPanel>.Instance.lane1.Any(x => x.controller.Player.sessionId == controller.Player.sessionId))
                {
                    SingletonMonoBehaviour<ListPlayerPanel>.Instance.lane1.Add(this);
                    SingletonMonoBehaviour<ListPlayerPanel>.Instance.lane1.Sort();
                }
                break;
            case 2:
                if (!SingletonMonoBehaviour<ListPlayerPanel>.Instance.lane2.Any(x => x.controller.Player.sessionId == controller.Player.sessionId))
                {
                    SingletonMonoBehaviour<ListPlayerPanel>.Instance.lane2.Add(this);
                    SingletonMonoBehaviour<ListPlayerPanel>.Instance.lane2.Sort();
                }
                break;
        }
    }

    #region OverTaking

    /// <summary>
    /// indexLane changes only when a model exists, because the model performs the move.
    /// </summary>
    public void MoveToLane(int indexLane, BikePlayer targetPlayer)
    {
        if (modelPlayer)
        {
            this.indexLane = indexLane;
            modelPlayer.MoveToLane(indexLane, targetPlayer);
        }
    }

    /// <summary>
    /// The first target stays until TrakingOvertakingInLane ends the overtake. Later calls are
    /// ignored.
    /// </summary>
    public void OverTakingInLane(BikePlayer targetPlayer)
    {
        if (!_isOvertakingInLane)
        {
            _isOvertakingInLane = true;
            _overtakingTargetPlayer = targetPlayer;
        }
    }

    /// <summary>
    /// The lane is blocked by any other rider within 3.1 units of adjusted distance. The exception
    /// is a rider that is itself moving to a lane numbered lower than the one asked for.
    /// </summary>
    bool CanMoveToLane(int lane)
    {
        foreach (var x in SingletonMonoBehaviour<ListPlayerPanel>.Instance.GetPlayerInLane(lane))
        {
            if (x.controller.Player.sessionId == controller.Player.sessionId) continue;
            if (IsNearPlayer(x.controller.Player.distance - x.modelPlayer.offset.z, controller.Player.distance - modelPlayer.offset.z))
            {
                if (x.modelPlayer.IsMoveToLane)
                {
                    if (x.modelPlayer.CurrentLane >= lane) return false;
                }
                else return false;
            }
        }
        return true;
    }

    bool IsNearPlayer(float d, float e)
    {
        return Mathf.Abs(d - e) <= OBSTACLE_DISTANCE; // 3.1f
    }
    private BikePlayer _overtakingTargetPlayer;

    /// <summary>
    /// Width of the alongside window in GetPlayerOnTheLeftInLane.
    /// </summary>
    private const float BIKE_LENGTH = 1.63f;
    /// <summary>
    /// The largest gap that counts as blocking ahead. It is also the gap at which an in-lane
    /// overtake ends.
    /// </summary>
    private const float OVERTAKING_DISTANCE = 2f;
    private const float OBSTACLE_DISTANCE = 3.1f;
    /// <summary>
    /// True after this rider has begun controlling an alpha during an overtake. It stays true until
    /// the overtake ends.
    /// </summary>
    private bool hasControlTargetAlpha = false;
    /// <summary>
    /// When the overtaken rider is the local one, this rider's own model fades instead of the
    /// target's.
    /// </summary>
    private bool isOvertakingLocalPLayer = false;

    /// <summary>
    /// Every distance here is adjusted: Player.distance minus the model's z offset. With
    /// FirstOrDefault, the lane list's order decides which candidate is picked.
    /// GetPlayerAheadInLane takes riders ahead by more than 0 and up to 2 units.
    /// GetPlayerOnTheLeftInLane takes riders within 1.63 units either way.
    /// </summary>
    public void TrackingLane()
    {
        BikePlayer GetPlayerAheadInLane(int lane)
        {
            return SingletonMonoBehaviour<ListPlayerPanel>.Instance.GetPlayerInLane(lane)
                .FirstOrDefault(x => !x.modelPlayer.IsMoveToLane && x.controller.Player.sessionId != controller.Player.sessionId &&
                    x.controller.Player.distance - x.modelPlayer.offset.z > controller.Player.distance - modelPlayer.offset.z
                    && x.controller.Player.distance - x.modelPlayer.offset.z - (controller.Player.distance - modelPlayer.offset.z) <= OVERTAKING_DISTANCE);
        }

        BikePlayer GetPlayerOnTheLeftInLane(int lane)
        {
            return SingletonMonoBehaviour<ListPlayerPanel>.Instance.GetPlayerInLane(lane)
                .FirstOrDefault(x => !x.modelPlayer.IsMoveToLane && x.controller.Player.sessionId != controller.Player.sessionId &&
                    Mathf.Abs(x.controller.Player.distance - x.modelPlayer.offset.z - (controller.Player.distance - modelPlayer.offset.z)) <= BIKE_LENGTH);
        }


        BikePlayer playerAhead;
        BikePlayer playerOnTheLeftAhead;
        float targetLengh;

        // The local rider gets slipstream from a rider at least 2 units ahead in its lane, with no
        // upper limit. A 5-unit gap calls SetSlipstream(true, IndexRoad, 5).
        if (IsLocal)
        {
            playerOnTheLeftAhead = SingletonMonoBehaviour<ListPlayerPanel>.Instance.GetPlayerInLane(indexLane)
.FirstOrDefault(x => !x.modelPlayer.IsMoveToLane && x.controller.Player.sessionId != controller.Player.sessionId &&
    x.controller.Player.distance - x.modelPlayer.offset.z > controller.Player.distance - modelPlayer.offset.z
    && x.controller.Player.distance - x.modelPlayer.offset.z - (controller.Player.distance - modelPlayer.offset.z) >= OVERTAKING_DISTANCE);

            if (playerOnTheLeftAhead != null)
            {
                targetLengh = playerOnTheLeftAhead.controller.Player.distance - playerOnTheLeftAhead.modelPlayer.offset.z - (controller.Player.distance - modelPlayer.offset.z);
                SingletonMonoBehaviour<CourseDataEncoder>.Instance.SetSlipstream(true, IndexRoad, targetLengh);
            }
            else
            {
                SingletonMonoBehaviour<CourseDataEncoder>.Instance.SetSlipstream(false, IndexRoad, 0);
            }
        }

        // Blocking rider: ahead in the same lane by more than 0 and less than 2 units, and not
        // changing lane.
        playerAhead = SingletonMonoBehaviour<ListPlayerPanel>.Instance.GetPlayerInLane(indexLane)
   .FirstOrDefault(x => !x.modelPlayer.IsMoveToLane && x.controller.Player.sessionId != controller.Player.sessionId &&
       x.controller.Player.distance - x.modelPlayer.offset.z > controller.Player.distance - modelPlayer.offset.z
       && x.controller.Player.distance - x.modelPlayer.offset.z - (controller.Player.distance - modelPlayer.offset.z) < OVERTAKING_DISTANCE);


        // True when a rider within 3.1 units in lane is moving and its current lane is targetLane.
        bool IsNearPlayerMovingToLane(int lane, int targetLane)
        {
            foreach (var x in SingletonMonoBehaviour<ListPlayerPanel>.Instance.GetPlayerInLane(lane))
            {
                if (x.controller.Player.sessionId == controller.Player.sessionId) continue;
                if (IsNearPlayer(x.controller.Player.distance - x.modelPlayer.offset.z, controller.Player.distance - modelPlayer.offset.z))
                {
                    if (!x.modelPlayer.IsMoveToLane || x.modelPlayer.CurrentLane != targetLane) continue;
                    return true;
                }
            }
            return false;
        }

        // A blocked rider in lane 0 or 1 moves up one lane. From lane 0, a rider alongside in lane
        // 1 is pushed to lane 2 when that lane is free. With nobody alongside but someone also
        // ahead in lane 1, the rider goes straight to lane 2. In lane 2, with no higher lane, it
        // overtakes in place unless the rider ahead is already overtaking.
        if (playerAhead != null && !modelPlayer.IsMoveToLane)
        {
            if (indexLane < 2)
            {
                if (indexLane == 0)
                {
                    var playerOnTheLeft = GetPlayerOnTheLeftInLane(1);

                    if (playerOnTheLeft != null)
                    {
                        if (playerOnTheLeft.CanMoveToLane(playerOnTheLeft.indexLane + 1))
                        {
                            // The pre-increments update the lane fields first, and MoveToLane then
                            // stores the same value again.
                            playerOnTheLeft.MoveToLane(++playerOnTheLeft.indexLane, null);
                            MoveToLane(++indexLane, playerAhead);

                            Debug.LogError(string.Format("{0} change lane {1} because {2} ahead", controller.GetPlayerName(), indexLane, playerAhead.controller.GetPlayerName()));
                            Debug.LogError(string.Format("{0} change lane {1} because {2} move to lane {3}", playerOnTheLeft.controller.GetPlayerName(), playerOnTheLeft.indexLane, controller.GetPlayerName(), indexLane));
                        }
                        else
                        {
                            MoveToLane(++indexLane, playerAhead);
                            Debug.LogError(string.Format("{0} change lane {1} because {2} ahead", controller.GetPlayerName(), indexLane, playerAhead.controller.GetPlayerName()));
                        }
                    }
                    else
                    {
                        var pa = GetPlayerAheadInLane(1);
                        if (pa != null)
                        {
                            MoveToLane(2, playerAhead);
                            Debug.LogError(string.Format("{0} change lane {1} because {2} and {3} ahead", controller.GetPlayerName(), indexLane, playerAhead.controller.GetPlayerName(), pa.controller.GetPlayerName()));
                        }
                        else
                        {
                            MoveToLane(++indexLane, playerAhead);
                            Debug.LogError(string.Format("{0} change lane {1} because {2} ahead", controller.GetPlayerName(), indexLane, playerAhead.controller.GetPlayerName()));
                        }
                    }
                }
                else
                {
                    MoveToLane(++indexLane, playerAhead);
                    Debug.LogError(string.Format("{0} change lane {1} because {2} ahead", controller.GetPlayerName(), indexLane, playerAhead.controller.GetPlayerName()));
                }
            }
            else
            {
                if (!playerAhead._isOvertakingInLane)
                {
                    Debug.LogError(string.Format("{0} overtaking in lane {1} because {2} ahead", controller.GetPlayerName(), indexLane, playerAhead.controller.GetPlayerName()));
                    isOvertakingLocalPLayer = playerAhead.controller.Player.isLocalPlayer;
                    OverTakingInLane(playerAhead);
                }
            }
        }


        // A rider that is not moving or overtaking drops back one lane when the lane below has no
        // near rider, except one moving to an even lower lane. It also waits while the listed
        // riders are moving across.
        if (!modelPlayer.IsMoveToLane && !_isOvertakingInLane && indexLane > 0)
        {
            bool isNearPlayer = false;
            foreach (var x in SingletonMonoBehaviour<ListPlayerPanel>.Instance.GetPlayerInLane(indexLane - 1))
            {
                if (x.controller.Player.sessionId == controller.Player.sessionId) continue;
                if (IsNearPlayer(x.controller.Player.distance - x.modelPlayer.offset.z, controller.Player.distance - modelPlayer.offset.z))
                {
                    if (x.modelPlayer.IsMoveToLane)
                    {
                        if (x.modelPlayer.CurrentLane < indexLane - 1)
                        {
                            continue;
                        }
                        else
                        {
                            isNearPlayer = true;
                            break;
                        }
                    }
                    else
                    {
                        isNearPlayer = true;
                        break;
                    }
                }
                    
            }
            if(indexLane == 2 && !isNearPlayer)
            {
                isNearPlayer = IsNearPlayerMovingToLane(0, 1);
            }

            if(indexLane == 1 && !isNearPlayer)
            {
                isNearPlayer = IsNearPlayerMovingToLane(1, 0);
            }

            if (!isNearPlayer)
            {
                Debug.LogError(string.Format("{0} back lane {1} because noone ahead and the left", controller.GetPlayerName(), indexLane - 1));
                MoveToLane(--indexLane, null);
            }
        }
    }

    /// <summary>
    /// The first call with an alpha below the target's current alpha takes control: it fades this
    /// model when the target is local, otherwise the target's model. Later calls only update that
    /// alpha, and calls made before control is taken only log.
    /// </summary>
    private void SetAlpha(float alpha)
    {
        if (!hasControlTargetAlpha && alpha < _overtakingTargetPlayer.modelPlayer.Alpha)
        {
            hasControlTargetAlpha = true;
            if (isOvertakingLocalPLayer)
            {
                modelPlayer.SetAlpha(alpha, controller.Player.name,true);
            }
            else
            {
                _overtakingTargetPlayer.modelPlayer.SetAlpha(alpha, controller.Player.name, true);
            }
            return;
        }

        if (hasControlTargetAlpha)
        {
            if (isOvertakingLocalPLayer)
            {
                modelPlayer.UpdateAlpha(alpha, controller.Player.name);
            }
            else
            {
                _overtakingTargetPlayer.modelPlayer.UpdateAlpha(alpha, controller.Player.name);
            }
            return;
        }

        Debug.LogError(string.Format("{0} SetAlpha: sessionId: {1} alpha: {2}", name, controller.Player.name, alpha));

    }
    /// <summary>
    /// Alpha follows the gap between the two riders, for example 1.25 units gives 0.5. Once the gap
    /// reaches 2 the overtake ends, and any alpha that was taken is reset.
    /// </summary>
    public void TrakingOvertakingInLane()
    {
        if (_isOvertakingInLane)
        {
            float delta = Mathf.Abs(_overtakingTargetPlayer.controller.Player.distance - _overtakingTargetPlayer.modelPlayer.offset.z - (controller.Player.distance - modelPlayer.offset.z));
            float aplha = 1 - Mathf.Clamp01((maxOvertakingTargetDistance - delta) / (maxOvertakingTargetDistance - minOvertakingTargetDistance));
            SetAlpha(aplha);
            if (delta >= OVERTAKING_DISTANCE)
            {
                _isOvertakingInLane = false;

                if (hasControlTargetAlpha)
                {
                    hasControlTargetAlpha = false;
                    if (isOvertakingLocalPLayer)
                    {
                        modelPlayer.ResetAlpha();
                    }
                    else
                    {
                        _overtakingTargetPlayer.modelPlayer.ResetAlpha();
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Set Road of player
    /// </summary>
    private bool SetNextRoad()
    {
        rootPointObj = nextPointObj;
        IndexRoad = nextIndexRoad;

        int roadIndexNext = pathPoints.IndexOf(rootPointObj.transform) + 1;
        nextIndexRoad = roadIndexNext;

        if (roadIndexNext >= pathPoints.Count) return false;
        nextPointObj = pathPoints[roadIndexNext].gameObject;
        return true;
    }

    /// <summary>
    /// Countdown timer is end
    /// </summary>
    public void SetFinishGame()
    {
        Debug.LogError("FinishGame");
        finishTime = SingletonMonoBehaviour<GameController>.Instance.timeCount;
        isFinish = true;
        FinishGame();
    }

    /// <summary>
    /// A negative lean straightens to 359.5 and any other to 0.
    /// </summary>
    void ResetLean()
    {
        isLean = false;
        modelPlayer?.UpdateAngle(angleLean < 0 ? 359.5f : 0);
    }

    /// <summary>
    /// The angle is computed once per lean, from the rider to the next point and to the point after
    /// it, flattened to the rider's height. Its sign, around Vector3.up, gives the turn side.
    /// </summary>
    void SetLean()
    {
        if (!isLean)
        {
            isLean = true;

            int nextRoadIndex = nextIndexRoad + 1;
            if (nextRoadIndex <= pathPoints.Count - 1)
            {
                Vector3 playerPos = transform.position;

                Vector3 pointNowPos = pathPoints[nextIndexRoad].position;
                pointNowPos.y = playerPos.y;

                Vector3 pointNextPos = pathPoints[nextRoadIndex].position;
                pointNextPos.y = playerPos.y;

                Vector3 vector1 = pointNowPos - playerPos;
                Vector3 vector2 = pointNextPos - playerPos;

                angleLean = Vector3.SignedAngle(vector1, vector2, Vector3.up);
                modelPlayer?.SetAngle(angleLean);
            }
        }
        modelPlayer?.UpdateAngle(angleLean, false);
    }

    /// <summary>
    /// The info panel is created only once, at the model's PosPlayer. A position marker is created
    /// except in mode 5, and the minimap marker is keyed by the GameObject's name. In modes 2 and
    /// 3, non-manager users get the position display turned off.
    /// </summary>
    public void SetDataInit(int indexInList, string nameM, bool isLocal)
    {
        Debug.LogError("Set Info ........");
        if (!info) { info = SingletonMonoBehaviour<GameController>.Instance.CreateInfo(GetComponent<ModelPlayerComponent>().PosPlayer); }
        info.SetData(indexInList, nameM, isLocal, IndexAvatar);
        if (posComponent && RoomManager.mode != 5)
        {
            posComponent.CreatePosition();
        }
        if (MapComponent)
        {
            MapComponent.createMaker(gameObject.name);
        }
        if (Map)
        {
            Map.GetBikePlayers();
        }
        if (RoomManager.mode == 2 || RoomManager.mode == 3)
        {
            if (RuntimeData.user.type != (int)Role.MANAGER)
                SingletonMonoBehaviour<GameController>.Instance.DisplayPosPlayer(false);
        }
    }

    /// <summary>
    /// A string that does not parse leaves its value unchanged. The avatar is compared against the
    /// raw field, so the info and position icons refresh only when the id really changes. The model
    /// is reloaded with the resulting values.
    /// </summary>
    public void SetIndexAvatar(string indexAvatar, string indexBicycle, string indexHelmet, string bicycleColor, string gender)
    {
        if (int.TryParse(indexAvatar, out int avatarId))
        {
            if (this.indexAvatar != avatarId)
            {
                info?.CanShow(true);
                info?.UpdateAvatar(avatarId);
                posComponent?.UpdateAvatar(avatarId);
            }
            IndexAvatar = avatarId;
        }
        if (int.TryParse(indexBicycle, out int bicycleId))
        {
            IndexBicycle = bicycleId;
        }
        if (int.TryParse(indexHelmet, out int helmetId))
        {
            IndexHelmet = helmetId;
        }
        BicycleColor = bicycleColor;
        if (int.TryParse(gender, out int genderValue))
        {
            playerGender = genderValue;
        }
        if (modelPlayer)
        {
            modelPlayer.LoadModel(IndexAvatar, IndexBicycle, IndexHelmet, BicycleColor, true, playerGender);
        }
    }

    /// <summary>
    /// Acts only on a parsable, changed value. It swaps the child's gender, reassigns the
    /// serialized animator controller, and passes the model whether the gender is not 1.
    /// </summary>
    public void SetBikerGender(string bikerGender)
    {
        if (int.TryParse(bikerGender, out int gender) && playerGender != gender)
        {
            playerGender = gender;
            CustomPlayer customPlayer = GetComponentInChildren<CustomPlayer>();
            customPlayer.ChangeGender(gender == 1);
            customPlayer.GetComponentInChildren<Animator>().runtimeAnimatorController = animator;
            if (modelPlayer)
            {
                modelPlayer.UpdateGender(gender != 1);
            }
        }
    }

    /// <summary>
    /// Records whose position is exactly zero are ignored. The reported speed is stored for the
    /// run-out even after the finish, while Speed drops to 0 on the finish road.
    /// </summary>
    public void UpdatePlayerState(Player player)
    {


        Vector3 position = new Vector3(player.position.x, player.position.y, player.position.z);
        if (position != Vector3.zero)
        {
            videoTime = player.videoTime;
            SpeedAtTheEnd = player.speed;
            Speed = IsFinishRoad ? 0 : player.speed;
            if (player.selected)
            {
                SingletonMonoBehaviour<CourseDataEncoder>.Instance.UpdateVideoTime(nextIndexRoad, videoTime);
            }
            // Any difference in road index advances the rider by one point per call. A reported
            // jump of several points is caught up over later updates.
            if (IndexRoad != player.indexRoad)
            {
                if (player.selected)
                {
                    // The selected rider eases the item normal distance to 2 on sharp points
                    // (curve angle 5 or more, or a corner value above 1) and to 8 elsewhere. Past
                    // the end of anglesOfCurves it uses 8.
                    float normalDistance = 8;
                    if(nextIndexRoad < SingletonMonoBehaviour<CourseDataEncoder>.Instance.anglesOfCurves.Count)
                    {
                        normalDistance = SingletonMonoBehaviour<CourseDataEncoder>.Instance.anglesOfCurves[nextIndexRoad] >= 5
                        || Mathf.Abs(SingletonMonoBehaviour<CourseDataEncoder>.Instance.GetCorner(nextIndexRoad)) > 1 ? 2 : 8;
                    }
                    SetNormalDistance(normalDistance);
                }
                if (player.isLocalPlayer)
                {
                    // Uses IndexRoad as it stood before SetNextRoad advances it.
                    SingletonMonoBehaviour<CourseDataEncoder>.Instance.SetResistanceLevel(IndexRoad);
                }

                if (!SetNextRoad() || IsFinishRoad)
                {
                    // Only remote riders are flagged. LateUpdate then fires the finish once the
                    // rider settles on its target.
                    if (!_isFinalRoadPoint && !IsLocal)
                    {
                        _isFinalRoadPoint = true;
                    }
                }
            }

            CurrentLength = player.distance;

            targetPosition = position;
        }
    }

    /// <summary>
    /// Setting both means Move starts with no distance left to cover.
    /// </summary>
    public void SetTargetPositionWhenPrepare(Vector3 position)
    {
        transform.localPosition = position;
        targetPosition = position;
    }

    private CancellationTokenSource _setNormalDistanceCts;

    /// <summary>
    /// Each change cancels the ramp still running and starts a 2-second ramp from the current
    /// value. The cancelled ramp's exception is caught, so only the newest ramp keeps writing.
    /// Going from 8 to 2, the value is 5 after 1 second.
    /// </summary>
    private async void SetNormalDistance(float distance)
    {
        if (PlayerItem.CurrentNormalDistance != distance)
        {
            if (_setNormalDistanceCts != null)
            {
                if (!_setNormalDistanceCts.IsCancellationRequested)
                {
                    _setNormalDistanceCts.Cancel();
                }
            }

            _setNormalDistanceCts = new CancellationTokenSource();
            try
            {
                await Range(PlayerItem.CurrentNormalDistance, distance, 2, value =>
                {
                    PlayerItem.CurrentNormalDistance = value;
                }, _setNormalDistanceCts.Token);
            }
            catch (Exception)
            {

            }
        }
    }

    private void Move()
    {
        if (modelPlayer.IsMoveToLane)
        {
            // The lane-change progress is driven by the distance still left to the target
            // position.
            modelPlayer.UpdateLanePosition(Vector3.Distance(targetPosition, transform.position));
        }

        var pos = Vector3.SmoothDamp(transform.position, targetPosition, ref currentVelocity, smoothTime);
        transform.position = pos;
    }

    private void LateUpdate()
    {
        // Fires SetFinishGame once, when a flagged rider comes within 0.01 units of its target.
        if (_isFinalRoadPoint && !_isFinalRoadComplete && Vector3.Distance(transform.position, targetPosition) < 0.01f)
        {
            _isFinalRoadComplete = true;
            SetFinishGame();
        }
    }

    public void UpdateAnimator(bool enable)
    {
        posComponent.UpdateAnimator(enable);
    }

    public void EnableEffect(bool enable)
    {
        playerWindComponent.EnableEffect(enable);
    }

    public void SetLane(bool selected)
    {
        if (modelPlayer)
        {
            // A selected rider outside mode 6 goes to the local default slot. Otherwise it returns
            // to its own grid slot.
            if (selected && RoomManager.mode != 6)
                ChangeRoadLane(LOCAL_ROAD_INDEX_DEFAULT, LOCAL_LANE_INDEX_DEFAULT, isLaneLeft);
            else ChangeRoadLane(indexRoadStart, indexLane, isLaneLeft);
        }
    }

    public void DestroyBiker()
    {
        posComponent?.DestroyPos();
        if (info) { Destroy(info.gameObject); }
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // The room may already be gone during teardown, hence the checks before unsubscribing.
        if (RoomManager.Instance && RoomManager.Instance.GameRoom != null)
            RoomManager.Instance.GameRoom.onPlayerLiked -= ShowLike;
    }

    public int Compare(BikePlayer x, BikePlayer y)
    {
        return (x.controller.Player.distance - x.modelPlayer.offset.z).CompareTo(
             (y.controller.Player.distance - y.modelPlayer.offset.z));
    }

    public int CompareTo(BikePlayer other)
    {
        // Compares this rider against other, so sorting is ascending by adjusted distance.
        return other.Compare(this, other);
    }

    #region Finish
    /// <summary>
    /// Set only for remote riders, in UpdatePlayerState.
    /// </summary>
    private bool _isFinalRoadPoint = false;
    #endregion

    /// <summary>
    /// Lerps by elapsed Time.time and yields once per Update, checking the token every frame. The
    /// last call passes endValue exactly, and a duration of 0 or less skips the loop.
    /// </summary>
    internal static async UniTask Range(float startValue, float endValue, float duration, Action<float> onUpdate,
    CancellationToken cancellationToken)
    {
        var startTime = Time.time;
        var endTime = startTime + duration;

        while (Time.time < endTime)
        {
            cancellationToken.ThrowIfCancellationRequested();
            float t = (Time.time - startTime) / duration;
            float value = Mathf.Lerp(startValue, endValue, t);
            onUpdate?.Invoke(value);
            await UniTask.Yield(PlayerLoopTiming.Update, cancellationToken);
        }

        onUpdate?.Invoke(endValue);
    }
}

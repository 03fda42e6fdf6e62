/*
 * Builds, places and animates the visible rider model of one bike player. It creates and dresses
 * the model from avatar, bicycle, helmet and colour values, puts it in one of three lanes and
 * eases it between them. It leans the model in corners and, each frame, picks animator triggers
 * and playback speed from the player's speed, cadence and elapsed time. Awake caches the
 * BikePlayer that almost every method reads. LoadModel (or UpdateGender) sets animator and
 * currentModel, which the animation and lean code then use. ChangeRoadLane builds the lane table
 * that MoveToLane indexes. The alpha methods fade the model, name tag and plane together,
 * optionally gated by a sync id.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using jp.co.galvivio.Application.RoomManagement;
using WELVOVEX;
using Mirabo.GameRoadModule;
using UniRx;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

#endregion

public class ModelPlayerComponent : MonoBehaviour
{
    /// <summary>
    /// Anchor whose local position, scale and rotation the model copies; lane changes write their x
    /// here as well.
    /// </summary>
    [SerializeField] public Transform posPlayer;
    [SerializeField] private UnityEngine.UI.Text txtPlayerName;
    [SerializeField] private CanvasGroup bgPlayerName;
    [SerializeField] private UnityEngine.UI.Button btnLike;

    /// <summary>
    /// Radius of the area search in CheckBikeNear.
    /// </summary>
    protected float area = 8f;
    private GameObject _plane;
    /// <summary>
    /// A bike found closer than this by CheckBikeNear sets off the speed-up animation.
    /// </summary>
    protected float minDistance = 5f;

    public CanvasGroup BgPlayerName
    {
        get { return bgPlayerName; }
    }

    public Transform PosPlayer
    {
        get { return posPlayer; }
    }

    public GameObject Plane
    {
        get { return _plane; }
    }

    /// <summary>
    /// True only between a hard lean started by UpdateLeanAngle, or by SetAngle with more than 15
    /// degrees, and the moment the lean coroutine or Wait clears both flags.
    /// </summary>
    public bool AngleTooBigAndInConer
    {
        get
        {
            return angleTooBig && IsInConer;
        }
    }


    public bool IsFinishRoad
    {
        get { return biker.IsFinishRoad; }
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void Awake()
    {
        biker = GetComponent<BikePlayer>();
        // Each instance takes the current counter and bumps it, giving ids 0, 1, 2 and so on.
        // WaitToCheck uses the id to spread the proximity checks over different frames.
        if ((bool) (UnityEngine.Object) SingletonMonoBehaviour<PlayerManager>.Instance)
        {
            myIdFrameCount = SingletonMonoBehaviour<PlayerManager>.Instance.CountIdPlayer;
            SingletonMonoBehaviour<PlayerManager>.Instance.CountIdPlayer++;
        }

        // The child named "Plane" is the object that SetAlpha and UpdateAlpha show and hide.
        _plane = posPlayer.Find("Plane").gameObject;

        // In mode 6 the button gets a listener that sends LIKE_PLAYER with this rider's session id
        // to the room. The button is hidden in both branches.
        if (RoomManager.mode == 6)
        {
            btnLike.gameObject.SetActive(false);
            btnLike.onClick.AddListener(() => 
            {
                jp.co.galvivio.Application.RoomManagement.SingletonMonoBehaviour<RoomManager>.Instance.GameRoom.Send(
                    "LIKE_PLAYER",
                    new { sessionId = biker.controller.Player.sessionId }
                );
                Debug.Log($"Like: {biker.controller.Player.userId}");
            });
        }
        else
            btnLike.gameObject.SetActive(false);
    }

    private void Start()
    {
    }

    /// <summary>
    /// Setting IsNeedSpeedUp here keeps CheckBikeNear idle and makes the speed-up logic in Update
    /// treat the rider as already boosted.
    /// </summary>
    private void Prepare()
    {
        IsNeedSpeedUp = true;
        PlayerAnimation(ENameAnimation.Prepare);
    }

    public void StartGame()
    {
        PlayerAnimation(ENameAnimation.Start);
    }

    public void Run()
    {
        Debug.LogError("Run");
        PlayerAnimation(ENameAnimation.RunNow);
    }

    public void Driff()
    {
        Debug.LogError("Driff");
        PlayerAnimation(ENameAnimation.Driff);
    }

    /// <summary>
    /// Update's default branch sets animator.speed back to 1 on the next frame while
    /// currentAnimation is FinishRoad, so the 2 lasts only until then.
    /// </summary>
    public void StopGame()
    {
        animator.speed = 2f;
        PlayerAnimation(ENameAnimation.FinishRoad);
    }

    /// <summary>
    /// Only remote riders have their name tag toggled; the local rider's tag is left as it is.
    /// </summary>
    public void ShowModel(bool isShow)
    {
        if (!biker.IsLocal)
        {
            bgPlayerName.gameObject.SetActive(isShow);
        }
    }

    /// <summary>
    /// Trigger names are the enum member names. Empty is ignored and leaves currentAnimation
    /// unchanged. A RunNow trigger that was set but not yet consumed stays pending in the Animator,
    /// so it is reset before SpeedUp to keep it from overriding the boost.
    /// </summary>
    public void PlayerAnimation(ENameAnimation nameTrigger)
    {
        if (nameTrigger == ENameAnimation.Empty)
            return;

        // chuyển động tác
        currentAnimation = nameTrigger;
        if (nameTrigger == ENameAnimation.SpeedUp)
            animator.ResetTrigger(ENameAnimation.RunNow.ToString());

        // currentAnimation is recorded even when animator is null, so Update picks the matching
        // speed mode once an animator exists.
        animator?.SetTrigger(nameTrigger.ToString());
        if (biker.IsLocal)
        {
            Debug.LogError($"<color=yellow>animation {nameTrigger}</color>");
        }
        else
        {
            Debug.LogError($"<color=red>animation {nameTrigger}</color>");
        }
    }

    /// <summary>
    /// Local riders rebuild with SetupPlayer's defaults; remote riders pass isFemale. The Animator
    /// is fetched again and gets the female or male in-game controller. Because a new controller
    /// starts from its default state, a moving bike gets Run again.
    /// </summary>
    public void UpdateGender(bool isFemale = false)
    {
        if (biker.IsLocal)
            customPlayer.SetupPlayer();
        else
            customPlayer.SetupPlayer(null,null,true,isFemale);
        animator = currentModel.GetComponentInChildren<Animator>();
        Debug.LogError($"gender: {isFemale}");
        if (isFemale) animator.runtimeAnimatorController = AssetModels.Instance.AnimatorPlayerInGame;
        else animator.runtimeAnimatorController = AssetModels.Instance.NewMaleAnimatorPlayerInGame;
        if (biker.Speed>0)
            Run();
    }

    /// <summary>
    /// If a model already exists, only UpdatePlayer runs, and isNeedPrepare and isLocal are
    /// ignored. The local rider's helmet comes from the user's garage rather than indexHelmet. An
    /// invalid helmet entry falls back to asset 1.
    /// </summary>
    public void LoadModel(int indexAvatar, int indexBicycle, int indexHelmet, string bikeColor, bool isNeedPrepare = true, int gender = 0, bool isLocal = true)
    {
        if ((bool) (UnityEngine.Object) currentModel)
        {
            UpdatePlayer(indexAvatar, indexBicycle, indexHelmet, bikeColor,gender);
            return;
        }

        currentAvatarIndex = indexAvatar;
        currentBicycleIndex = indexBicycle;
        currentHelmetIndex = indexHelmet;
        currentBicycleColor = bikeColor;
        Debug.LogError($"LoadModel: hemmet: {indexHelmet}");
        var model = Instantiate(AssetModels.Instance.BlankPlayerModel, transform);
        var texture = AssetModels.Instance.GetCharacterAvatarAsset(currentAvatarIndex).BodyMaterial;
        var textureBike = AssetModels.Instance.GetCharacterAvatarAsset(currentBicycleIndex).BikeMaterial;
        customPlayer = model.GetComponent<CustomPlayer>();
        if (isLocal)
        {
            var masterStoreHelmet = m_configDataManager.GetMasterStoreHelmet(RuntimeData.user.info.garage.useHelmetId);
            var helmetId = masterStoreHelmet.IsValid ? masterStoreHelmet.Id : 1;
            Material textureHelmet = customPlayer.isModelMale()?AssetModels.Instance.GetCharacterAvatarAsset(helmetId).HelmetMaterial:AssetModels.Instance.GetCharacterAvatarAsset(helmetId).HelmetMaterial;

            customPlayer.SetupPlayer(texture, textureBike);
            customPlayer.SetupPlayerWithHelmet(textureHelmet);
        }
        else
        {
            var helmetAsset = m_configDataManager.GetMasterStoreHelmet(currentHelmetIndex);
            var helmetId = helmetAsset.IsValid ? helmetAsset.Id : 1;
            Material textureHelmet = customPlayer.isModelMale()?AssetModels.Instance.GetCharacterAvatarAsset(helmetId).HelmetMaterial:AssetModels.Instance.GetCharacterAvatarAsset(helmetId).HelmetMaterial;

            // gender != 1 goes into the slot UpdateGender fills with isFemale: gender 0 or 2 is
            // sent as true, and 1 as false.
            customPlayer.SetupPlayer(texture, textureBike, true, gender != 1);
            customPlayer.SetupPlayerWithHelmet(textureHelmet);
            
            if (!biker.IsLocal)
            {
                bgPlayerName.gameObject.SetActive(true);
            }
        }

        // "string" (the initial value) and "a" leave the bike colour untouched. Anything else is
        // parsed as a hue for HSVToRGB at full saturation and value, so "0.5" (or "0,5") gives
        // cyan. A non-numeric string leaves it untouched too.
        if (String.Compare(currentBicycleColor, "string") != 0 && String.Compare(currentBicycleColor, "a") != 0
            && float.TryParse(currentBicycleColor?.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var hue))
        {
            var colorBikePlayer = Color.HSVToRGB(hue, 1, 1);
            customPlayer.ChangeBikeColor(colorBikePlayer);
        }


        // The model sits 0.12 above the anchor at 0.6 of its scale, and ChangeRoadLane reuses the
        // same offset.
        model.transform.localPosition = posPlayer.localPosition + MODEL_OFFSET_Y;
        model.transform.localScale = posPlayer.localScale * 0.6f;
        model.transform.localRotation = posPlayer.localRotation;

        currentModel = model;

        // Only direct children take this object's layer; deeper descendants keep their own.
        for (int i = 0; i < model.transform.childCount; i++)
        {
            model.transform.GetChild(i).gameObject.layer = gameObject.layer;
        }

        animator = model.GetComponentInChildren<Animator>();
        Debug.LogError($"gender: {gender}");
        customPlayer?.LoadAnimator();
        customPlayer?.SetAlpha(CustomPlayer.RendererMode.Transparent,1);

        // A fresh rider plays Prepare; a rider joining mid-race goes straight to Run.
        if (isNeedPrepare)
            Prepare();
        else
            Run();

        // Renderers are collected including inactive ones.
        list.AddRange(model.GetComponentsInChildren<Renderer>(true));
        var playerPlane = GetComponent<PlayerPlane>();

        // The PlayerPlane's plane is reparented onto the model so it moves with it.
        if ((bool)(UnityEngine.Object)playerPlane)
            playerPlane.Plane.transform.SetParent(model.transform);
    }

    /// <summary>
    /// Rebuilds the appearance only when the avatar, bicycle, helmet or colour differs. A change in
    /// gender alone does not trigger a rebuild.
    /// </summary>
    private void UpdatePlayer(int indexAvatar, int indexBicycle, int indexHelmet, string bikeColor,int gender)
    {
        if (currentAvatarIndex != indexAvatar || currentBicycleIndex != indexBicycle || currentHelmetIndex != indexHelmet ||
            string.Compare(currentBicycleColor, bikeColor) != 0)
        {
            currentAvatarIndex = indexAvatar;
            currentBicycleIndex = indexBicycle;
            currentBicycleColor = bikeColor;
            currentHelmetIndex = indexHelmet;

            var texture = AssetModels.Instance.GetCharacterAvatarAsset(currentAvatarIndex).BodyMaterial;
            var textureBike = AssetModels.Instance.GetCharacterAvatarAsset(currentBicycleIndex).BikeMaterial;

            var helmetAsset = m_configDataManager.GetMasterStoreHelmet(currentHelmetIndex);
            var helmetId = helmetAsset.IsValid ? helmetAsset.Id : 1;
            Material textureHelmet = customPlayer.isModelMale()?AssetModels.Instance.GetCharacterAvatarAsset(helmetId).HelmetMaterial:AssetModels.Instance.GetCharacterAvatarAsset(helmetId).HelmetMaterial;

            customPlayer.SetupPlayer(texture, textureBike, true, gender != 1);
            customPlayer.SetupPlayerWithHelmet(textureHelmet);

            if (String.Compare(currentBicycleColor, "string") != 0 && String.Compare(currentBicycleColor, "a") != 0
                && float.TryParse(currentBicycleColor?.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var hue))
            {
                var colorBikePlayer = Color.HSVToRGB(hue, 1, 1);
                customPlayer.ChangeBikeColor(colorBikePlayer);
            }
        }
    }

    private List<Renderer> list = new List<Renderer>();



    /// <summary>
    /// -1 and "string" mean nothing is loaded yet. LoadModel stores the real values before it
    /// dresses the model.
    /// </summary>
    public int currentAvatarIndex = -1;
    public int currentBicycleIndex = -1;
    public int currentHelmetIndex = -1;
    public string currentBicycleColor = "string";
    private int _currentLane = -1;

    public int CurrentLane
    {
        get { return _currentLane; }
    }

    /// <summary>
    /// Built on the first ChangeRoadLane call and kept afterwards. With RoadWidth 1.5 it holds
    /// {0.3, 0, -0.3}; a RoadWidth of 0 also gives 0.3.
    /// </summary>
    private float[] LANE_POSITION;

    public Vector3 offset = Vector3.zero;
    public void ChangeRoadLane(int indexRoad,int indexLane, bool isLaneLeft)
    {
        Debug.LogError($"indexRoad: {indexRoad} - indexLane: {indexLane} - isLaneLeft: {isLaneLeft}");

        var laneCount = 3;
        var roadWidth = RuntimeData.courseInfo.RoadWidth != 0 ? RuntimeData.courseInfo.RoadWidth / 5f : 0.3f;
        LANE_POSITION ??= new float[] {roadWidth, 0, -roadWidth};
        
        // With isLaneLeft the index is used directly. Otherwise it is mirrored, so lane 0 maps to
        // index 2, which is -roadWidth.
        var posX = LANE_POSITION[isLaneLeft ? indexLane : (laneCount -indexLane -1)];
        Debug.LogError($"posX: {(laneCount- indexLane - 1)}");
        var pos = posPlayer.localPosition;
        pos.x = posX;
        pos.y = -1.2f;
        pos.z = 0;
        // The z of offset is always 0 here. Only the local rider pushes this offset to the camera.
        offset = new Vector3(-0.3f, 0, pos.z);
        if(biker.IsLocal)
            CameraRotation.CameraOffset = offset;
        posPlayer.localPosition = pos;
        if ((bool) (UnityEngine.Object) currentModel)
        {
            
            currentModel.transform.localPosition = posPlayer.localPosition + MODEL_OFFSET_Y;
        }

        _currentLane = indexLane;
        txtPlayerName.text = GetComponent<PlayerController>().GetPlayerName();
        Debug.LogError($"txtPlayerName.text: {txtPlayerName.text} - posPlayer: {posPlayer.localPosition}");
    }


    public bool _isMoveToLane = false;
    public bool IsMoveToLane
    {
        get { return _isMoveToLane; }
    }

    public Vector3 _targetLanePos = Vector3.zero;

    private int oldLane;

    /// <summary>
    /// Ignored while a move is already running. A null targetPlayer keeps the previous target,
    /// which is cleared when a move completes. The target x uses the mirrored index, so lane 0
    /// reads LANE_POSITION[2]. LANE_POSITION must already exist from ChangeRoadLane.
    /// </summary>
    public void MoveToLane(int indexLane,BikePlayer targetPlayer)
    {
        if(_isMoveToLane)
            return;

        if (targetPlayer != null)
        {
            _targetPlayer = targetPlayer;
        }
        // oldLane is kept so that the lane lists can be updated once the move completes.
        oldLane = _currentLane;
        _currentLane = indexLane;
        Debug.LogError($"{txtPlayerName.text} - MoveToLane: {indexLane}");
        _isMoveToLane = true;
        var pos = posPlayer.localPosition;
        pos.x = LANE_POSITION[3 - indexLane - 1];
        _targetLanePos = pos + MODEL_OFFSET_Y;
        if ((bool) (UnityEngine.Object) currentModel)
        {
            Debug.LogError(
                $"{txtPlayerName.text} - ChangedLane: {indexLane} - position: {LANE_POSITION[indexLane]}");
        }

        txtPlayerName.text = GetComponent<PlayerController>().GetPlayerName();
    }

    private Vector3 currentVelocity = Vector3.zero;
    private float smoothTime = 2f;
    private const float SMOOTH_TIME_DEFAULT = 0.5f;
    private BikePlayer _targetPlayer = null;
    /// <summary>
    /// A distance of 0 only checks whether the move has finished. Any other value advances the
    /// SmoothDamp step first and then checks.
    /// </summary>
    public void UpdateLanePosition(float distance)
    {
        // Once the model is within 0.01 of the target, the move ends. The biker is removed from
        // the old lane's list in ListPlayerPanel and added to the new one, and both lists are
        // sorted again.
        void Update()
        {
            if (_isMoveToLane && currentModel != null &&
                Vector3.Distance(currentModel.transform.localPosition, _targetLanePos) < 0.01f)
            {
                _isMoveToLane = false;
                _targetPlayer = null;
                if (SingletonMonoBehaviour<ListPlayerPanel>.Instance != null)
                {
                    SingletonMonoBehaviour<ListPlayerPanel>.Instance.GetPlayerInLane(oldLane).Remove(biker);
                    SingletonMonoBehaviour<ListPlayerPanel>.Instance.GetPlayerInLane(oldLane).Sort();

                    SingletonMonoBehaviour<ListPlayerPanel>.Instance.GetPlayerInLane(_currentLane).Add(biker);
                    SingletonMonoBehaviour<ListPlayerPanel>.Instance.GetPlayerInLane(_currentLane).Sort();
                }
            }
        }

        if (distance == 0)
        {
            Update();
            return;
        }

        if (_isMoveToLane)
        {
            var currentPos = currentModel.transform.localPosition;
            if (_targetPlayer != null)
            {
                // frag is -0.5 when the target is ahead and 0.5 when it is behind, trimming half a
                // unit off the gap. Example: target 20 ahead gives |20 - 0.5| = 19.5.
                var frag = _targetPlayer.controller.Player.distance - _targetPlayer.modelPlayer.offset.z >
                           biker.controller.Player.distance - offset.z
                    ? -0.5f
                    : 0.5f;
                var distanceOffSet =Mathf.Abs( _targetPlayer.controller.Player.distance - _targetPlayer.modelPlayer.offset.z -
                                      (biker.controller.Player.distance - offset.z) + frag);
                var speed =Mathf.Abs( _targetPlayer.controller.Player.speed - biker.controller.Player.speed);
                if (speed != 0)
                {
                    // The speed difference is treated as km/h and converted to m/s. Example: 36
                    // km/h is 10 m/s, so the 19.5 gap gives smoothTime 1.95. Equal speeds give
                    // int.MaxValue, which all but freezes the move.
                    smoothTime =distanceOffSet / (speed * 1000 / 3600);
                }
                else
                {
                    smoothTime = int.MaxValue;
                }
            }
            else
            {
                smoothTime = SMOOTH_TIME_DEFAULT;
            }

            var newPos = Vector3.SmoothDamp(currentPos, _targetLanePos, ref currentVelocity, smoothTime);
            currentModel.transform.localPosition = newPos;
            // The anchor's x follows the model so that both stay in the same lane position.
            var pos = posPlayer.localPosition;
            pos.x = newPos.x;
            posPlayer.localPosition = pos;
            Update();
        }
    }

    public void UpdateRotation(Quaternion quaternion)
    {
        if ((bool) (UnityEngine.Object) currentModel)
        {
            // Each frame moves a deltaTime fraction of the remaining angle, so the rotation eases
            // in and slows as it nears the target.
            currentModel.transform.rotation = Quaternion.Slerp(currentModel.transform.rotation, quaternion,
                Time.deltaTime);
        }
    }
    private float maxAnimation = 1f;

    protected const float degreeLean = 15f;

    public void SetLeanAngle(float angle)
    {
        StartCoroutine(lean(angle));
    }

    protected const int targetFrameRate = 40;
    private const float speedAnimationNormal = 10f;
    private const float maxSpeedUp = 20f;

    protected int myIdFrameCount;

    /// <summary>
    /// The model's euler vector moves linearly toward (0, 0, angle) at Speed/30*10 degrees per
    /// second; at Speed 30 a 15-degree lean takes 1.5 s. When z arrives, the root's turning flag
    /// and both corner flags are cleared.
    /// </summary>
    private IEnumerator lean(float angle)
    {
        var pos = Vector3.forward * angle;
        while (!Mathf.Approximately(currentModel.transform.localEulerAngles.z, pos.z))
        {
            yield return new WaitForEndOfFrame();
            currentModel.transform.localEulerAngles = Vector3.MoveTowards(currentModel.transform.localEulerAngles, pos,
                Time.deltaTime * (biker.Speed / 30 * speedAnimationNormal));
        }

        currentModel.transform.root.GetComponent<BikePlayer>().isTurning = false;
        IsInConer = false;
        angleTooBig = false;
    }

    /// <summary>
    /// Angles between -10 and 10 are ignored, since speedAnimationNormal (10) is the upper bound. A
    /// left lean starts from 359.9 and moves down to 345, a right lean from 0 up to 15, so the
    /// linear move never wraps through 180.
    /// </summary>
    public void UpdateLeanAngle(bool isLeft, float angle)
    {
        if (-10 < angle && angle < speedAnimationNormal)
            return;

        if ((bool) (UnityEngine.Object) currentModel)
        {
            if (isLeft)
            {
                IsInConer = true;
                angleTooBig = true;
                currentModel.transform.localEulerAngles = Vector3.forward * 359.9f;
                SetLeanAngle(345f);
            }
            else
            {
                IsInConer = true;
                angleTooBig = true;
                currentModel.transform.localEulerAngles = Vector3.zero;
                SetLeanAngle(degreeLean);
            }
        }
    }

    /// <summary>
    /// The model snaps to 0 or 359.9 by the sign of the angle and is marked as in a corner.
    /// angleTooBig is set beyond 15 degrees. Wait clears both flags after 30/Speed*4 seconds, for
    /// example 4 s at Speed 30.
    /// </summary>
    public void SetAngle(float angle)
    {
        if ((bool) (UnityEngine.Object) currentModel)
        {
            var euler = Vector3.zero;
            if (angle < 0)
                euler = Vector3.forward * 359.9f;

            currentModel.transform.localEulerAngles = euler;
            IsInConer = true;
            if (Mathf.Abs(angle) > degreeLean)
            {
                angleTooBig = true;
            }

            StartCoroutine(Wait());
        }
    }

    /// <summary>
    /// Angles are clamped to ±15, with -15 written as 345. A reset is skipped while in a corner.
    /// </summary>
    public void UpdateAngle(float angle, bool isReset = false)
    {
        if (!isReset && -10 < angle && angle < speedAnimationNormal)
            return;

        if ((bool) (UnityEngine.Object) currentModel)
        {
            Vector3 euler;
            if (!isReset)
            {
                float newAngle;
                if (angle > degreeLean)
                    newAngle = degreeLean;
                else if (angle < -degreeLean)
                {
                    newAngle = 345f;
                }
                else
                    newAngle = angle;

                euler = Vector3.forward * newAngle;
            }
            else
            {
                if (IsInConer)
                    return;

                euler = angle == 0 ? Vector3.zero : Vector3.forward * angle;
            }

            if (currentModel.transform.localEulerAngles == euler)
                return;

            var currentEuler = currentModel.transform.localEulerAngles;
            // DeltaAngle takes the short way round: current 350 and target 15 give a delta of 25,
            // so the target z becomes 375. MoveTowards then climbs past 360 instead of sweeping
            // down 335 degrees.
            euler.z = currentEuler.z + Mathf.DeltaAngle(currentEuler.z, euler.z);
            currentModel.transform.localEulerAngles = Vector3.MoveTowards(currentEuler, euler, Time.deltaTime * (biker.Speed / 30 * speedAnimationNormal));
        }
    }

    private IEnumerator Wait()
    {
        yield return new WaitForSeconds(30 / biker.Speed * 4);
        IsInConer = false;
        angleTooBig = false;
    }

    /// <summary>
    /// In riding states playback is speed/20: 30 gives 1.5, 50 gives 2.5, anything above 50 is held
    /// at 2.5, and 0 stops it. In the OnBicycle states, speed is the seconds needed to cover 2 m.
    /// Example: 18 km/h is 5 m/s, so 0.4 s, and the state's own speed is divided by 0.4.
    /// </summary>
    private void UpdateAnimatorSpeed()
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("RideLoop") || animator.GetCurrentAnimatorStateInfo(0).IsName("NormalRide") ||
            animator.GetCurrentAnimatorStateInfo(0).IsName("Driff"))
        {
            if (biker.controller.Player.speed >= maxSpeedUp)
            {
                if (biker.controller.Player.speed <= 50)
                {
                    animator.speed = biker.controller.Player.speed/maxSpeedUp;
                }
                else
                {
                    animator.speed = 2.5f;
                }
            }
            else
            {
                if (biker.controller.Player.speed == 0)
                {
                    animator.speed = 0f;
                }
                else
                    animator.speed = biker.controller.Player.speed/maxSpeedUp;
            }
        }
        else if (animator.GetCurrentAnimatorStateInfo(0).IsName("OnBicycle2") || animator.GetCurrentAnimatorStateInfo(0).IsName("OnBicycle1"))
        {
            var speed = 2 / (biker.controller.Player.speed * 1000 / 3600);
            var speedAnimate = animator.GetCurrentAnimatorStateInfo(0).speed;

            var finalSpeed = speedAnimate / speed;
            animator.speed = finalSpeed;
        }
        else
        {
            animator.speed = maxAnimation;
            return;
        }
    }

    /// <summary>
    /// Speed-based playback applies only while the last trigger was RunNow or Driff; every other
    /// animation runs at 1.
    /// </summary>
    private void Update()
    {
        if (!animator)
            return;
        switch (currentAnimation)
        {
            case ENameAnimation.RunNow:
            case ENameAnimation.Driff:
                if (animator)
                    UpdateAnimatorSpeed();

                break;
            default:
                animator.speed = 1;
                break;
        }


        #region ANIMATION

        // isConnectDevice latches once any nonzero cadence is seen. From then on, moving with zero
        // cadence switches to Driff once the game start delay has passed, and cadence resuming
        // switches back to Run.
        if (!isConnectDevice && biker.controller.Player.cadence != 0)
        {
            isConnectDevice = true;
        }

        if (isConnectDevice)
        {
            if (biker.controller.Player.speed != 0 && biker.controller.Player.cadence == 0)
            {
                if (!isDriff && GameController.Instance.IsStartGamePassSomeSeconds)
                {
                    isRunning = false;
                    isDriff = true;
                    Driff();
                }
            }
            else
            {
                if (isDriff)
                {
                    isRunning = true;
                    isDriff = false;
                    Run();
                }
            }
        }

        // Clearing isRunning when the bike stops lets the next movement trigger Run again.
        if (biker.Speed == 0)
        {
            isRunning = false;
        }

        if (biker.Speed > 0 && !isRunning && !isDriff)
        {
            isRunning = true;
            Run();
        }

        
        #endregion

        #region ANIM_UP_SPEED

        // All three branches wait until the player's time exceeds 2000. The first moving frame
        // arms AllowSpeedUp. After that, a speed of 20 or more plays SpeedUp once, and dropping
        // below 20 clears the flag and, in StrengthRide, returns to Run.
        if (biker.Speed > 0 & !AllowSpeedUp && biker.controller.Player.time > 2000)
        {
            AllowSpeedUp = true;
            IsNeedSpeedUp = true;
        }
        else if (biker.Speed >= maxSpeedUp && biker.controller.Player.time > 2000)
        {
            if (!IsNeedSpeedUp)
            {
                IsNeedSpeedUp = true;
                PlayerAnimation(ENameAnimation.SpeedUp);
                // The coroutine is started by name so that the string StopCoroutine below can
                // cancel it.
                StartCoroutine("WaitToEndSpeedUp");
            }
        }
        else if (IsNeedSpeedUp && biker.controller.Player.time > 2000)
        {
            IsNeedSpeedUp = false;
            if(animator.GetCurrentAnimatorStateInfo(0).IsName("StrengthRide"))
            {
                StopCoroutine("WaitToEndSpeedUp");
                Run();
            }
        }

        #endregion
    }

    [ContextMenu("SetSpeed")]
    private void SetSpeed()
    {
        animator.speed = 1;
    }


    /// <summary>
    /// Filled by Zenject injection; LoadModel and UpdatePlayer read helmet entries from it.
    /// </summary>
    [Inject]
    private readonly ConfigDataManager m_configDataManager;

    private BikePlayer biker;

    #region VARIABLE

    private GameObject currentModel;


    private Animator animator;

    private bool IsNeedSpeedUp = false;
    private bool AllowSpeedUp;
    private bool isRunning;
    private bool isDriff;

    private LayerMask layerCastAll = 128;
    private bool IsInConer;
    private bool angleTooBig;

    private bool isConnectDevice;

    #endregion

    ENameAnimation currentAnimation = ENameAnimation.Empty;
    public CustomPlayer customPlayer;

    /// <summary>
    /// Returns 0 when no CustomPlayer has been set yet.
    /// </summary>
    public float Alpha
    {
        get
        {
            if (customPlayer == null)
            {
                return 0;
            }

            return customPlayer.Alpha;
        }
    }

    /// <summary>
    /// With isAlphaAtRunning, a rider counted as finished keeps its current alpha. The name tag
    /// takes the same alpha, and the plane is hidden at exactly 0 and shown otherwise.
    /// </summary>
    public void SetAlpha(float alpha,bool isAlphaAtRunning = true)
    {
        if (IsOtherPlayerFinish() && isAlphaAtRunning)
            return;
        if (customPlayer != null)
            customPlayer.SetAlpha(CustomPlayer.RendererMode.Transparent, alpha);

        BgPlayerName.alpha = alpha;
        
        if (alpha == 0)
        {
            Plane.SetActive(false);
        }
        else
        {
            if (!Plane.activeSelf)
            {
                Plane.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The local rider uses its finish flag. A remote rider counts as finished once it is on the
    /// last path index; with no paths it never counts as finished.
    /// </summary>
    private bool IsOtherPlayerFinish()
    {
        if(biker.IsLocal)
            return IsFinishRoad;
        
        return SingletonMonoBehaviour<CourseDataEncoder>.Instance.paths.Count > 0 &&
               biker.IndexRoad >= SingletonMonoBehaviour<CourseDataEncoder>.Instance.paths.Count - 1;
    }
    private string alphaSyncId;
    /// <summary>
    /// After a reset, UpdateAlpha acts only for a call whose id is empty.
    /// </summary>
    public void ResetAlpha()
    {
        alphaSyncId = string.Empty;
    }

    public void SetAlpha(float alpha,string alphaSyncId,bool isAlphaAtRunning = true)
    {
        this.alphaSyncId = alphaSyncId;
        SetAlpha(alpha, isAlphaAtRunning);
    }

    /// <summary>
    /// Applies only when the id matches the one last stored by SetAlpha. Unlike SetAlpha, it does
    /// not check whether the rider has finished.
    /// </summary>
    public void UpdateAlpha(float alpha,string alphaSyncId)
    {
        if (this.alphaSyncId == alphaSyncId)
        {
                        Debug.LogError($"alphaSyncId: {alphaSyncId} - alpha: {alpha}");
            customPlayer?.SetAlpha(CustomPlayer.RendererMode.Transparent, alpha);

            BgPlayerName.alpha = alpha;
             
            if (alpha == 0)
            {
                Plane.SetActive(false);
            }
            else
            {
                if (!Plane.activeSelf)
                {
                    Plane.SetActive(true);
                }
            }
        }
    }


    protected virtual void WaitToCheck()
    {

        // Example: 5 bikers and id 3 run the check on frames where (frame + 3) % 5 == 0, so each
        // bike checks every fifth frame, offset from the others. The count is capped at 40, and a
        // count of 0 or less also uses 40.
        var idCount = Mathf.Min(PlayerManager.CountAllBiker, targetFrameRate);
        if (idCount <= 0)
        {
            idCount = targetFrameRate;
        }

        if ((Time.frameCount + myIdFrameCount) % idCount != 0)
            return;

        CheckBikeNear();
    }


    /// <summary>
    /// Skipped while a boost is active. The search is centred 10 units behind the bike. The loop
    /// stops at the first hit that is both the nearest so far and under minDistance, and only then
    /// starts the boost.
    /// </summary>
    private void CheckBikeNear()
    {
        if (IsNeedSpeedUp)
            return;

        var listRay = MyUtils.GetRaycastHitInYourArea<BikePlayer>(
            transform.position - transform.forward.normalized * 10f,
            layerCastAll, area);
        if (listRay.Count > 0)
        {
            var minChange = float.PositiveInfinity;

            for (int i = 0; i < listRay.Count; i++)
            {
                var ray = listRay[i];
                var distance = MyUtils.Distance(transform.position, ray.transform.position);
                if (distance < minChange)
                {
                    minChange = distance;
                    if (distance < minDistance)
                    {
                        IsNeedSpeedUp = true;
                        break;
                    }
                }
            }

            if (IsNeedSpeedUp)
            {
                PlayerAnimation(ENameAnimation.SpeedUp);
                StartCoroutine(WaitToEndSpeedUp());
            }
        }
    }

    /// <summary>
    /// The boost runs for 4.16 s in total before Run takes over.
    /// </summary>
    IEnumerator WaitToEndSpeedUp()
    {
        yield return new WaitForSeconds(4);

        yield return new WaitForSeconds(0.16f);
        Run();
    }

    /// <summary>
    /// A static, writable offset shared by every instance; all model placements add it.
    /// </summary>
    public static Vector3 MODEL_OFFSET_Y = new Vector3(0f, 0.12f, 0);
}

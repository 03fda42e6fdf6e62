/*
 * Drives one row of the player list. SetData binds a Player and fills in the name, placeholder
 * stats, rank and icon, then colours the row for the host, the local player or anyone else.
 * UpdateData refreshes speed, time and power and records the new rank, which ChangePosition or
 * ChangePositionWithAnimation later applies by moving the row's sibling index. On each LateUpdate
 * the row measures the world distance from its model to a reference player's model, fades the
 * model by that distance and shows the track-distance gap as text. The model is found by matching
 * session IDs among PlayerController objects and is then cached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using jp.co.galvivio.Application.RoomManagement;
using UniRx;
using UnityEngine.Events;
using Newtonsoft.Json;
using RBLib;


public class PlayerItem : MonoBehaviour
{
    [SerializeField]
    private Image icon;

    [SerializeField]
    private Text nickname;

    [SerializeField]
    private GameObject speedGo;

    [SerializeField]
    private GameObject powerGo;

    [SerializeField]
    private Text speed;

    [SerializeField]
    private Text power;

    [SerializeField]
    private Text time;

    [SerializeField]
    private Text distanceLocal;

    [SerializeField]
    private GameObject status;

    [SerializeField]
    private Text txtRank;

    /// <summary>
    /// Zero-based position the row shows now. SetData sets it to player.rank - 1, and comparing it
    /// with new_rank tells whether the row must move.
    /// </summary>
    [SerializeField]
    int rank = 1;

    /// <summary>
    /// Zero-based target position taken from player.rank in UpdateData. It stays different from
    /// rank until ChangePosition or ChangePositionWithAnimation applies it.
    /// </summary>
    [SerializeField]
    public int new_rank = 1;

    [SerializeField]
    Animator LikeAnim;

    [SerializeField]
    Sprite spriteSelect;

    [SerializeField]
    Sprite spriteUnselect;

    [SerializeField]
    Sprite spriteHostShareRide;

   [SerializeField]
    Color _hostColor;

    [SerializeField]
    Color _localColor;

    /// <summary>
    /// Track distance plus the player's own offset. The text gap between players in
    /// UpdateDistanceLocal is built from this, while Distance below uses the model's z offset
    /// instead.
    /// </summary>
    public float RealDistance => player.distance + player.offset;
    

    [HideInInspector]
    public Button btnSelect;

    public Player player;

    public Button btnLike;

    public Vector2 btnLikeMoveDis;

    Color unSelectColor;

    public float distance;

    public GameObject DistanceLocal;

    /// <summary>
    /// Static, so it is shared by every row and reset to NORMAL_DISTANCE whenever any row is
    /// enabled. UpdateDistanceLocal derives its fade thresholds from it.
    /// </summary>
    public static float CurrentNormalDistance = 8;

    private ModelPlayerComponent _playerModel;
    // Set while the model is faded by distance, so full alpha is given back once, on return.
    private bool _fadedByDistance;
    #region Constants

        public const float NORMAL_DISTANCE = 8;
        public const float FADE_DISTANCE_MIN = 2;
        const float FADE_DISTANCE = 5;
    #endregion

    public ModelPlayerComponent playerModel
    {
        get
        {
            // Only a non-null result is cached. While GetPlayerModel still returns null, every
            // access searches all PlayerController objects again, and LateUpdate accesses it each
            // frame.
            return _playerModel ?? (_playerModel = GetPlayerModel());
        }
    }

    [SerializeField]
    private bool _isHost;
    
    public bool IsHost => _isHost;

    public float Distance => player.distance + playerModel.offset.z;


    void OnEnable()
    {
        CurrentNormalDistance = NORMAL_DISTANCE;
        unSelectColor = GetComponent<Image>().color;
        btnSelect = GetComponent<Button>();
        // Both modes subscribe LikedMess, which OnDisable removes so that repeated enabling does
        // not stack handlers. Only outside share-ride mode is the like button wired and the stat
        // visibility set.
        if (!PlayerManager.Instance.IsShareRideMode)
        {
            if (btnLike)
                btnLike.onClick.AddListener(OnClickBtnLike);

            RoomManager.Instance.GameRoom.onPlayerLiked += LikedMess;
            ShowStatusByMode();
        }
        else
            RoomManager.Instance.GameRoom.onPlayerLiked += LikedMess;
    }

    ModelPlayerComponent GetPlayerModel()
    {
        // Returns the ModelPlayerComponent of the first PlayerController whose session ID equals
        // this row's player, or null if none exists yet. player must already be set by SetData.
        var players = FindObjectsOfType<PlayerController>();
        foreach (var playerController in players)
        {
            if (string.Compare(playerController.getSessionId(), player.sessionId) == 0)
            {
                return playerController.GetComponent<ModelPlayerComponent>();
            }
        }

        return null;
    }

    private void ShowStatusByMode()
    {
        // Speed and power are hidden first and then re-shown per mode. Free and Training show
        // speed, VR hides the whole status block, and other modes keep the status block with both
        // stats hidden.
        if (powerGo)
        {
            powerGo.SetActive(false);
        }

        if (speedGo)
        {
            speedGo.SetActive(false);
        }

        if (status)
        {
            status.SetActive(true);
        }

        switch (RoomManager.mode)
        {
            case (int) GameMode.Free:
            case (int) GameMode.Training:
                if (speedGo)
                {
                    speedGo.SetActive(true);
                }

                break;
            case (int) GameMode.VR:
                if (status)
                {
                    status.SetActive(false);
                }

                break;
        }
    }

    void OnDisable()
    {
        if (PlayerManager.Instance && !PlayerManager.Instance.IsShareRideMode)
        {
            if (btnLike)
                btnLike.onClick.RemoveAllListeners();
        }

        if (RoomManager.Instance && RoomManager.Instance.GameRoom != null)
            RoomManager.Instance.GameRoom.onPlayerLiked -= LikedMess;
    }

    private void Start()
    {
        // Normal users start with the time label hidden. UpdateData switches it back on only for
        // other user types.
        if (RuntimeData.user.type == (int)LoginController.UserType.Normal && time != null)
        {
            time.gameObject.SetActive(false);
        }
    }

        #region Btn Like
            public void OnClickBtnLike()
            {
                Debug.Log("liked player: " + player.sessionId);
                // Sends the like to the room with the target's session ID. It then disables the
                // button component so it stops taking clicks and slides it toward btnLikeMoveDis.
                RoomManager.Instance.GameRoom
                    .Send("LIKE_PLAYER", new {sessionId = this.player.sessionId});

                btnLike.enabled = false;

                StartCoroutine(scoll(btnLike.gameObject.GetComponent<RectTransform>(), btnLikeMoveDis));

                // Every PlayerController that matches the session ID gets PlayerLiked on its bike
                // info, not just the first one.
                var players = FindObjectsOfType<PlayerController>();
                foreach (var playerController in players)
                {
                    if (string.Compare(playerController.getSessionId(), player.sessionId) == 0)
                    {
                        playerController.CurrentBikePlayer.info.PlayerLiked();
                    }
                }
            }

            public void LikedMess(string res)
            {
                Debug.Log("LikedMess: " + res);

                // Every row receives every like message. Only the row whose player equals
                // likeData.from.sessionId plays the "Liked" animation.
                var likeData = JsonConvert.DeserializeObject<LikeData>(res);

                if (likeData.from.sessionId != player.sessionId)
                    return;

                LikeAnim.SetTrigger("Liked");
            }
            /// <summary>
            /// Steps anchoredPosition toward the absolute target by 3 units per frame, waiting for
            /// the end of each frame. From (0,0) to (0,10) it takes four steps: 3, 6, 9, then 10.
            /// MoveTowards lands exactly on the target, so the loop ends.
            /// </summary>
            IEnumerator scoll(RectTransform scrollBody, Vector2 ScrollDistance)
            {
                Vector2 Target = ScrollDistance;

                while(scrollBody.anchoredPosition != Target)
                {
                    yield return new WaitForEndOfFrame();

                    scrollBody.anchoredPosition = Vector2.MoveTowards(scrollBody.anchoredPosition, Target, 3);
                }
            }
            #endregion

            
        protected virtual void SetNamePlayer(string name)
        {
            nickname.text = name;
        }

        protected virtual void SetColorNamePlayer(Color32 color)
        {
            nickname.color = color;
        }

        public void SetData(Player player, int index)
        {
            this.player = player;
            SetNamePlayer(player.name);

            if (speed != null)
                speed.text = "0km/h";
            if (time != null)
                time.text = "00:00";
            if (power != null)
                power.text = "0w/kg";
            if (txtRank != null)
                txtRank.text = player.rank != 0 ? player.rank.ToString() : index.ToString();

            Debug.LogError(string.Format("userId: {0} - HostId: {1}", player.userId, SingletonMonoBehaviour<RoomManager>.Instance.GameRoom.HostId));
            // A player is host only in share-ride mode, when the focused share ride's hostId
            // equals their userId. The host colour takes priority over the local-player colour.
            _isHost = SingletonMonoBehaviour<PlayerManager>.Instance.IsShareRideMode ? RuntimeData.currentFocusShareRide.hostId == (int) player.userId : false;

            if (_isHost)
            {
                SetHostShareRide();
            }
            else if (player.isLocalPlayer)
            {
                SetLocalShareRide();
            }
            else
            {
                txtRank.color = Color.black;
                distanceLocal.color = Color.black;
                SetColorNamePlayer(Color.black);
            }
            speed.color = Color.black;
            // The local player's own row hides its distance label. Outside LiveStream, LateUpdate
            // also computes no distance for it.
            if (this.player.isLocalPlayer)
                distanceLocal.gameObject.SetActive(false);

            // Turns the 1-based rank into a 0-based sibling index, so rank 1 becomes 0. Setting
            // both fields to the same value leaves no move pending.
            rank = new_rank = player.rank - 1;

            if (!string.IsNullOrEmpty(player.iconUrl))
            {
                // The icon loads asynchronously and is cropped to 160 by 160 with no cache. The
                // callback checks icon again before assigning, since the row can be gone by the
                // time the image arrives.
                DownloadImageManager.Instance.LoadImage(player.iconUrl, (imgSprite, @params) => {
                        if (icon != null && imgSprite != null)
                        {
                            icon.sprite = imgSprite;
                        }
                    },
                    ImageAction.CROP, 160, 160, CacheType.None);
            }
            else
            {
                icon.sprite = AssetModels.Instance.UserIconList[0];
            }

            #region Show premium/Not premium icon

                // Each SetData call appends player.iconUrl to RuntimeData.iconList, whatever the
                // user type, even when the URL is empty.
                if (RuntimeData.user.type == (int) LoginController.UserType.Premium)
                {
                    RuntimeData.iconList.Add(player.iconUrl);
                }
                else
                {
                    RuntimeData.iconList.Add(player.iconUrl);
                }

                #endregion
        }

        #region Update Data
            public void UpdateData(float deltaTime = 0f)
            {
                // The target rank is recorded before the finish check, so rank changes still come
                // through after the player has finished. A finished player shows 0 km/h and skips
                // the other stats.
                new_rank = player.rank - 1;
                if (playerModel != null && playerModel.IsFinishRoad)
                {
                    if (speed != null)
                        speed.text = "0km/h";
                    return;
                }

                if (speed != null)
                    speed.text = player.speed.ToString("0.##").Replace(',', '.') + "km/h";
                if (time != null)
                    time.text = MyUtils.ConvertToTime((int)deltaTime) ?? "";
                if (power != null)
                    power.text = string.Format("{0}w/kg", player.power);

                if (RuntimeData.user.type != (int) LoginController.UserType.Normal && time != null)
                {
                    time.gameObject.SetActive(true);
                }
            }
            #endregion

        #region Change Position
            public void ChangePositionWithAnimation(int index)
            {
                // A coroutine cannot start on an inactive GameObject, so an inactive row applies
                // the rank directly. Note that this path uses rank as the sibling index, while the
                // animated path uses the index argument.
                if (gameObject.activeInHierarchy)
                {
                    if (new_rank != rank)
                    {
                        StartCoroutine(Move(index));
                    }
                }
                else
                {
                    var eTransform = transform;
                    var newLocalPos = new Vector3(eTransform.localPosition.x,
                        eTransform.localPosition.y - GetComponent<RectTransform>().rect.height * (new_rank - rank), 0);
                    rank = new_rank;
                    eTransform.SetSiblingIndex(rank);
                    if (txtRank != null)
                    {
                        txtRank.text = player.rank.ToString();
                    }
                }
            }

            public void ChangePosition()
            {
                rank = new_rank;
                transform.SetSiblingIndex(rank);
                if (txtRank != null)
                {
                    txtRank.text = player.rank.ToString();
                }
            }

            IEnumerator Move(int index)
            {
                var eTransform = transform;
                // The rank, sibling index and rank text are applied at once. The loop then yields
                // each frame until time reaches 0.5, about a quarter second, because time advances
                // at twice the frame time.
                float time = 0;
                var newLocalPos = new Vector3(eTransform.localPosition.x,
                    eTransform.localPosition.y - GetComponent<RectTransform>().rect.height * (new_rank - rank), 0);
                rank = new_rank;
                eTransform.SetSiblingIndex(index);
                if (txtRank != null)
                {
                    txtRank.text = player.rank.ToString();
                }

                while (time < 0.5f)
                {
                    time += Time.deltaTime * 2;
                    yield return 0;
                }

            }

            public bool HasNewRank()
            {
                // True while UpdateData has recorded a rank that has not been applied yet.
                return !(rank == new_rank);
            }

            #endregion

            public void Select()
            {
            }

            public void UnSelect()
            {
            }
    

    public void SetHostShareRide()
    {
        GetComponent<Image>().color = _hostColor;
    }

    public void SetLocalShareRide()
    {
        GetComponent<Image>().color = _localColor;
    }

    [ContextMenu("DebugDistance")]
    private void DebugDistance()
    {
        // Available from the Inspector context menu. It logs the absolute gap between the local
        // player's Distance and this row's Distance.
        Debug.LogError(string.Format("DebugDistance {0} - distance: {1}",player.name, Mathf.Abs(SingletonMonoBehaviour<ListPlayerPanel>.Instance.localPlayer.Distance - Distance))); 
    }

    private void LateUpdate()
    {
        // Returns until this player's model and the list's local player both exist, and this check
        // runs every frame.
        if(player == null || playerModel == null || playerModel.customPlayer == null || SingletonMonoBehaviour<ListPlayerPanel>.Instance == null || SingletonMonoBehaviour<ListPlayerPanel>.Instance.localPlayer == null) return;

        // Outside LiveStream, each non-local row measures from the local player. In LiveStream the
        // selected player is the reference, and the selected row itself only restores full alpha.
        if (!player.isLocalPlayer && RoomManager.mode != (int) GameMode.LiveStream)
        {
            UpdateDistanceLocal(Vector3.Distance(playerModel.customPlayer.transform.position,
                SingletonMonoBehaviour<ListPlayerPanel>.Instance.localPlayer.playerModel.customPlayer.transform.position));
        }else if (RoomManager.mode == (int) GameMode.LiveStream && SingletonMonoBehaviour<ListPlayerPanel>.Instance.CurrentPlayerSelected.player != player)
        {
            UpdateDistanceLocal(Vector3.Distance(SingletonMonoBehaviour<ListPlayerPanel>.Instance.CurrentPlayerSelected.playerModel.customPlayer.transform.position,
                playerModel.customPlayer.transform.position));
        }else if (RoomManager.mode == (int) GameMode.LiveStream && SingletonMonoBehaviour<ListPlayerPanel>.Instance.CurrentPlayerSelected.player == player)
        {
            playerModel.customPlayer?.SetAlpha(CustomPlayer.RendererMode.Normal, 1f);
        }
    }
    public void UpdateDistanceLocal(float distance) 
    {
        if (
            !SingletonMonoBehaviour<GameController>.Instance ||
            !playerModel ||
            !playerModel.customPlayer
            )
            return;

        // Fading starts at two thirds of CurrentNormalDistance and reaches zero one third later.
        // With 8, fade is 5.33 and fadeTime is 2.67, so a distance of 6.67 gives alpha 1 -
        // 1.33/2.67 = 0.5, and 8 or more gives 0.
        float fade = CurrentNormalDistance / 3 * 2;
        float fadeTime = CurrentNormalDistance / 3;
        if (distance > fade) {
            float alpha = Mathf.Clamp01(1 - (distance - fade)/fadeTime);
            playerModel.SetAlpha(alpha, true);
            _fadedByDistance = true;
        }
        else if (_fadedByDistance)
        {
            _fadedByDistance = false;
            playerModel.SetAlpha(1f, true);
        }
        // The text uses the track gap from RealDistance, not the world distance used for fading.
        // When neither branch applies, the previous value of this.distance is shown. For example,
        // 1534.2 shows as "1.53km" and 987.654 as "987.65m".
        if (RBLib.GameObjectExtensions.IsActive(gameObject))
        {
            if (!player.isLocalPlayer && RoomManager.mode != (int) GameMode.LiveStream)
                this.distance = Mathf.Abs(RealDistance - SingletonMonoBehaviour<ListPlayerPanel>.Instance.localPlayer.RealDistance);
            else if (RoomManager.mode == (int) GameMode.LiveStream && SingletonMonoBehaviour<ListPlayerPanel>.Instance.CurrentPlayerSelected.player != player)
                this.distance = Mathf.Abs(SingletonMonoBehaviour<ListPlayerPanel>.Instance.CurrentPlayerSelected.RealDistance -
                                     RealDistance);
            
            distanceLocal.text = this.distance >= 1000 ? ((this.distance) / 1000).ToString("0.00") + "km" : (this.distance).ToString("0.00") + "m"; 
        }
    }

    public void OnOffPWR(bool status)
    {
    }

    public void UpdateDistanceOnCreate(float distance)
    {
        // Uses the same metre and kilometre formatting as UpdateDistanceLocal, for a distance the
        // caller supplies.
        distanceLocal.text = distance >= 1000
            ? (distance / 1000).ToString("0.00") + "km"
            : distance.ToString("0.00") + "m";
    }
}

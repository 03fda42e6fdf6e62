/*
 * Tracks the players in a networked game room and turns them into spawned player controllers.
 * Start subscribes to the room's publisher events. Until CreateAllPlayer runs, AddPlayer only
 * queues players in connectedPlayers, and AddEnityPlayer attaches their entities as they arrive.
 * CreateAllPlayer then spawns a controller for each queued player, marks the local one and flips
 * isCreatedAllPlayer, so later joiners are spawned at once. playerControllers, keyed by session
 * id, is the shared state read by the counting and finish checks, and ClearData resets it and the
 * flags between games.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Vuplex.WebView;
using Zenject;
using WELVOVEX;
using UnityEngine;
using jp.co.galvivio.Application.RoomManagement;
using UniRx.Async;

public class PlayerManager : SingletonMonoBehaviour<PlayerManager> {

    [SerializeField]
    private GameObject playerPrefab;
    [SerializeField]
    private GameObject otherPlayerPrefab;
    /// <summary>
    /// Maps a session id to its spawned controller; it is filled only by CreateAllPlayer or by
    /// AddPlayer once creation has happened.
    /// </summary>
    private Dictionary<string, PlayerController> playerControllers = new Dictionary<string, PlayerController>();
    /// <summary>
    /// Holds players seen before spawning, keyed by session id and paired with their entity once
    /// one arrives; only CreateAllPlayer turns these into controllers.
    /// </summary>
    private Dictionary<string, PreparePlayer> connectedPlayers = new Dictionary<string, PreparePlayer>();

    public BikePlayer LocalBiker { get; set; }
    public BikePlayer HostBiker { get; set; }
    public int IndexAvatarLocal { get; set; }
    public int IndexBicycleLocal { get; set; }
    public int IndeHelmetLocal { get; set; }
    public string BicycleColorLocal { get; set; }
    public int BikerGender { get; set; }

    public ResultGame TraningBestResult { get; set; }
    public bool IsGhostRacingMode { get; set; }
    public bool IsRacingWithNPC { get; set; }
    public bool IsShareRideMode { get { return RoomManager.mode == GameModes.MODE_SHARE_RIDE; } }
    /// <summary>
    /// Raised after each player add or remove and each entity add or remove, so listeners can
    /// re-read the counts.
    /// </summary>
    public Action OnUpdateNumberPlayer;
    public Action<Player> OnPlayerJoinGame;
    RoomManager _roomManager;

    [Inject]
    private readonly ConfigDataManager m_configDataManager;
    [SerializeField]
    private RuntimeAnimatorController animator;

    /// <summary>
    /// Switches AddPlayer between queueing and spawning; CreateAllPlayer sets it and ClearData
    /// clears it.
    /// </summary>
    private bool isCreatedAllPlayer = false;

    /// <summary>
    /// Returns 0 when no instance exists; queued players that are not yet spawned are not counted.
    /// </summary>
    public static int CountAllBiker {
        get {

            if (SingletonMonoBehaviour<PlayerManager>.Instance == null)
                return 0;

            return SingletonMonoBehaviour<PlayerManager>.Instance.playerControllers.Count;
        }
    }

    public int CountIdPlayer { get; set; }
    public bool IsGameRunning = false;
    private float lastServerTime;

    [Inject]
    private readonly StoreNewStatusRepository m_storeNewStatusRepository;

    [Inject]
    private readonly GarageNewStatusRepository m_garageNewStatusRepository;

    [Inject]
    private readonly MissionNewStatusRepository m_misssionNewStatusRepository;
    /// <summary>
    /// DontDestroyOnLoad keeps this manager alive across scene loads, so its dictionaries and flags
    /// carry over until ClearData resets them.
    /// </summary>
    protected override void Awake() {
        CountIdPlayer = 0;
        IsGameRunning = false;
        base.Awake();
        DontDestroyOnLoad(this);
    }
    /// <summary>
    /// These handlers are detached again in OnDestroy, except the ranking handler;
    /// RoomManager.Instance and its GameRoom must exist by the time Start runs.
    /// </summary>
    void Start () {
        _roomManager = RoomManager.Instance;
        _roomManager.GameRoom.OnPublisherAddPlayer += AddPlayer;
        _roomManager.GameRoom.OnPublisherRemovePlayer += RemovePlayer;
        _roomManager.GameRoom.OnPublisherAddEnity += AddEnityPlayer;
        _roomManager.GameRoom.OnPublisherRemoveEnity += RemoveEntiyPlayer;
        _roomManager.GameRoom.OnPublisherUpdateEnity += UpdateEntiyPlayer;
        _roomManager.GameRoom.OnRankingChange += UpdateRank;
    }
    /// <summary>
    /// Random.Range with ints excludes the upper bound, so the index runs from 0 to Length - 1; an
    /// empty helmetStores array makes the indexing throw.
    /// </summary>
    public int RandomHelmet() {
        int index = UnityEngine.Random.Range(0, RuntimeData.helmetStores.Length);
        return RuntimeData.helmetStores[index].id;
    }
    /// <summary>
    /// Returns null when the session id has no spawned controller, because TryGetValue leaves the
    /// out value at its default.
    /// </summary>
    public PlayerController GetPlayerController(string sessionID) {
        PlayerController playerController;
        playerControllers.TryGetValue(sessionID, out playerController);
        return playerController;
    }

    /// <summary>
    /// Runs once per game, because IsGameRunning blocks repeat calls until ClearData resets it. A
    /// user of type 1, which this class gives spectator handling elsewhere, updates nothing.
    /// Challenge training, other-user training and share ride update the local player at once;
    /// every other mode waits through WaitForStart.
    /// </summary>
    public void OnStartRacing(GameRoomState state) {
        if(!IsGameRunning) {
            IsGameRunning = true;
            if(RuntimeData.user.type == 1) return;
            if (RoomManager.mode != GameModes.MODE_CHALLENGE_TRAINING &&
                RoomManager.mode != GameModes.MODE_OTHER_USER_TRAINING &&
                RoomManager.mode != GameModes.MODE_SHARE_RIDE) {
                StartCoroutine(WaitForStart());
            }
            else {
                if (LocalBiker == null)
                    return;
                LocalBiker.GetComponent<PlayerController>().UpdatePlayerState();
            }
        }
    }


    /// <summary>
    /// After 2 seconds it updates the local player's state, and it stops early if LocalBiker was
    /// cleared during the wait.
    /// </summary>
    IEnumerator WaitForStart() {
        yield return new WaitForSeconds(2.0f);
        if (LocalBiker == null)
            yield break;
        LocalBiker.GetComponent<PlayerController>().UpdatePlayerState();

        yield return new WaitForSeconds(3.0f);
    }

    void Update() {
    }
    /// <summary>
    /// In practice, classic and group ride modes, an NPC is dropped unless NPC racing is on or the
    /// local user owns it. A ghost is dropped unless ghost mode is on, the local user owns it, or
    /// the mode is group ride. For example, in classic mode with IsRacingWithNPC false, an NPC
    /// owned by another user returns before the count event.
    /// </summary>
    private void AddPlayer(Player player) {
        if (RoomManager.mode == GameModes.MODE_PRACTICE || RoomManager.mode == GameModes.MODE_CLASSIC
            || RoomManager.mode == GameModes.MODE_GROUP_RIDE) {
            if(!SingletonMonoBehaviour<PlayerManager>.Instance.IsRacingWithNPC
                && player.type == PlayerType.NPC.ToPlayerString() && player.owner != RuntimeData.user.info.userId)
                return;

            if (!SingletonMonoBehaviour<PlayerManager>.Instance.IsGhostRacingMode 
                && player.type == PlayerType.GHOST.ToPlayerString() && player.owner != RuntimeData.user.info.userId 
                && RoomManager.mode != GameModes.MODE_GROUP_RIDE)
                return;
        }
        // Before creation, each session id is queued once and repeats are ignored; the entity
        // stays null until AddEnityPlayer supplies it.
        if(!isCreatedAllPlayer) {
            if (!connectedPlayers.ContainsKey(player.sessionId)) {
                connectedPlayers.Add(player.sessionId, new PreparePlayer(player, null));
            }
        } else {
            GameObject go = SingletonMonoBehaviour<GameController>.Instance.InstantiatePrefab(playerPrefab);
            PlayerController controller = go.GetComponent<PlayerController>();
            controller.SetPlayer(player);
            // Init receives the current controller count, so with three controllers already
            // spawned the new one gets 3.
            controller.Init(playerControllers.Count);

            // Only the first controller for a session id is stored.
            if (!playerControllers.ContainsKey(player.sessionId)) {
                playerControllers.Add(player.sessionId, controller);
            }

            // Player name UI
            OnPlayerJoinGame?.Invoke(player);
            
            // Marks the host's bike when the joiner's user id matches the focused share-ride host.
            if (player.userId == RuntimeData.currentFocusShareRide.hostId) {
                HostBiker = controller.CurrentBikePlayer;
            }
        }

        OnUpdateNumberPlayer?.Invoke();
    }

    /// <summary>
    /// Removing inside the foreach works only because the loop breaks straight after the removal.
    /// </summary>
    private void RemovePlayer(string id) {
        foreach (KeyValuePair<string, PreparePlayer> player in connectedPlayers) {
            if(player.Key == id) {
                connectedPlayers.Remove(player.Key);
                break;
            }
        }

        Debug.Log(id + "    " + playerControllers.ContainsKey(id));
        // A rider whose distance has reached the course length is kept, so finished riders stay in
        // the counts and in IsLastPlayer. For example, with a course length of 5000, a distance of
        // 5000 keeps the controller, while 4999 destroys it.
        if (playerControllers.ContainsKey(id) && playerControllers[id].Player.distance < SingletonMonoBehaviour<CourseDataEncoder>.Instance.lengthCourse) {
            if(RuntimeData.user.type == 1) {
                SingletonMonoBehaviour<GameController>.Instance.RemoveListPlayerSpectator(playerControllers[id].name, id);
            }
            playerControllers[id].DestroyPlayer();
            playerControllers.Remove(id);
        }

        OnUpdateNumberPlayer?.Invoke();
    }

    /// <summary>
    /// Meant to run once, after the players have been queued. Calling it again without ClearData
    /// makes the Add below throw, because the session keys are still present. Controller indices
    /// follow the dictionary's enumeration order.
    /// </summary>
    public void CreateAllPlayer(ProcessVideo processVideo) {
        Debug.Log("CreateAllPlayer: " + connectedPlayers.Count);
        isCreatedAllPlayer = true;
        foreach (KeyValuePair<string, PreparePlayer> player in connectedPlayers) {
            PlayerController controller;
            // Is local player
            if (SingletonMonoBehaviour<RoomManager>.Instance.GameRoom.CheckIsLocalPlayer(player.Key)) {
                connectedPlayers[player.Key].player.isLocalPlayer = true;
                GameObject localPlayerGO = SingletonMonoBehaviour<GameController>.Instance.InstantiatePrefab(playerPrefab);
                controller = localPlayerGO.GetComponent<PlayerController>();
                controller.SetPlayer(connectedPlayers[player.Key].player);
                controller.Init(playerControllers.Count);

                // The local bike is shared with processVideo so video playback can follow it.
                LocalBiker = localPlayerGO.GetComponent<BikePlayer>();
                processVideo.LocalPlayer = LocalBiker;
                Debug.LogError("local player: " + player.Key);
            } else {   // This is player other device start game
                connectedPlayers[player.Key].player.isLocalPlayer = false;
                controller = SingletonMonoBehaviour<GameController>.Instance.InstantiatePrefab(playerPrefab).GetComponent<PlayerController>();
                controller.SetPlayer(connectedPlayers[player.Key].player);
                controller.Init(playerControllers.Count);
                // The entity may still be null if AddEnityPlayer has not yet delivered it.
                controller.SetEntity(connectedPlayers[player.Key].entity);
                // Other player, have entity
                Debug.LogError("Create other player");
                // For a type 1 user, the first remote player spawned becomes the viewed player
                // when none is set yet.
                if (RuntimeData.user.type == 1 && processVideo.IsViewPlayerNull()) {
                    processVideo.TakePlayer(controller.Player);
                    SingletonMonoBehaviour<GameController>.Instance.SpectatorViewChange(controller.Player.sessionId + "_" + controller.Player.name, controller.Player);
                }
            }
            if(RoomManager.mode == GameModes.MODE_SHARE_RIDE 
                    && connectedPlayers[player.Key].player.userId == RuntimeData.currentFocusShareRide.hostId) {
                HostBiker = controller.CurrentBikePlayer;
            }

            playerControllers.Add(player.Key, controller);
            // Player name UI
            OnPlayerJoinGame?.Invoke(connectedPlayers[player.Key].player);
        }

        // A type 1 user gets a blank model of their own, dressed from their garage settings and
        // attached to the GameController as the spectator.
        if (RuntimeData.user.type == 1) {
            Debug.Log(string.Format("Player AvatarId: {0}", RuntimeData.user.info.teamId));
            GameController gameScene = FindObjectOfType<GameController>();
            GameObject playerWatching = Instantiate(AssetModels.Instance.BlankPlayerModel, gameScene.transform);

            MasterStoreShirt masterStoreMasterShirt = m_configDataManager.GetMasterStoreShirt(RuntimeData.user.info.garage.useAvatarId);
            MasterStoreBicycle masterStoreBicycle = m_configDataManager.GetMasterBicycleStore(RuntimeData.user.info.garage.useBicycleId);

            // An invalid shirt or bicycle entry falls back to id 1.
            int avatarIndex = masterStoreMasterShirt.IsValid ? masterStoreMasterShirt.Id : 1;
            int bikeIndex = masterStoreBicycle.IsValid ? masterStoreBicycle.Id : 1;
            Material body = AssetModels.Instance.GetCharacterAvatarAsset(avatarIndex).BodyMaterial;
            Material bike = AssetModels.Instance.GetCharacterAvatarAsset(bikeIndex).BikeMaterial;

            CustomPlayer customPlayer = playerWatching.GetComponent<CustomPlayer>();
            // A gender value of 1 passes false as the fourth argument, and any other value passes
            // true.
            customPlayer.SetupPlayer(body, bike, true, !(RuntimeData.user.info.gender == 1), false);
            string bicycleColor = RuntimeData.user.info.garage.bicycleFrameColor;

            // The frame colour is read as an HSV hue, with a point or a comma; the values "string"
            // and "a" are skipped, and so is any other non-numeric text.
            if (String.Compare(RuntimeData.user.info.garage.bicycleFrameColor, "string") != 0 &&
                String.Compare(RuntimeData.user.info.garage.bicycleFrameColor, "a") != 0 &&
                float.TryParse(bicycleColor?.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var hue)) {
                // With saturation and value fixed at 1, a hue of 0.5 gives cyan, and a hue of 0
                // gives red.
                Color hsvColor = Color.HSVToRGB(hue, 1f, 1f);
                customPlayer.ChangeBikeColor(hsvColor);
            }

            playerWatching.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            playerWatching.transform.localPosition = new Vector3(0, -1f, 0);
            playerWatching.GetComponentInChildren<Animator> ().runtimeAnimatorController = this.animator;

            gameScene.setSpectator(playerWatching);
        }
        OnUpdateNumberPlayer?.Invoke();
    }

    /// <summary>
    /// An entity id of "Player_abc" maps to session "abc". The entity goes to the spawned
    /// controller if there is one, otherwise to the queued player, and it is ignored if neither
    /// exists.
    /// </summary>
    void AddEnityPlayer(Entity entity) {
        Debug.Log (entity.id);
        string sessionID = entity.id.Replace("Player_", "");
        if(playerControllers.ContainsKey(sessionID)) {
            playerControllers[sessionID].SetEntity(entity);
        } else {
            Debug.LogError(entity.id);
            if(connectedPlayers.ContainsKey(sessionID)) {
                connectedPlayers[sessionID].entity = entity;
            }
        }
        OnUpdateNumberPlayer?.Invoke();
    }

    void RemoveEntiyPlayer (Entity entity) {
        OnUpdateNumberPlayer?.Invoke();
    }

    void UpdateEntiyPlayer (Entity entity) {
        Debug.Log("UpdateEntiyPlayer");
    }

    void SendFinishGame() {
    }

    /// <summary>
    /// The guard covers the case where Start never assigned _roomManager, so there is nothing to
    /// detach.
    /// </summary>
    void OnDestroy() {
        if (_roomManager == null || _roomManager.GameRoom == null)
            return;
        _roomManager.GameRoom.OnPublisherAddPlayer -= AddPlayer;
        _roomManager.GameRoom.OnPublisherRemovePlayer -= RemovePlayer;
        _roomManager.GameRoom.OnPublisherAddEnity -= AddEnityPlayer;
        _roomManager.GameRoom.OnPublisherRemoveEnity -= RemoveEntiyPlayer;
        _roomManager.GameRoom.OnPublisherUpdateEnity -= UpdateEntiyPlayer;
    }

    void UpdateRank(string rank_value, string sessionID) {
        Debug.Log(sessionID);
        if (playerControllers.ContainsKey(sessionID)) {
            int rank = 0;
            int.TryParse(rank_value, out rank);
        }

        // Refreshes the player list panel only when one exists.
        if(SingletonMonoBehaviour<ListPlayerPanel>.Instance) {
            SingletonMonoBehaviour<ListPlayerPanel>.Instance.UpdatePlayerListData();
        }
    }

    /// <summary>
    /// Stops coroutines so that a pending WaitForStart cannot touch the next game's local player.
    /// </summary>
    public void ClearData() {
        LocalBiker = null;
        playerControllers.Clear();
        connectedPlayers.Clear();
        CountIdPlayer = 0;
        lastServerTime = 0.0f;
        IsGameRunning = false;
        isCreatedAllPlayer = false;
        StopAllCoroutines();
    }

    /// <summary>
    /// Gives the spawned players that have an entity over all spawned players; for example, 2 of 3
    /// gives "2/3".
    /// </summary>
    public string GetNumberPlayer() {

        int currentPlayer = 0;
        foreach (KeyValuePair<string, PlayerController> p in playerControllers) {
            if(p.Value.HasEntity()) {
                currentPlayer ++;
            }
        }

        return currentPlayer + "/" + playerControllers.Count;
    }

    /// <summary>
    /// Returns true when every non-local player has finished; an empty dictionary, or one holding
    /// only the local player, also gives true.
    /// </summary>
    public bool IsLastPlayer() {
        foreach (KeyValuePair<string, PlayerController> p in playerControllers) {
            Debug.Log("IsLastPlayer: " + p.Value.Player.state);
            if (!p.Value.IsLocalPlayer() && !p.Value.IsFinishRoad())
                return false;
        }
        return true;
    }

    async UniTask ClearWebData()
    {
        // The browser process is terminated and awaited before its stored data is cleared.
        await StandaloneWebView.TerminateBrowserProcess();
        Web.ClearAllData();
    }

     void OnApplicationQuit()
    {
        // Each save uses the user id; the ?. operators pass null instead of throwing when a
        // catalog or the mission list is null.
        m_storeNewStatusRepository.Save(RuntimeData.user.info.userId, StoreItemType.Bicycle, RuntimeData.bicycleStores?.Select(x => x.id));
        m_storeNewStatusRepository.Save(RuntimeData.user.info.userId, StoreItemType.Avatar, RuntimeData.avatarStores?.Select(x => x.id));
        m_storeNewStatusRepository.Save(RuntimeData.user.info.userId, StoreItemType.Helmet, RuntimeData.helmetStores?.Select(x => x.id));
        
        m_garageNewStatusRepository.Save(RuntimeData.user.info.userId, StoreItemType.Bicycle, RuntimeData.user.info.garage.bicycleId);
        m_garageNewStatusRepository.Save(RuntimeData.user.info.userId, StoreItemType.Avatar, RuntimeData.user.info.garage.avatarId);
        m_garageNewStatusRepository.Save(RuntimeData.user.info.userId, StoreItemType.Helmet, RuntimeData.user.info.garage.helmetId);
        m_misssionNewStatusRepository.Save(RuntimeData.user.info.userId, RuntimeData.dailyPlayerMissions?.Select(x=>x.missionId)?.ToArray());
    }
}

class PlayerSpeed {
    public Vector3 newPosition;
    public float speed;
    public float roadIndex;
    public float videoTime;
    public float distance;
    public PlayerSpeed(Vector3 newPosition, float speed, float roadIndex, float videoTime, float distance) {
        this.newPosition = newPosition;
        this.speed = speed;
        this.roadIndex = roadIndex;
        this.videoTime = videoTime;
        this.distance = distance;
    }
}



/// <summary>
/// Pairs a queued player with its entity; the entity field is filled in later by AddEnityPlayer.
/// </summary>
class PreparePlayer {
    public Player player;
    public Entity entity;
    public PreparePlayer(Player player, Entity entity) {
        this.player = player;
        this.entity = entity;
    }
}

/*
 * Drives one rider in a networked bike room: it binds a server Player record to the BikePlayer on
 * the same object and, for the local rider, reports state to the room at a fixed interval.
 * SetPlayer must run before Init, since Init reads the player's session id, and Init creates the
 * local entity that UpdateEntity later changes. Update ticks energy conversion, entity sends and
 * state sends for the local rider, and moves the camera view to whichever rider is selected via
 * AddView. Remote riders get their look through SetEntity's change handlers, and item effects
 * alter the speed that UpdatePlayerState sends.
 */
using Colyseus.Schema;
using UnityEngine;
using jp.co.galvivio.Application.RoomManagement;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// The BikePlayer on this object; it receives position updates, appearance changes and view
    /// toggles from this controller.
    /// </summary>
    private BikePlayer bikePlayer;
    private ModelPlayerComponent modelPlayerComponent;
    private CancellationTokenSource m_cts = new CancellationTokenSource();

    private string playerID;
    /// <summary>
    /// Seconds gathered since the last send, compared with stepTimeSendSyncData (0.1 s), which
    /// gives about ten sends per second.
    /// </summary>
    private float timeSendSyncData;
    private float stepTimeSendSyncData = 0.1f;
    /// <summary>
    /// True once AddView has moved the view to this rider; it is cleared while the player is not
    /// selected, so the next selection moves the view again.
    /// </summary>
    private bool addedView = false;

    /// <summary>
    /// Server sync record: CreateEntity builds it for the local rider, and SetEntity supplies it
    /// once for a remote rider.
    /// </summary>
    private Entity entity;
    private Player player;

    public BikePlayer CurrentBikePlayer => bikePlayer;
    public Player Player => player;
    /// <summary>
    /// Item speed fractions, summed into the multiplier 1 + boost + slowDown1st + slowDown in
    /// UpdatePlayerState; each stays 0 until an item sets it.
    /// </summary>
    private float boostPercentSpeed = 0f;
    private float slowDownPercentSpeed = 0f;
    private float slowDown1stPercentSpeed = 0f;

    private EnergyConvertHandler m_energyConvert;
    /// <summary>
    /// Stores the fraction for one item type, replacing any earlier value of that type instead of
    /// adding to it; other item types are ignored.
    /// </summary>
    public void SetItemPercentSpeed(float percentSpeed, WELVOVEX.MasterItemType masterItemType)
    {
        switch (masterItemType)
        {
            case WELVOVEX.MasterItemType.Boost:
            {
                boostPercentSpeed = percentSpeed;
                break;
            }
            case WELVOVEX.MasterItemType.SlowDown:
            {
                slowDownPercentSpeed = percentSpeed;
                break;
            }
            case WELVOVEX.MasterItemType.SlowDown1st:
            {
                slowDown1stPercentSpeed = percentSpeed;
                break;
            }
        }
    }
    /// <summary>
    /// Returns one item type's fraction to 0, so it no longer changes the sent speed.
    /// </summary>
    public void ResetItemPercentSpeed(WELVOVEX.MasterItemType masterItemType)
    {
        switch (masterItemType)
        {
            case WELVOVEX.MasterItemType.Boost:
            {
                boostPercentSpeed = 0f;
                break;
            }
            case WELVOVEX.MasterItemType.SlowDown:
            {
                slowDownPercentSpeed = 0f;
                break;
            }
            case WELVOVEX.MasterItemType.SlowDown1st:
            {
                slowDown1stPercentSpeed = 0f;
                break;
            }
        }
    }

    #region Unity lifecycle

    private void Awake()
    {
        bikePlayer = GetComponent<BikePlayer>();
        modelPlayerComponent = GetComponent<ModelPlayerComponent>();

        // Play modes not listed below keep the General activity type.
        EnergyConvertHandler.ActivityType type = EnergyConvertHandler.ActivityType.General;
        switch (RoomManager.mode)
        {
            case (int)Game.PlayModeType.Free:
            case (int)Game.PlayModeType.MBoss:
            case (int)Game.PlayModeType.QMBossFree:
                type = EnergyConvertHandler.ActivityType.FreeRide;
                break;
            case (int)Game.PlayModeType.Race:
            case (int)Game.PlayModeType.Spot:
                type = EnergyConvertHandler.ActivityType.Race;
                break;
        }
        m_energyConvert = new EnergyConvertHandler(RuntimeData.user.info.weight, type, EnergyConvertHandler.GeometryType.PavedRoad);
        m_energyConvert.KcalProperty.Subscribe(UpdateKcal, true);
    }

    private void Update()
    {
        // Only the local rider sends data; remote riders are driven by server changes.
        if (player != null && player.isLocalPlayer)
        {
            timeSendSyncData += Time.deltaTime;
            if (timeSendSyncData >= stepTimeSendSyncData)
            {
                // Subtracting the step instead of zeroing keeps leftover time: with 0.033 s frames
                // the total reaches 0.132 after four frames, one send happens and 0.032 carries
                // over. At most one send happens per frame.
                timeSendSyncData -= stepTimeSendSyncData;
                // Energy conversion runs at the same 0.1 s cadence as the sends, fed with the game
                // timer and the server's speed and cadence for this player.
                m_energyConvert.Update(SingletonMonoBehaviour<GameController>.Instance.TimeCount, player.speed, player.cadence, SingletonMonoBehaviour<BLEManager>.Instance.IsDemo);
                UpdateEntity();
                UpdatePlayerState();
            }
        }

        if (bikePlayer != null)
        {
            // Both this check and the position handler in SetPlayer call AddView; the addedView
            // flag limits the switch to one run per selection.
            if (player.selected)
            {
                AddView();
                UpdateStats();
            }
            else
            {
                addedView = false;
            }
        }
    }

    private void OnDestroy()
    {
        m_cts.Cancel();
    }

    /// <summary>
    /// Pushes this player's server values to the shared stats listeners; it is called only for the
    /// selected rider, so displays follow whoever is being viewed.
    /// </summary>
    private void UpdateStats()
    {
        if (GameController.playerStats == null || player == null)
        {
            return;
        }
        GameController.playerStats.OnSpeedChange?.Invoke(player.speed);
        GameController.playerStats.OnCadenceChange?.Invoke(player.cadence);
        GameController.playerStats.OnCaloChange?.Invoke((int)player.calories);
        GameController.playerStats.OnHeartRateChange?.Invoke(player.heartRate);
    }
    /// <summary>
    /// Turns kcal from the energy converter into the Watt stat by dividing by 0.8598452 and
    /// truncating; UpdatePlayerState multiplies by the same constant, so 86 kcal gives Watt 100,
    /// which is sent back as calories 85 after truncation.
    /// </summary>
    private void UpdateKcal(float kcal)
    {
        GameController.playerStats.Watt = (int)(kcal / 0.8598452f);
    }
    /// <summary>
    /// Needs SetPlayer first because player is read here. The object name set here is the key
    /// DestroyPlayer uses for the minimap marker; only the local rider creates and sends an entity.
    /// </summary>
    public void Init(int indexInList)
    {
        Debug.LogError(indexInList);
        playerID = string.Format("Player_{0}", player.sessionId);
        if (player.isLocalPlayer)
        {
            name = playerID;
            bikePlayer.PlayerSetting(indexInList);
            CreateEntity();
        }
        else
        {
            name = "OtherPlayer_" + player.sessionId + "_" + player.name;
            bikePlayer.PlayerOtherSetting(indexInList);
        }
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// Removes this rider's minimap marker (looked up by the name set in Init) and detaches it from
    /// the local-player map follower when either exists, then destroys the biker.
    /// </summary>
    public void DestroyPlayer()
    {
        var refMinimapplayers = FindObjectOfType<MinimapPlayers>();
        if (refMinimapplayers != null)
        {
            refMinimapplayers.destroyMarker(name);
        }

        var refMapFollowLocalPlayer = FindObjectOfType<MapFollowLocalPlayer>();
        if (refMapFollowLocalPlayer != null)
        {
            refMapFollowLocalPlayer.removeBikePlayer(this);
        }

        bikePlayer.DestroyBiker();
    }

    #endregion

    #region Network

    // Send Data To Server (CREAT_ROOM && JOIN_ROOM success)
    private void CreateEntity()
    {
        // The entity id is the playerID from Init, so Init must run before this.
        entity = new Entity();
        entity.id = playerID;
        entity.type = RoomConfig.SyncEntity.SYNC_OBJECT.ToString();
        // Every attribute is sent as a string, including numeric indexes and gender.
        entity.AddAttributeValue(RoomConfig.EntityAttribute.AVATAR.ToString(), RoomConfig.SyncDataType.STRING.ToString(), bikePlayer.IndexAvatar.ToString());
        entity.AddAttributeValue(RoomConfig.EntityAttribute.BICYCLE.ToString(), RoomConfig.SyncDataType.STRING.ToString(), bikePlayer.IndexBicycle.ToString());
        entity.AddAttributeValue(RoomConfig.EntityAttribute.HELMET.ToString(), RoomConfig.SyncDataType.STRING.ToString(), bikePlayer.IndexHelmet.ToString());
        entity.AddAttributeValue(RoomConfig.EntityAttribute.BICYCLECOLOR.ToString(), RoomConfig.SyncDataType.STRING.ToString(), bikePlayer.BicycleColor);
        entity.AddAttributeValue(RoomConfig.EntityAttribute.GENDER.ToString(), RoomConfig.SyncDataType.STRING.ToString(), bikePlayer.BikerGender.ToString());

        // Sent once, when Init runs for the local rider; UpdateEntity then resends the whole
        // entity on each tick.
        jp.co.galvivio.Application.RoomManagement.SingletonMonoBehaviour<RoomManager>.Instance.GameRoom.Send(RoomConfig.SyncMessage.CREATE_ENTITY.ToString(), entity.OptimizeDataToSend());
    }

    /// <summary>
    /// Reads the current garage selection from RuntimeData rather than from bikePlayer, so garage
    /// changes appear at the next 0.1 s tick. It needs the entity from CreateEntity; Update calls
    /// it only for the local rider, for whom Init creates one.
    /// </summary>
    public void UpdateEntity()
    {
        int indexAvatar = RuntimeData.user.info.garage.useAvatarId;
        int indexBicycle = RuntimeData.user.info.garage.useBicycleId;
        int indexHelmet = RuntimeData.user.info.garage.useHelmetId;
        int gender = RuntimeData.user.info.gender;

        entity.UpdateAttribute(RoomConfig.EntityAttribute.AVATAR.ToString(), indexAvatar.ToString());
        entity.UpdateAttribute(RoomConfig.EntityAttribute.BICYCLE.ToString(), indexBicycle.ToString());
        entity.UpdateAttribute(RoomConfig.EntityAttribute.HELMET.ToString(), indexHelmet.ToString());
        entity.UpdateAttribute(RoomConfig.EntityAttribute.BICYCLECOLOR.ToString(), RuntimeData.user.info.garage.bicycleFrameColor);
        entity.UpdateAttribute(RoomConfig.EntityAttribute.GENDER.ToString(), gender.ToString());

        jp.co.galvivio.Application.RoomManagement.SingletonMonoBehaviour<RoomManager>.Instance.GameRoom.Send(RoomConfig.SyncMessage.UPDATE_ENTITY.ToString(), entity.OptimizeDataToSend());
    }

    public void UpdatePlayerState()
    {
        // The constructor creates rotation, so its fields can be set right away.
        UpdatePlayerState updatePlayerState = new UpdatePlayerState();
        // These are the x, y and z quaternion components of the world rotation, not Euler angles.
        updatePlayerState.rotation.x = transform.rotation.x;
        updatePlayerState.rotation.y = transform.rotation.y;
        updatePlayerState.rotation.z = transform.rotation.z;

        updatePlayerState.power = GameController.playerStats.power;
        // Reverses UpdateKcal's division to turn Watt back into calories, truncated to int.
        updatePlayerState.calories = (int)(GameController.playerStats.Watt * 0.8598452f);
        updatePlayerState.cadence = GameController.playerStats.Cadence;
        updatePlayerState.heartRate = GameController.playerStats.heartRate;
        updatePlayerState.lacticAcid = 0;
        updatePlayerState.pwr = GameController.playerStats.GetPWR(RuntimeData.user.info.weight);
        // Example: Speed 30 with boost 0.15 and no slowdowns gives 30 × 1.15 = 34.5, rounded away
        // from zero to 35; with every fraction at 0 the stat is simply rounded.
        updatePlayerState.speed = (float)Math.Round(GameController.playerStats.Speed * (1 + boostPercentSpeed + slowDown1stPercentSpeed + slowDownPercentSpeed), MidpointRounding.AwayFromZero);
        jp.co.galvivio.Application.RoomManagement.SingletonMonoBehaviour<RoomManager>.Instance.GameRoom.Send(RoomConfig.SyncMessage.UPDATE_POSITION.ToString(), updatePlayerState);
    }

    /// <summary>
    /// Works for remote riders only, and only while no entity is stored. A null argument is stored
    /// and returns, so a later non-null call still attaches handlers. The handlers read attributes
    /// by key, so the entity must carry all five.
    /// </summary>
    public void SetEntity(Entity entity)
    {
        if (player.isLocalPlayer == false)
        {
            if (this.entity == null)
            {
                Debug.LogError(("SetEntity : " + entity) + "   " + player.isLocalPlayer);
                this.entity = entity;
                if (entity == null)
                {
                    return;
                }
                // A change to avatar, bicycle, helmet or color reapplies the full appearance from
                // all five attribute values; the lambdas read the parameter entity, the same
                // object stored in this.entity.
                this.entity.attributes[RoomConfig.EntityAttribute.AVATAR.ToString()].OnChange += (List<DataChange> changes) =>
                {
                    if (bikePlayer != null)
                    {
                        bikePlayer.SetIndexAvatar(entity.attributes[RoomConfig.EntityAttribute.AVATAR.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.BICYCLE.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.HELMET.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.BICYCLECOLOR.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.GENDER.ToString()].dataValue);
                    }
                };
                this.entity.attributes[RoomConfig.EntityAttribute.BICYCLE.ToString()].OnChange += (List<DataChange> changes) =>
                {
                    if (bikePlayer != null)
                    {
                        bikePlayer.SetIndexAvatar(entity.attributes[RoomConfig.EntityAttribute.AVATAR.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.BICYCLE.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.HELMET.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.BICYCLECOLOR.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.GENDER.ToString()].dataValue);
                    }
                };
                this.entity.attributes[RoomConfig.EntityAttribute.HELMET.ToString()].OnChange += (List<DataChange> changes) =>
                {
                    if (bikePlayer != null)
                    {
                        bikePlayer.SetIndexAvatar(entity.attributes[RoomConfig.EntityAttribute.AVATAR.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.BICYCLE.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.HELMET.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.BICYCLECOLOR.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.GENDER.ToString()].dataValue);
                    }
                };
                this.entity.attributes[RoomConfig.EntityAttribute.BICYCLECOLOR.ToString()].OnChange += (List<DataChange> changes) =>
                {
                    if (bikePlayer != null)
                    {
                        bikePlayer.SetIndexAvatar(entity.attributes[RoomConfig.EntityAttribute.AVATAR.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.BICYCLE.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.HELMET.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.BICYCLECOLOR.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.GENDER.ToString()].dataValue);
                    }
                };
                // A gender change updates only the biker's gender.
                this.entity.attributes[RoomConfig.EntityAttribute.GENDER.ToString()].OnChange += (List<DataChange> changes) =>
                {
                    if (bikePlayer != null)
                    {
                        bikePlayer.SetBikerGender(entity.attributes[RoomConfig.EntityAttribute.GENDER.ToString()].dataValue);
                    }
                };
            }

        }
    }

    #endregion

    /// <summary>
    /// Stores the server record and hooks position changes. Each change moves the BikePlayer from
    /// the player record and switches the view to it when it is selected. Distance, road index and
    /// position are copied once here so the biker starts where the server placed it.
    /// </summary>
    public void SetPlayer(Player player)
    {
        this.player = player;
        Debug.LogError(" -------------------------- SetPlayer: " + player.name);

        this.player.position.OnChange += (changes) =>
        {
            if (bikePlayer != null)
            {
                bikePlayer.UpdatePlayerState(player);
                if (player.selected)
                {
                    AddView();
                }
                else
                {
                    addedView = false;
                }
            }
        };
        bikePlayer.CurrentLength = player.distance;
        bikePlayer.IndexRoad = player.indexRoad;
        var newPos = new Vector3(player.position.x, player.position.y, player.position.z);
        bikePlayer.SetTargetPositionWhenPrepare(newPos);

        Debug.LogError($" -------------------------- {player.name} newPos: {newPos}");
    }
    
    public bool IsFinishRoad()
    {
        return bikePlayer.IsFinishRoad;
    }

    public bool HasEntity()
    {
        return entity != null;
    }

    public int GetPlayerRank()
    {
        return player.rank;
    }
    /// <summary>
    /// Guest accounts never switch views. Order matters: the previous LocalBiker is hidden, then
    /// replaced by this rider, then the camera is attached and this biker is shown, so the final
    /// SetLane(true) applies to this rider.
    /// </summary>
    private void AddView()
    {
        if (RuntimeData.user.type == AccountType.Guest)
        {
            return;
        }
        if (addedView) return;
        addedView = true;
        SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.ShowModel(false);
        SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.UpdateAnimator(false);
        SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.EnableEffect(false);
        SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.SetLane(false);
        SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker = bikePlayer;
        SingletonMonoBehaviour<GameController>.Instance.AddViewForPlayer(this.transform, player);
        bikePlayer.ShowModel(true);
        bikePlayer.UpdateAnimator(true);
        bikePlayer.EnableEffect(true);
        SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.SetLane(true);

    }

    public string getSessionId()
    {
        return player.sessionId;
    }
    public bool IsSelected()
    {
        return player.selected;
    }
    
    public bool IsLocalPlayer()
    {
        return player.isLocalPlayer;
    }
    
    /// <summary>
    /// True when the server speed is above 0, unlike PlayerEx.IsRunning, which checks the state
    /// string.
    /// </summary>
    public bool IsRunning()
    {
        return player.speed > 0;
    }

    /// <summary>
    /// The state checks compare the server state string with the exact lowercase values finish,
    /// ready and playing.
    /// </summary>
    public bool IsFinish()
    {
        return player.state == "finish";
    }

    public bool IsReady()
    {
        return player.state == "ready";
    }
    
    public bool IsPlaying()
    {
        return player.state == "playing";
    }

    public string GetPlayerName()
    {
        return player.name;
    }
}

/// <summary>
/// Payload that PlayerController.UpdatePlayerState sends with UPDATE_POSITION; lacticAcid is always
/// sent as 0 there.
/// </summary>
public class UpdatePlayerState
{
    public UpdatePlayerState()
    {
        rotation = new PlayerRotation();
    }
    public float speed;
    public float power;
    public float calories;
    public float cadence;
    public float heartRate;
    public float lacticAcid;
    public float pwr;
    public PlayerRotation rotation;
}

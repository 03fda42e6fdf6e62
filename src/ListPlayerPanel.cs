/*
 * Builds and maintains the in-race list of rider rows, one PlayerItem per joined non-ghost player,
 * and keeps it ordered, filtered and selected as ranks change. Join, removal and finish events
 * from PlayerManager and the game room add rows, remove rows or shut the panel down. A looping
 * coroutine re-sorts rows by new_rank every half second and shows only a window around the
 * selected row, with a seven-row layout plus gap lines in mode 6. Update runs lane tracking for
 * the three BikePlayer lanes, toggles the list canvas and raises overtake announcements. Selection
 * state lives in currentPlayer and localPlayer, which most methods expect to be set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using RBLib;
using jp.co.galvivio.Application.RoomManagement;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ListPlayerPanel : SingletonMonoBehaviour<ListPlayerPanel>
{
    [SerializeField] private ScrollRectEnsureVisible customScrollRect;
    [SerializeField] private Transform container;
    [SerializeField] private GameObject prefab;
    [SerializeField] private GameObject shareRidePrefab;
    [SerializeField] private GameObject emptyLinePrefab;
    
    [SerializeField] private NewStatsComponent newStatsComponent;
    [SerializeField] private PlayerItem currentPlayer;
    public PlayerItem localPlayer;

    private PlayerItem _hostPlayer;
    /// <summary>
    /// Looked up by the host id of the focused share ride and cached once found; while no row
    /// matches, the lookup is repeated on every read.
    /// </summary>
    public PlayerItem HostPlayer
    {
        get
        {
            return _hostPlayer ??= playerItems.FirstOrDefault(x => x.player.userId == RuntimeData.currentFocusShareRide.hostId);
        }
    }

    public const int USER_RANK_OUT = 100;
    private const int SHARE_RIDE_PLAYER_SHOW_LIST = 7; // Number of players are show in list
    /// <summary>
    /// Rows in display order; ChangePlayerPosition and SetInitialRankPos re-sort this list by
    /// new_rank.
    /// </summary>
    public List<PlayerItem> playerItems = new List<PlayerItem>();

    /// <summary>
    /// Bikes per lane, reached by lane index through GetPlayerInLane and RemovePlayerInLane.
    /// </summary>
    public List<BikePlayer> lane0 = new List<BikePlayer>();
    public List<BikePlayer> lane1 = new List<BikePlayer>();
    public List<BikePlayer> lane2 = new List<BikePlayer>();

    /// <summary>
    /// Gap markers placed between non-consecutive rows in share-ride mode; CreateLineShareRide
    /// creates two of them.
    /// </summary>
    public List<Transform> emptyLineTranformList = new List<Transform>();
    /// <summary>
    /// Keyed by the overtaken player's userId, holding the time of the last overtake announcement
    /// for that player.
    /// </summary>
    private Dictionary<int, DateTime> listPlayerOvertake = new Dictionary<int, DateTime>();

    public bool isDrag;
    private float timeChangeDrag;

    private GameObject PlayerListMark;

    public PlayerItem pl;
    public Text header;
    private bool loadData;
    public Action<MessageData> OnPlayerOverTake;
    /// <summary>
    /// Last rank seen for the selected row; 0 means no rank has been recorded yet.
    /// </summary>
    private int localPlayerRank;

    /// <summary>
    /// The two lists swap contents on each RandomRank call, one serving as the source and the other
    /// as the destination.
    /// </summary>
    private List<int> ranks1 = new List<int>(){1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,27,28,29,30,};
    private List<int> ranks2 = new List<int>();
    public PlayerItem CurrentPlayerSelected => currentPlayer;

    /// <summary>
    /// Returns null for any index other than 0, 1 or 2.
    /// </summary>
    public List<BikePlayer> GetPlayerInLane(int laneIndex)
    {
        switch (laneIndex)
        {
            case 0:
                return lane0;
            case 1:
                return lane1;
            case 2:
                return lane2;
            
        }

        return null;
    }
    /// <summary>
    /// Indices outside 0 to 2 are ignored.
    /// </summary>
    public void RemovePlayerInLane(int laneIndex, string sessionId)
    {
        switch (laneIndex)
        {
            case 0:
                RemovePlayer(lane0,sessionId);
                break;
            case 1:
                RemovePlayer(lane1,sessionId);
                break;
            case 2:
                RemovePlayer(lane2,sessionId);
                break;
            
        }
        
        return;

        // Removes only the first bike whose player's sessionId matches; the break stops the loop
        // right after RemoveAt so no shifted index is read.
        void RemovePlayer(List<BikePlayer> bikes, string b)
        {
            for (int index = 0; index < bikes.Count; index++)
            {
                if (bikes[index].controller.Player.sessionId==b)
                {
                    bikes.RemoveAt(index);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Subscribes to join, removal and finish events only when a PlayerManager exists, and sets the
    /// header text from the room mode (5, 6, or any other).
    /// </summary>
    private void OnEnable()
    {
        if (PlayerManager.Instance != null)
        {
            RuntimeData.iconList.Clear();
            PlayerManager.Instance.OnPlayerJoinGame += AddPlayer;
            RoomManager.Instance.GameRoom.OnPublisherRemovePlayer += RemovePlayer;
            RoomManager.Instance.GameRoom.OnPublisherFinishGame += OnEndCourse;
        }

        if (RoomManager.mode == 5)
        {
            header.text = "選手一覧";
        }
        else if(RoomManager.mode == 6)
        {
            header.text = "レコード";
        }
        else
        {
            header.text = "近くのライダー";
        }
    }

    private void Start()
    {
        // The position loop runs for the panel's whole life until OnEndCourse stops all
        // coroutines.
        StartCoroutine(ChangePlayerPosition());
        CreateLineShareRide();
    }

    /// <summary>
    /// Creates two hidden gap lines under the same container as the rows, so their sibling index
    /// can place them between rows.
    /// </summary>
    private void CreateLineShareRide()
    {
        for (int i = 0; i < 2; i++)
        {
            var emptyLine = Instantiate(emptyLinePrefab, container);
            emptyLine.SetActive(false);
            emptyLineTranformList.Add(emptyLine.transform);
        }
    }

    /// <summary>
    /// Every 10th frame the rank view is refreshed and the selected row's rank is compared with the
    /// last recorded one; only a drop in the rank number (moving up) triggers an overtake check.
    /// </summary>
    private void Update()
    {
        TrackingOverTalking();
        switch (RoomManager.mode)
        {
            case 5:

                // Mode 5 shows the list as soon as one row exists, while other modes keep the
                // canvas state set by AddItem and RemovePlayer.
                if (playerItems.Count > 0)
                {
                    GetComponentInChildren<Canvas>(true).enabled = true;
                }
                else
                {
                    GetComponentInChildren<Canvas>(true).enabled = false;
                }

                break;
            case 6:
                break;
            default:
                // Outside modes 5 and 6, with at least two rows, the list is trimmed to the five
                // rows GetPlayerNearest keeps.
                if (playerItems.Count > 1)
                {
                    GetPlayerNearest();
                }

                break;
        }
        
        
        if (Time.frameCount % 10 == 0 && currentPlayer)
        {
            GameController.Instance.UpdateRankView(currentPlayer.player.rank, playerItems.Count);
            if (localPlayerRank == 0)
            {
                localPlayerRank = currentPlayer.player.rank;
            }
            if (localPlayerRank < currentPlayer.player.rank)
            {
                localPlayerRank = currentPlayer.player.rank;
            }
            if (localPlayerRank > currentPlayer.player.rank)
            {
                localPlayerRank = currentPlayer.player.rank;
        
                // After moving up, the rider now one place behind is taken as the one just passed;
                // for example going from rank 5 to 4 looks for the row with rank 5.
                PlayerItem playerTargetOverTake = this.playerItems.FirstOrDefault(x => x.player.rank == currentPlayer.player.rank+1);
                if (playerTargetOverTake != null)
                {
                    // The announcement for a given player repeats only after more than 10 seconds
                    // since the last one.
                    if (listPlayerOvertake.TryGetValue((int) playerTargetOverTake.player.userId, out var time))
                    {
                        var totalSec = (DateTime.Now - time).TotalSeconds;
                        if (totalSec > 10)
                        {
                            AnnounceOverTake(playerTargetOverTake.player.name);
                            listPlayerOvertake[(int) playerTargetOverTake.player.userId] = DateTime.Now;
                        }
                    }
                    else
                    {
                        AnnounceOverTake(playerTargetOverTake.player.name);
                        listPlayerOvertake.Add((int) playerTargetOverTake.player.userId, DateTime.Now);
                    }
                }
                
            }
        
        }
    }

    /// <summary>
    /// Lane tracking runs for every bike in all three lanes before any overtaking check starts; the
    /// truthiness test skips bikes whose Unity object has been destroyed.
    /// </summary>
    private void TrackingOverTalking()
    {
        foreach (var bikePlayer in lane0)
        {
            if (bikePlayer)
            {
                bikePlayer.TrackingLane();    
            }

        }
        foreach (var bikePlayer in lane1)
        {
            if (bikePlayer)
            {
                bikePlayer.TrackingLane();    
            }

        }
        foreach (var bikePlayer in lane2)
        {
            if (bikePlayer)
            {
                bikePlayer.TrackingLane();    
            }

        }    foreach (var bikePlayer in lane0)
        {
            if (bikePlayer)
            {
                bikePlayer.TrakingOvertakingInLane();    
            }

        }
        foreach (var bikePlayer in lane1)
        {
            if (bikePlayer)
            {
                bikePlayer.TrakingOvertakingInLane();    
            }

        }
        foreach (var bikePlayer in lane2)
        {
            if (bikePlayer)
            {
                bikePlayer.TrakingOvertakingInLane();    
            }

        }

    }

    /// <summary>
    /// Only mode 6 produces an announcement; the message carries the selected row's player as its
    /// data.
    /// </summary>
    private void AnnounceOverTake(string playerOverTake)
    {
        if (RoomManager.mode == 6)
        {
            Debug.Log("<color=green>Overtake " + playerOverTake + " position</color>");
            MessageData data = new MessageData()
            {
                type = MessagingType.PLAYER_OVERTAKE,
                overTakedPlayerName = playerOverTake,
                data = currentPlayer.player
            };

            OnPlayerOverTake.Invoke(data);
        }
    }

    public void OnOffPWR(bool status)
    {
        foreach (var item in playerItems)
        {
            item.OnOffPWR(status);
        }
    }

    /// <summary>
    /// Sorts a copy with the SortDistance comparer so the display list keeps its rank order, then
    /// activates only the first five rows of that ordering.
    /// </summary>
    void GetPlayerNearest()
    {
        List<PlayerItem> list = new List<PlayerItem>(this.playerItems);
        SortDistance sort = new SortDistance();
        list.Sort(sort);

        for (int i = 0; i < list.Count; i++)
        {
            list[i].gameObject.SetActive(i < 5);
        }
    }

    public void SetupData()
    {
    }

    /// <summary>
    /// The second check returns for every ghost, so no ghost player ever gets a row; non-ghosts go
    /// on to AddItem.
    /// </summary>
    void AddPlayer(Player player)
    {
        if (PlayerManager.Instance.IsGhostRacingMode == false
            && player.type == PlayerType.GHOST.ToPlayerString()
            && player.owner != RuntimeData.user.info.userId
            && RoomManager.mode != 5)
            return;
        if (player.type == PlayerType.GHOST.ToPlayerString())
            return;
        StartCoroutine(AddItem(player));
    }

    public void HideLikeButton()
    {
        if (playerItems.Count <= 0)
            return;
        foreach (var v in playerItems)
        {
            v.btnLike.gameObject.SetActive(false);
        }
    }
    public void ShowLikeButton()
    {
        if (playerItems.Count <= 0)
            return;
        foreach (var v in playerItems)
        {
            v.btnLike.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Waits until the container exists before creating the row, then wires it up differently for
    /// user type 1 and for every other type.
    /// </summary>
    IEnumerator AddItem(Player player)
    {
        yield return new WaitUntil(() => container != null);
        var obj = Instantiate(shareRidePrefab, container);
        var playerItem = obj.GetComponent<PlayerItem>();
        playerItem.btnSelect.onClick.AddListener(() =>
        {
        });

        // Update distance for player 
        if (localPlayer)
        {
            // The starting distance is the absolute gap to the local row, or 0 while no local row
            // exists yet.
            playerItem.UpdateDistanceOnCreate(Mathf.Abs(localPlayer.player.distance - player.distance));
        }
        else
        {
            playerItem.UpdateDistanceOnCreate(0);
        }

        // The row's initial position is one past the current row count.
        playerItem.SetData(player, this.playerItems.Count + 1);

        if (RuntimeData.user.type != 1)
        {
            if (playerItem.player.isLocalPlayer)
            {
                // Only the local player's changes refresh the whole list, since every row's time
                // difference is measured against the local player.
                player.OnChange += (changes) => { UpdatePlayerListData(); };
            }

            playerItem.btnSelect.onClick.AddListener(() =>
            {
            });
            // The local player's row becomes both the selected and the local row and is centered
            // in the scroll view, after unselecting any previous selection.
            if (player.isLocalPlayer)
            {
                if (currentPlayer != null)
                    currentPlayer.UnSelect();
                currentPlayer = localPlayer = playerItem;
                customScrollRect.CenterOnItem(currentPlayer.GetComponent<RectTransform>());
                currentPlayer.Select();
                currentPlayer.player.selected = true;
            }
            else
            {
                // Other riders start hidden when far from the selected rank; with the selected
                // rank at 20, rank 5 (gap 15) is hidden but rank 35 (gap 15 behind) stays visible.
                if ((currentPlayer != null && ((currentPlayer.player.rank - player.rank >= 15) ||
                                               player.rank - currentPlayer.player.rank > 15)))
                {
                    obj.SetActive(false);
                }
            }
        }
        else
        {
            // For user type 1 each row refreshes itself with a zero time difference whenever its
            // player changes.
            player.OnChange += (changes) =>
            {
                if (playerItem != null)
                {
                    playerItem.UpdateData(0);
                }
            };
            // Clicking a row makes it the viewed player, disables its own select button so it
            // can't be clicked again, and, outside mode 4, resets and shows its like button.
            playerItem.btnSelect.onClick.AddListener(() =>
            {
                GameController.Instance.SyncItem(playerItem.player);
                GameController.Instance.ShowRank(!(RoomManager.mode == 5));
                this.ViewPlayer(playerItem);
                playerItem.btnSelect.enabled = false;
                if (RoomManager.mode != 4)
                {
                    playerItem.btnLike.gameObject.GetComponent<RectTransform>().localPosition = Vector2.zero;
                    playerItem.btnLike.enabled = true;
                    playerItem.btnLike.gameObject.SetActive(true);
                }
            });

            playerItem.gameObject.GetComponent<Button>().enabled = true;
        }

        Debug.Log("Add player: " + playerItem.player.name);
        this.playerItems.Add(playerItem);

        // Outside mode 5 the canvas stays hidden while only one row exists.
        if (RoomManager.mode != 5)
        {
            if (playerItems.Count == 1)
            {
                GetComponentInChildren<Canvas>(true).enabled = false;
            }
            if (playerItems.Count > 1)
            {
                GetComponentInChildren<Canvas>(true).enabled = true;
            }
        }
        else
        {
            Debug.Log("CCCCCCCCCCCCCCCCCCCCCCCCCCCCCCC " + playerItems.Count.ToString());
            // In mode 5 the first row to arrive is selected by invoking its click handler.
            if (playerItems.Count == 1)
            {
                playerItem.btnSelect.onClick.Invoke();
            }
        }

        playerItem.OnOffPWR(false);
        UpdatePlayerCountText();
        SetInitialRankPos();
    }

    /// <summary>
    /// Passes each row its video time difference from the local player; localPlayer must be set
    /// before this runs.
    /// </summary>
    public void UpdatePlayerListData()
    {
        foreach (var item in this.playerItems)
        {
            if (item != null)
                item.UpdateData(localPlayer.player.videoTime - item.player.videoTime);
        }
    }

    /// <summary>
    /// For user types other than 1, a row is removed only if its player hasn't reached the course
    /// length, so finished riders stay listed.
    /// </summary>
    public void RemovePlayer(string id)
    {
        if (RuntimeData.user.type != 1)
        {
            // Don't remove player at finished row.
            if (currentPlayer != null && currentPlayer.player != null && currentPlayer.player.sessionId == id)
            {
                // Selection moves to a neighbour before the row is removed, while the neighbour
                // ranks can still be found in playerItems.
                AutoChangePlayer();
            }

            foreach (var item in this.playerItems)
            {
                if (item.player != null && item.player.sessionId == id &&
                    item.player.distance < CourseDataEncoder.Instance.lengthCourse) // remove only when unfinished
                {
                    // add to result
                    if (RoomManager.mode == 6 &&
                        GameController.Instance.players.All(x => x.sessionId != item.player.sessionId))
                    {
                        GameController.Instance.players.Add(item.player);
                    }

                    if (item.playerModel)
                    {
                        RemovePlayerInLane(item.playerModel.CurrentLane, id);
                    }

                    // The break right after Remove ends the foreach, so the modified list is never
                    // enumerated again.
                    playerItems.Remove(item);
                    Destroy(item.gameObject);
                    break;
                }
            }
        }
        else
        {
            foreach (var item in this.playerItems)
            {
                // For user type 1 the finished check uses IsFinish instead of the course length.
                if (item.player != null && item.player.sessionId == id && !item.player.IsFinish())
                {
                    playerItems.Remove(item);
                    Destroy(item.gameObject);
                    break;
                }
            }
        }

        UpdatePlayerCountText();
        if (playerItems.Count == 1)
        {
            GetComponentInChildren<Canvas>(true).enabled = false;
        }
    }

    /// <summary>
    /// Prefers the row one rank ahead of the current selection, then the row one rank behind, and
    /// falls back to the local row.
    /// </summary>
    void AutoChangePlayer()
    {
        PlayerItem pn = null;
        PlayerItem pl = null;
        foreach (var item in this.playerItems)
        {
            if (item.player.rank == currentPlayer.player.rank - 1)
            {
                pn = item;
            }

            if (item.player.rank == currentPlayer.player.rank + 1)
            {
                pl = item;
            }

            if (pn != null && pl != null)
                break;
        }

        if (pn != null)
        {
            SelectPlayer(pn);
            return;
        }

        if (pl != null)
        {
            SelectPlayer(pl);
            return;
        }

        SelectPlayer(localPlayer);
    }

    /// <summary>
    /// Clears the previous selection's flags, like button and select state before selecting the new
    /// row; for user type 1 the spectator view switches to the new player, keyed by sessionId and
    /// name.
    /// </summary>
    void ViewPlayer(PlayerItem playerItem)
    {
        Debug.Log("Name player: " + playerItem.player.sessionId);
        if (currentPlayer != null)
        {
            currentPlayer.player.selected = false;
            if (currentPlayer.btnLike)
            {
                currentPlayer.btnLike.gameObject.SetActive(false);
            }

            currentPlayer.btnSelect.enabled = true;
            currentPlayer.UnSelect();
        }

        playerItem.Select();
        currentPlayer = playerItem;
        currentPlayer.player.selected = true;
        if (RuntimeData.user.type == 1)
        {
            var gameController = FindObjectOfType<GameController>();
            gameController.SpectatorViewChange(currentPlayer.player.sessionId + "_" + currentPlayer.player.name,
                currentPlayer?.player);
        }
    }

    /// <summary>
    /// Assumes currentPlayer is set; with isPlayer true the selected flags on both players are left
    /// unchanged.
    /// </summary>
    void SelectPlayer(PlayerItem playerItem, bool isPlayer = false)
    {
        // Show onMeter info for local player
        if (!isPlayer)
            currentPlayer.player.selected = false;
        currentPlayer.btnLike.gameObject.SetActive(false);
        currentPlayer.btnSelect.enabled = true;
        currentPlayer.UnSelect();

        playerItem.Select();
        currentPlayer = playerItem;
        if (!isPlayer)
            currentPlayer.player.selected = true;
    }

    /// <summary>
    /// For user type 1 this resets speed, cadence, heart rate and calorie displays to zero, clears
    /// the spectator view and unselects the current row; every other type reselects the local row.
    /// </summary>
    public void BackLocalPlayer()
    {
        if (RuntimeData.user.type == 1)
        {
            GameController.Instance.ShowRank(false);
            GameController.playerStats.OnSpeedChange?.Invoke(0);
            GameController.playerStats.OnCadenceChange?.Invoke(0);
            GameController.playerStats.OnHeartRateChange?.Invoke(0);
            GameController.playerStats.OnCaloChange?.Invoke(0);
            FindObjectOfType<GameController>().SpectatorViewChange(null, null);
            if (currentPlayer)
            {
                currentPlayer.player.selected = false;
                currentPlayer.btnSelect.enabled = true;
                currentPlayer.btnLike.gameObject.SetActive(false);
                currentPlayer.UnSelect();
            }

            return;
        }

        SelectPlayer(localPlayer, false);
    }

    /// <summary>
    /// With rows sorted by new_rank, each row's sibling index is set to its rank minus one, so rank
    /// 3 goes to sibling index 2.
    /// </summary>
    public void SetInitialRankPos()
    {
        this.playerItems.Sort((PlayerItem a, PlayerItem b) => a.new_rank.CompareTo(b.new_rank));
        foreach (var item in this.playerItems)
        {
            item.transform.SetSiblingIndex(item.player.rank - 1);
        }
    }

    IEnumerator ChangePlayerPosition()
    {
        // Each pass re-sorts by new_rank and then takes about half a second, split into two waits.
        while (true)
        {
            this.playerItems.Sort((PlayerItem a, PlayerItem b) => a.new_rank.CompareTo(b.new_rank));
            if (RoomManager.mode != 6)
            {
                yield return new WaitForSeconds(0.25f);
                foreach (var playerItem in playerItems)
                {
                    if (!playerItem.player.isLocalPlayer && currentPlayer != null)
                    {
                        // With the selected row at new_rank 20, other rows are shown only for
                        // new_rank 6 to 35; the local row is never hidden here.
                        bool show = (playerItem.new_rank < (currentPlayer.new_rank - 14) ||
                                     (playerItem.new_rank > (currentPlayer.new_rank + 15))
                        );
                        playerItem.gameObject.SetActive(!show);
                    }

                    playerItem.ChangePosition();
                }

                yield return new WaitForSeconds(0.25f);
            }
            else
            {
                // Mode 6 collects the list indices to show: the first row, the host row and the
                // row sharing the selected row's new_rank, then neighbouring indices until seven
                // are chosen.
                int index = 0;
                var listShowUser = new List<int>();
                if (localPlayer != null) //Get information of me
                {
                    foreach (var item in playerItems)
                    {
                        if (index == 0 || (item.IsHost) || ((item.new_rank > (currentPlayer.new_rank - 1)) &&
                                                                   item.new_rank < (currentPlayer.new_rank + 1)))
                        {
                            listShowUser.Add(index);
                        }
                        index++;
                    }

                    //Get list ranking around me
                    for (int i = currentPlayer.new_rank - 1; i > 0; i--)
                    {
                        if (listShowUser.Count >= 7) //Show 7 user on screen
                        {
                            break;
                        }

                        if (!listShowUser.Contains(i))
                        {
                            listShowUser.Add(i);
                        }
                    }

                    for (int i = currentPlayer.new_rank + 1; i < playerItems.Count; i++)
                    {
                        if (listShowUser.Count >= 7) //Show 7 user on screen
                        {
                            break;
                        }

                        if (!listShowUser.Contains(i))
                        {
                            listShowUser.Add(i);
                        }
                    }

                    // Sorting the indices lets the gap pass below compare neighbours in display
                    // order.
                    listShowUser.Sort();

                    //Add line for empty space in listview
                    foreach (var line in emptyLineTranformList)
                    {
                        // Gap lines are moved to the end and hidden each pass before being placed
                        // again.
                        line.transform.SetAsLastSibling();
                        line.SetActive(false);
                    }
                }

                //Show items in listview
                index = 0;
                foreach (var item in playerItems)
                {
                    if (RoomManager.mode == 5)
                    {
                        item.gameObject.SetActive(true);
                    }
                    else if (currentPlayer == null)
                    {
                        // Without a selection only new_rank 0 to 29 are shown.
                        var show = (item.new_rank < 0 ||
                                    (item.new_rank > (29) /*Show only top 30 users*/)
                        );
                        item.gameObject.SetActive(!show);
                    }
                    else
                    {
                        if (!item.player.isLocalPlayer)
                        {
                            var show = !listShowUser.Contains(index);
                            item.gameObject.SetActive(!show);
                        }
                    }

                    // Each row animates to its position in the sorted list, whether shown or
                    // hidden.
                    item.ChangePositionWithAnimation(index++);
                }

                //Show empty line for gap number between ranking
                if (PlayerManager.Instance.IsShareRideMode)
                {
                    var lineIndex = 0;
                    for (int i = 0; i < listShowUser.Count - 1; i++)
                    {
                        // A jump between consecutive shown indices gets a gap line; with shown
                        // indices 0,1,2,5,6,7,8 a line goes to sibling index 3.
                        if (listShowUser[i + 1] > (listShowUser[i] + 1))
                        {
                            emptyLineTranformList[lineIndex].transform.SetSiblingIndex(i + 1);
                            emptyLineTranformList[lineIndex++].SetActive(true);
                        }
                    }
                }

                yield return new WaitForSeconds(0.25f);

                //Add animation simulate if both row scroll together
                if (currentPlayer != null)
                {
                    // Recentering happens after the first wait so rows have started moving to
                    // their new positions.
                    customScrollRect.CenterOnItem(currentPlayer.GetComponent<RectTransform>());
                }

                yield return new WaitForSeconds(0.25f);
            }
        }
    }

    /// <summary>
    /// Start and continued drags set isDrag and the drag timer; ending a drag resets only the timer
    /// and leaves isDrag as it is.
    /// </summary>
    public void OnListStartDrag()
    {
        isDrag = true;
        timeChangeDrag = 1;
    }

    public void OnListDrag()
    {
        isDrag = true;
        timeChangeDrag = 1;
    }

    public void OnListEndDrag()
    {
        timeChangeDrag = 1;
    }

    IEnumerator ResetDragStatus()
    {
        yield return new WaitForSeconds(0.25f);
    }

    void UpdatePlayerCountText()
    {
        // Shows the row count enlarged with a rich text size tag, followed by a fixed suffix.
        GameController.Instance.PlayerJoin.text = $"<size=30>{this.playerItems.Count}</size> 入";
    }

    /// <summary>
    /// Stopping all coroutines ends the position loop before the panel is deactivated.
    /// </summary>
    public void OnEndCourse(ResultGame resultGame)
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Unsubscribes from whichever event sources still exist at destruction.
    /// </summary>
    void OnDestroy()
    {
        if (PlayerManager.Instance != null)
        {
            PlayerManager.Instance.OnPlayerJoinGame -= AddPlayer;
        }

        if (RoomManager.Instance && RoomManager.Instance.GameRoom != null)
        {
            RoomManager.Instance.GameRoom.OnPublisherRemovePlayer -= RemovePlayer;
            RoomManager.Instance.GameRoom.OnPublisherFinishGame -= OnEndCourse;
        }
    }

    /// <summary>
    /// Assigns shuffled ranks and animates each row to its current list index.
    /// </summary>
    public void TestChangePlayerPosition()
    {
        RandomRank();
        var index = 0;
        foreach (var item in playerItems)
        {
            item.ChangePositionWithAnimation(index++);
        }
    }

    /// <summary>
    /// Random rank
    /// </summary>
    void RandomRank()
    {
        if (ranks1.Count > 0)
        {
            RandomRank(ranks1, ranks2);
            for (var i = 0; i < ranks1.Count; i++)
            {
                playerItems[i].new_rank = ranks2[i];
            }
        }
        else
        {
            RandomRank(ranks2, ranks1);
            for (var i = 0; i < ranks1.Count; i++)
            {
                playerItems[i].new_rank = ranks1[i];
            }
        }
    }

    /// <summary>
    /// The count is taken before the loop because the source shrinks each step; removal by value
    /// works because the values are unique, and the log shows the drawn order.
    /// </summary>
    void RandomRank(List<int> ranks1, List<int> ranks2)
    {
        var count = ranks1.Count;
        var a = "";
        for (var i = 0; i < count; i++)
        {
            int index = UnityEngine.Random.Range(0, ranks1.Count);
            var pos = ranks1[index];
            ranks2.Add(pos);
            ranks1.Remove(pos);
            a = a + pos + " ";
        }

        Debug.Log(a);
    }
}

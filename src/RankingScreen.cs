/*
 * Shows the ranking list and the local player's own row. Each time the screen is enabled, it loads
 * the score list and the player's rank level in parallel. It then fills the own row with the rank
 * image, a top-three badge and the avatar, pads the list with blank rows up to 50, and hands it to
 * the scroll view. Clicking a filled row swaps the main panel for a player-info panel and fetches
 * that player by ID.
 */
using System;
using System.Linq;
using UniRx.Async;
using Networking;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class RankingScreen : MonoBehaviour {
    /// <summary>
    /// Filled by LoadRankingScoreList; read only after the WhenAll in OnEnable completes.
    /// </summary>
    private PlayerScore[] players;

    [SerializeField] private UIScrollBase _scroll;
    [SerializeField] private RankingItem _myRankInfo;
    [SerializeField] private GameObject  mainPanel;
    [SerializeField] private PlayerInforSR _playerInfo;
    [SerializeField] private GameObject loading;
    [Inject] private readonly UserRankLevelResolver userRankLevelResolver;
    [Inject] private readonly RemoteResourceResolver remoteResourceResolver;

    private async void OnEnable() {
        loading.SetActive(true);
        // The loading overlay stays up until the list has been built at the end of this method.
        await UniTask.WhenAll(LoadRankingScoreList(), userRankLevelResolver.Load());

        if (userRankLevelResolver.PlayerRankLevel != null) {
            _myRankInfo.Load(RuntimeData.user.info.nickname, userRankLevelResolver.PlayerRankLevel);
            // Only positions 1 to 3 get an index badge; other positions clear it.
            if (userRankLevelResolver.PlayerRankLevel.Position >= 1 && userRankLevelResolver.PlayerRankLevel.Position <= 3) {
                _myRankInfo.SetRankIndex(userRankLevelResolver.GetRankIndexSprite(userRankLevelResolver.PlayerRankLevel.Position));
            } else {
                _myRankInfo.SetRankIndex(null);
            }

            userRankLevelResolver.RankReactiveProperty.Subscribe(icon => {
                _myRankInfo.SetRankImage(icon);
            });

            remoteResourceResolver.AvatarIconProperty.Subscribe(icon =>
            {
                if (icon != null)
                {
                    _myRankInfo.SetAvatar(icon);
                }
            });
        }

        else {
            _myRankInfo.Load(RuntimeData.user.info.nickname, (PlayerRankLevel)null);
            _myRankInfo.SetRankIndex(null);
            _myRankInfo.SetRankImage(null);
            remoteResourceResolver.AvatarIconProperty.Subscribe(icon =>
            {
                if (icon != null)
                {
                    _myRankInfo.SetAvatar(icon);
                }
            });
        }

        _scroll.OnCreateOneItem = OnCreatItem;
        _scroll.OnClickOneItem = OnClickRecordItem;

        var listData = players.Select(x => new RankingDataItem(x)).OrderBy(o => o.data.position.Value).ToList();
        // Takes the Position of the last row after sorting; for example, 42 players at positions 1
        // to 42 add 8 blanks, giving 50 rows.
        int minRank = listData.Count > 0 ? listData.LastOrDefault().data.Position : 0;
        
        //Add ranking blank item if items < 50. Max = 50
        for (int i = minRank;  i < 50; i++)
        {
            listData.Add(new RankingDataItem());
        }
        
        _scroll.Initialize(listData.ToList<ItemDataBase>());
        loading.SetActive(false);
    }

    /// <summary>
    /// Filled rows get their rank sprite and, for the top three, a badge; blank padding rows load
    /// null data.
    /// </summary>
    private void OnCreatItem(UIScrollItemBase item) {
        var curItem = item as RankingItem;
        var data = (item.CurrentData as RankingDataItem).data;
        
        if (data != null)
        {
            curItem.Load(data, userRankLevelResolver.GetRankSprite(data.RankId));
            if (data.position.Value >= 1 && data.position.Value <= 3)
            {
                curItem.SetRankIndex(userRankLevelResolver.GetRankIndexSprite(data.position.Value));
            }
            else
            {
                curItem.SetRankIndex(null);
            }
        }
        else
        {
            curItem.Load(data, null);
        }

    }

    /// <summary>
    /// Clicks on blank rows do nothing. The back listener is replaced on each click so handlers
    /// don't stack, and the row's avatar is shown before the fetch returns.
    /// </summary>
    private void OnClickRecordItem(int index) {
        Debug.Log($"Click Item {index}");

        var playerScore = (_scroll.ListItems[index].CurrentData as RankingDataItem).data;

        if (playerScore != null) {
            mainPanel.SetActive(false);
            _playerInfo.gameObject.SetActive(true);
            _playerInfo.btnBack.onClick.RemoveAllListeners();
            _playerInfo.btnBack.onClick.AddListener(() =>
            {
                _playerInfo.gameObject.SetActive(false);
                mainPanel.SetActive(true);
            });

            GetPlayerInfor(playerScore.playerId).Forget();
            _playerInfo.SetImageAvatar((_scroll.ListItems[index] as RankingItem).AvatarSprite);
        }
    }

    /// <summary>
    /// Shows the overlay during the lookup; a null result leaves the panel's previous details in
    /// place.
    /// </summary>
    private async UniTask GetPlayerInfor(int hostId)
    {
        loading.SetActive(true);
        var userInfo = await Api.User.SearchPlayerById(hostId);
        loading.SetActive(false);
        if (userInfo != null)
        {
            _playerInfo.SetInforPlayer(userInfo);
        }
    }

    private async UniTask LoadRankingScoreList() {
        var ssd = await Api.RankLevel.GetPlayerRankingScoreList();
        players = ssd;
    }
}

/// <summary>
/// Row data for the ranking scroll; data stays null for the blank padding rows made with the
/// parameterless constructor.
/// </summary>
public class RankingDataItem : ItemDataBase {
    public PlayerScore data;

    public RankingDataItem(PlayerScore playerScore) {
        data = playerScore;
    }

    public RankingDataItem() { }
}

using Cysharp.Threading.Tasks;
using UnityEngine;
using static Networking.Api;

/// <summary>
/// Handles navigation from the player detail screen to other screens through the ScreenManager
/// singleton, and gates the ranking screen on fetched ranking data. Home, friend and check-data
/// navigation also hide this screen; profile and garage open on top of it.
/// </summary>
public class PlayerDetailScreen : MonoBehaviour
{
    PlayerScore[] players;

    public void OpenProfile()
    {
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenProfileScreen(true);
    }

    public void OpenGarage()
    {
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenGarageScreen(true);
    }

    public void OpenHome()
    {
        gameObject.SetActive(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenHomeScreen(true);
    }

    public void OpenFriend()
    {
        gameObject.SetActive(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenFriendScreen(true);
    }

    public void OpenCheckData()
    {
        gameObject.SetActive(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenCheckDataScreen(true);
    }


    /// <summary>
    /// Fetches the ranking list first, then opens the ranking screen only if at least one player
    /// has a non-zero RankId; otherwise a popup reports that ranking is unavailable.
    /// </summary>
    public async void OpenRanking()
    {
        bool noUserRank = true;
        await GetRankingList();
        foreach (var player in players)
        {
            if (player.RankId != 0)
            {
                noUserRank = false;
                break;
            }
        }
        if (!noUserRank)
        {
            SingletonMonoBehaviour<ScreenManager>.Instance.OpenRankingScreen(true);
        }
        else
        {
            var popup = UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK", "ランキングの対象期間外です", null);
            popup.SetTitle("ランキング");
        }
    }

    private async UniTask GetRankingList()
    {
        // The fetched array replaces the players field that OpenRanking reads once the await
        // finishes.
        PlayerScore[] players = await Networking.Api.RankLevel.GetPlayerRankingScoreList();
        this.players = players;
    }
}

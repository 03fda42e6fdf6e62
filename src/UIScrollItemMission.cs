/*
 * Binds one mission to a scroll row and runs its reward claim. SetDataMissionDaily fills in
 * progress, reward and button state from the mission status. Clicking a claimable row runs
 * ClaimReward, which posts the claim through RequestServerPoint. On success, that call refreshes
 * the MissionScreen, user info and mission list, then marks the row finished and hides it.
 * hasPress blocks a second claim while one is running.
 */
using System;
using WELVOVEX;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

public class UIScrollItemMission : UIScrollItemBase
{
    [SerializeField] private Text nameMission;
    [SerializeField] private Slider slide;
    [SerializeField] public Text point;
    [SerializeField] private Text currentValue;
    public Button btnClaimPrize;
    public Button btnInProgress;
    [SerializeField] private Image rewardThumb;

    public MissionPlayer _missionInfo = new MissionPlayer();
    private MasterStoreReward _masterStoreReward;
    public MasterStoreReward MasterStoreReward => _masterStoreReward;

    private bool hasPress = false;

    public void SetDataMissionDaily(MissionPlayer player, Sprite rewardSprite, MasterStoreReward masterStoreReward)
    {
        _missionInfo = player;
        _masterStoreReward = masterStoreReward;

        if (rewardThumb != null && rewardSprite != null)
        {
            rewardThumb.sprite = rewardSprite;
        }

        // Progress is a fraction: 3 of 5 gives 0.6, which is shown as 60, and a zero condition
        // shows 0 instead of dividing by zero.
        if (player.completeCondition != 0)
        {
            slide.value = (float)player.progress / player.completeCondition;
        }
        else 
        {
            slide.value = 0;
        }

        currentValue.text = (slide.value * 100).ToString("N0");
        // Red marks a full bar.
        if(slide.value == 1)
        {
            currentValue.color = Color.red;
        } else
        {
            currentValue.color = Color.black;
        }


        nameMission.text = player.content;
        point.text = player.reward.ToString("N0");
        // UNCOMPLETED rows show the in-progress button and COMPLETED rows get a live claim button;
        // any other status leaves the claim button visible but disabled.
        if (string.Compare(player.status, MissionStatus.UNCOMPLETED) != 0)
        {
            if (player.status == MissionStatus.COMPLETED)
            {
                btnClaimPrize.interactable = true;
                btnClaimPrize.onClick.AddListener(() => { ClaimReward().Forget();  });
            }
            else
            {
                btnClaimPrize.interactable = false;
            }
        }
        else
        {
            btnClaimPrize.gameObject.SetActive(false);
            btnInProgress.gameObject.SetActive(true);
        }

        // Finished missions show the done label, and the row is hidden.
        if (string.Compare(player.status, MissionStatus.FINISHED) == 0)
        {
            btnClaimPrize.gameObject.SetActive(true);
            btnInProgress.gameObject.SetActive(false);
            btnClaimPrize.GetComponentInChildren<Text>(true).text = "済み";
            btnClaimPrize.interactable = false;

            gameObject.SetActive(false);
        }
    }

    private async UniTask ClaimReward()
    {
        if (!hasPress)
        {
            hasPress = true;
            // Local update point
            if (_masterStoreReward.Type == 0)
            {
                FindObjectOfType<TemplateScreen>().localUpdatePoint(_missionInfo.reward);
            }

            // Request update point
            await RequestServerPoint();

            FindObjectOfType<TemplateScreen>().updateData();

            hasPress = false;
        }
    }

    public async UniTask RequestServerPoint(Action callback = null)
    {
        (var result, var message) = await Networking.Api.Mission.PostClaimMissionReward(_missionInfo.missionPlayerId);
        Debug.Log($"PostClaimMissionReward result: {result} - message: {message}");

        if (result)
        {
            // Misson Screen
            btnClaimPrize.gameObject.SetActive(false);

            // Also cleared in ClaimReward after this call returns.
            hasPress = false;
            var screen = this.GetComponentInParent<MissionScreen>();
            screen.UpdatePoint();
            screen.ShowPointNotify(point.text, rewardThumb.sprite);

            await Networking.Api.User.GetUserInfo();
            // Reloads the mission list after the claim, before this row is marked finished.
            RuntimeData.dailyPlayerMissions = await Networking.Api.Mission.GetPlayerMission();
            DeleteMission();
            screen.UpdateNewStatus();
            screen.UpdateMissionNumberText();
        }

        // The callback runs whether or not the claim succeeded.
        callback?.Invoke();
    }

    public void DeleteMission()
    {
        // Marking the local copy FINISHED and hiding the row matches what SetDataMissionDaily does
        // for a finished mission.
        _missionInfo.status = MissionStatus.FINISHED;
        gameObject.SetActive(false);
        btnClaimPrize.gameObject.SetActive(true);
        btnClaimPrize.GetComponentInChildren<Text>(true).text = "済み";
        btnClaimPrize.interactable = false;
    }
}

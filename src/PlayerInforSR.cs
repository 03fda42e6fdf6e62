using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's profile card, opened from the share-ride lobby's player list and from the ranking:
/// nickname, title, introduction, the ride totals and the avatar already shown in the row.
/// </summary>
public class PlayerInforSR : MonoBehaviour
{
    public Button btnBack;

    [SerializeField] private Image imgAvatar;
    [SerializeField] private Text txtNickname;
    [SerializeField] private Text txtTitle;
    [SerializeField] private Text txtIntroduction;
    [SerializeField] private Text txtTotalDistance;
    [SerializeField] private Text txtTotalTime;
    [SerializeField] private Text txtTotalCalories;

    public void SetImageAvatar(Sprite avatar)
    {
        imgAvatar.sprite = avatar;
    }

    /// <summary>
    /// A null player leaves the card as it was.
    /// </summary>
    public void SetInforPlayer(UserInfo player)
    {
        if (player == null)
        {
            return;
        }

        txtNickname.text = player.nickname ?? "";
        txtTitle.text = player.title ?? "";
        txtIntroduction.text = player.introduction ?? "";
        // totalDistance is in metres and totalTime in milliseconds.
        txtTotalDistance.text = $"{player.totalDistance / 1000f:0.0}km";
        txtTotalTime.text = MyUtils.ConvertSecoundToTime((int)(player.totalTime / 1000), true);
        txtTotalCalories.text = $"{player.totalCalories:0}kcal";
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Another rider's card, opened from the leaderboard and from a share ride's player list: nickname,
/// title, introduction, totals and avatar. The opener sets what btnBack does.
/// </summary>
public class PlayerInforSR : MonoBehaviour
{
    [SerializeField] public Button btnBack;
    [SerializeField] private Image imgAvatar;
    [SerializeField] private Text txtNickname;
    [SerializeField] private Text txtTitle;
    [SerializeField] private Text txtIntroduction;
    [SerializeField] private Text txtDistance;
    [SerializeField] private Text txtCalories;

    /// <summary>The avatar comes from the row that was clicked, so it is not fetched again.</summary>
    public void SetImageAvatar(Sprite avatar)
    {
        imgAvatar.sprite = avatar;
    }

    /// <summary>
    /// Totals come in metres and calories as the server keeps them: 12345 m shows as "12.35 km".
    /// </summary>
    public void SetInforPlayer(UserInfo info)
    {
        if (info == null)
        {
            return;
        }
        txtNickname.text = info.nickname;
        txtTitle.text = info.title;
        txtIntroduction.text = info.introduction;
        txtDistance.text = (info.totalDistance / 1000f).ToString("N2") + " km";
        txtCalories.text = info.totalCalories.ToString("N1") + " kcal";
    }
}

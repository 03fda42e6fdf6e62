using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The header over the home screens: the title of the screen shown, the user's nickname and
/// points, the unread mail count, and the back and home buttons, which both return to the home
/// screen.
/// </summary>
public class TemplateScreen : MonoBehaviour
{
    [SerializeField] private GameObject topMenu;
    [SerializeField] private Text txtTitle;
    [SerializeField] private Text txtNickname;
    [SerializeField] private Text txtPoint;
    [SerializeField] private GameObject mailBadge;
    [SerializeField] private Text txtMailCount;
    [SerializeField] private Button btnBack;
    [SerializeField] public Button btnHome;

    private int point;

    private void Start()
    {
        btnBack.onClick.AddListener(BackToHome);
        btnHome.onClick.AddListener(BackToHome);
        updateData();
    }

    private void BackToHome()
    {
        var screenManager = ScreenManager.Instance;
        if (screenManager != null)
        {
            screenManager.OpenHomeScreen(true);
        }
    }

    /// <summary>Shows the top menu with the title of the screen now shown.</summary>
    public void SetupScreen(string title)
    {
        topMenu.SetActive(true);
        txtTitle.text = title;
    }

    public void HideTopMenu()
    {
        topMenu.SetActive(false);
    }

    public void ShowNickname(bool isShow)
    {
        txtNickname.gameObject.SetActive(isShow);
    }

    public void ShowBtnBack(bool isShow)
    {
        btnBack.gameObject.SetActive(isShow);
    }

    /// <summary>Shows the user's nickname and points as the app last received them.</summary>
    public void updateData()
    {
        var user = RuntimeData.user;
        if (user == null || user.info == null)
        {
            return;
        }
        txtNickname.text = user.info.nickname;
        point = user.info.point;
        txtPoint.text = point.ToString("N0");
    }

    /// <summary>Adds points to the shown total before the server has confirmed them.</summary>
    public void localUpdatePoint(int addPoint)
    {
        point += addPoint;
        txtPoint.text = point.ToString("N0");
    }

    /// <summary>Shows the number of unread mails; none hides the badge.</summary>
    public void updateMail(int count)
    {
        mailBadge.SetActive(count > 0);
        txtMailCount.text = count.ToString();
    }
}

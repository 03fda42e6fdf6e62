using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using static Networking.Api;

/// <summary>
/// One mail opened from the mail box: its title, sender and text, and the button that receives the
/// points it carries. The panel shows while a mail is open; the object itself stays active so that the
/// mail screen finds this control.
/// </summary>
public class MailDetailControl : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private Text txtTitle;
    [SerializeField] private Text txtSender;
    [SerializeField] private Text txtContent;
    [SerializeField] private Text txtPoint;
    [SerializeField] private Button btnReceive;
    [SerializeField] private Button btnClose;

    private int mailId;
    private int page;

    private void Start()
    {
        btnReceive.onClick.AddListener(() => ReceivePoint().Forget());
        btnClose.onClick.AddListener(() => panel.SetActive(false));
    }

    public void SetMailContent(string title, string sender, string content, int id, bool isReceived, int page, int pointNumber)
    {
        mailId = id;
        this.page = page;
        txtTitle.text = title;
        txtSender.text = "送信者：" + sender;
        txtContent.text = content;
        txtPoint.text = pointNumber > 0 ? pointNumber.ToString("N0") + " Point" : string.Empty;
        // Points are received once; a mail without points has nothing to receive.
        btnReceive.gameObject.SetActive(pointNumber > 0 && !isReceived);
        panel.SetActive(true);
    }

    private async UniTask ReceivePoint()
    {
        var success = await User.PutMailInfo(new PutMailRequest.PutObject { ReadOnly = false }, mailId);
        if (!success)
        {
            return;
        }

        btnReceive.gameObject.SetActive(false);
        await User.GetUserInfo();
        FindObjectOfType<TemplateScreen>()?.updateData();
        var mailScreen = GetComponentInParent<MailScreen>();
        if (mailScreen != null)
        {
            mailScreen.page = page;
            await mailScreen.GetMail();
        }
    }
}

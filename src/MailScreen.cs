/*
 * Shows a paged mailbox, fills a scroll list with mails and opens a detail panel when a mail is
 * clicked. Start connects the scroll callbacks and the receive-all button, and OnEnable loads the
 * current page. GetMail asks the server for up to 30 mails at the offset in page and stores them
 * in RuntimeData.mails. It then copies them into mails, reports the unread count to
 * TemplateScreen, and CreateData rebuilds the rows and paging controls. Reading a mail or
 * receiving points sends one PutMailInfo request per mail, then fetches the page again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx.Async;
using static Networking.Api;
using System.Linq;
using UnityEngine.UI;

public class MailScreen : MonoBehaviour
{
    [SerializeField]
    protected UIScrollBase scroll;

    [SerializeField]
    private GameObject MailDetail;

    [SerializeField]
    private Text PageText;

    /// <summary>
    /// Local copy of the current page that list rows index into; GetMail replaces it on each fetch.
    /// </summary>
    public List<Mail> mails = new List<Mail>();

    [SerializeField]
    private Button btnReceiveAll;

    [SerializeField]
    private Button Next;

    [SerializeField]
    private Button Prev;

    [SerializeField]
    private Text textNext;

    [SerializeField]
    private Text textPrev;

    [SerializeField]
    private Text NotiText;

    [SerializeField]
    private GameObject NotiPanel;

    [SerializeField]
    private GameObject loadScreen;

    public int totalMail;
    /// <summary>
    /// Offset into the server's mail list, not a page number; it moves in steps of 30, so page 30
    /// shows the 31st to 60th mails.
    /// </summary>
    public int page = 0;

    private void Start()
    {
        scroll.OnClickOneItem = OnClickItem;
        scroll.OnCreateOneItem = CreateOneItem;

        btnReceiveAll.onClick.AddListener(() =>
        {
            readAllMain().Forget();
        });
    }

    private void OnEnable()
    {
        GetMail().Forget();
    }

    /// <summary>
    /// Walks every mail in order and awaits each request. An unread mail is sent with ReadOnly
    /// false only when it has unreceived points (point 1, pointReceiptStatus 0), and otherwise with
    /// ReadOnly true. A read mail is sent only when it has unreceived points. For example, an
    /// unread 5-point mail and a read 3-point mail give two ReadOnly false requests and a total of
    /// 8.
    /// </summary>
    public virtual async UniTask readAllMain()
    {
        loadScreen.SetActive(true);
        bool isReadOnly = true;
        int point = 0;

        foreach (Mail item in mails)
        {
            if (item.status == 0)
            {
                isReadOnly = true;
                if (item.point == 1)
                {
                    if (item.pointReceiptStatus == 0)
                    {
                        point += item.pointNumber;
                        isReadOnly = false;
                    }
                }
                else
                {
                    isReadOnly = true;
                }

                await sendMailFeedback(isReadOnly, item.id);
            }
            else
            {
                if (item.point == 1 && item.pointReceiptStatus == 0)
                {
                    point += item.pointNumber;
                    isReadOnly = false;
                    await sendMailFeedback(isReadOnly, item.id);
                }
            }
        }

        // The notice appears for two seconds and only when some points were collected;
        // TemplateScreen is looked up without a null check here.
        if (point > 0)
        {
            NotiText.text = $"{point}Pointが受け取りました";
            NotiPanel.SetActive(true);
            GameObject.FindObjectOfType<TemplateScreen>().updateData();
            await UniTask.Delay(TimeSpan.FromMilliseconds(2000));
            NotiPanel.SetActive(false);
        }

        // Fetches again so statuses and the unread count match the server before the load screen
        // is hidden.
        await GetMail();
        loadScreen.SetActive(false);
    }

    protected virtual void CreateOneItem(UIScrollItemBase item)
    {
        UIItemListMail mailItem = (UIItemListMail)item;

        var index = mailItem.MyIndex;

        string localtime = DateTimeChecker(mails[index].emailDate);

        mailItem.SetupMail(mails[index].title, localtime, mails[index].status == 0 ? false : true);
    }
    /// <summary>
    /// Compares only calendar dates, with the time removed, of the WorldTimeAPI time and the parsed
    /// mail date. On the same day it returns two-digit hour and minute, for example 9:05 gives
    /// "09:05". Otherwise it returns month and day with 月 and 日, for example 3 July gives "07月03日".
    /// DateTime.Parse throws on a string it cannot read.
    /// </summary>
    private string DateTimeChecker(string date)
    {
        string formattedDatetime = null;

        var todayTime = WorldTimeAPI.Instance.GetCurrentDateTime();
        var mailTime = DateTime.Parse(date);

        var todayTddd = new DateTime(todayTime.Year, todayTime.Month, todayTime.Day);
        var mailTddd = new DateTime(mailTime.Year, mailTime.Month, mailTime.Day);

        int result = DateTime.Compare(todayTddd, mailTddd);

        if (result == 0)
        {
            string h = mailTime.Hour >= 10 ? mailTime.Hour.ToString() : "0" + mailTime.Hour.ToString();
            string m = mailTime.Minute < 10 ? "0" + mailTime.Minute.ToString() : mailTime.Minute.ToString();
            formattedDatetime = h + ":" + m;
        }
        else
        {
            string m = mailTime.Month >= 10 ? mailTime.Month.ToString() : "0" + mailTime.Month.ToString();
            string d = mailTime.Day < 10 ? "0" + mailTime.Day.ToString() : mailTime.Day.ToString();
            formattedDatetime = m + "月" + d + "日";
        }

        return formattedDatetime;
    }

    /// <summary>
    /// An unread mail gets a read-only request here and another through readMail after the panel
    /// opens. The panel receives whether points were already received and the current page offset.
    /// </summary>
    protected virtual void OnClickItem(int index)
    {
        if (mails[index].status == 0)
        {
            sendMailFeedback(true, mails[index].id).Forget();
        }

        MailDetail.GetComponentInChildren<MailDetailControl>().SetMailContent(mails[index].title, mails[index].senderName, mails[index].content, mails[index].id, mails[index].pointReceiptStatus == 0 ? false : true, page, mails[index].pointNumber);
        MailDetail.SetActive(true);

        if (mails[index].status == 0)
        {
            readMail(mails[index].id).Forget();
        }
    }

    
    
    /// <summary>
    /// Waits for the request before fetching, so the refreshed list already shows the mail as read.
    /// </summary>
    private async UniTask readMail(int mailid)
    {
        await sendMailFeedback(true, mailid);
        await GetMail();
    }

    /// <summary>
    /// The parameter named index carries a mail id. On success it reloads RuntimeData.mails for the
    /// current offset but leaves mails unchanged.
    /// </summary>
    protected virtual async UniTask sendMailFeedback(bool isReadOnly, int index)
    {
        if(await User.PutMailInfo(new PutMailRequest.PutObject()
        {
            ReadOnly = isReadOnly
        }, index))
        {
            RuntimeData.mails = await User.GetMailInfo(30, page);
        }
    }

    /// <summary>
    /// Moving forward needs a full page of 30 rows. Moving back stops at zero, so from page 30 it
    /// goes to 0, and from 0 it returns without fetching.
    /// </summary>
    public void changepage(bool isFoward)
    {
        if (isFoward)
        {
            if(mails.Count < 30)
            {
                return;
            }
            page += 30;
        }
        else
        {
            if(page - 30 < 0)
            {
                return;
            }
            page -= 30;
        }

        GetMail().Forget();
    }

    public virtual async UniTask GetMail()
    {
        RuntimeData.mails = await User.GetMailInfo(30, page);
        int totalMailTMP = await User.GetNumberOfMail();
        totalMail = totalMailTMP;
        // With no response the list becomes empty and CountUnread is skipped, so the badge keeps
        // its old value.
        if (RuntimeData.mails == null)
        {
             mails = new List<Mail>();
        }
        else
        {
            mails = new List<Mail>(RuntimeData.mails);
            CountUnread();
        }
        CreateData();
    }

    private void CountUnread()
    {
        int count = 0;
        foreach (Mail item in mails)
        {
            if (item.status == 0)
            {
                count++;
            }
        }
        GameObject.FindObjectOfType<TemplateScreen>()?.updateMail(count);
    }

    private void CreateData()
    {
        // With page 30, 25 mails and totalMail 55 this shows "31-55/55行".
        PageText.text = $"{page + 1}-{page + mails.Count}/{totalMail}行";

        // Up to 30 mails in total disables both buttons. The first offset enables only Next, and
        // an offset whose rows reach totalMail enables only Prev.
        if (totalMail <= 30)
        {
            Prev.interactable = false;
            textPrev.enabled = false;
            Next.interactable = false;
            textNext.enabled = false;
        }
        else
        {
            if (page <= 0)
            {
                Prev.interactable = false;
                textPrev.enabled = false;
                Next.interactable = true;
                textNext.enabled = true;
            }
            else
            {
                if (page + mails.Count >= totalMail && page > 0)
                {
                    Next.interactable = false;
                    textNext.enabled = false;
                    Prev.interactable = true;
                    textPrev.enabled = true;
                }
                else
                {
                    Prev.interactable = true;
                    textPrev.enabled = true;
                    Next.interactable = true;
                    textNext.enabled = true;
                }
            }
        }

        // Old rows are destroyed and cleared before Initialize builds new ones. The data entries
        // are empty placeholders, one per mail, and CreateOneItem fills each row from mails by its
        // index.
        foreach (UIItemListMail userItem in scroll.ListItems)
        {
            Destroy(userItem.gameObject);
        }
        scroll.ListItems.Clear();

        Debug.Log("MailInitData");
        var datas = new List<ItemDataBase>();
        foreach (Mail item in mails)
        {
            datas.Add(new ItemDataBase());
        }
        scroll.Initialize(datas);
    }

    public void OnBackClick()
    {
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenMailboxScreen(false);
    }

    /// <summary>
    /// Recounts unread mails on close so the badge reflects the last loaded page.
    /// </summary>
    private void OnDisable()
    {
        CountUnread();
    }
}

/*
 * Fills one calendar detail cell, either with an event's date, name, start time and reservation
 * state or with a no-event message, and points its detail button at that day so the check-data
 * screen opens on it.
 */
using RBLib;
using UnityEngine;
using UnityEngine.UI;

public class DetailCalendarController : MonoBehaviour
{
    [SerializeField]
    private Text txtDate;

    [SerializeField]
    private Text txtContent;

    [SerializeField]
    private UnityEngine.UI.Button btnDataDetail;

    [SerializeField]
    private UnityEngine.UI.Text txtNoContent;

    public void Setup(Course info)
    {
        txtContent.SetActive(true);
        txtNoContent.SetActive(false);
        txtDate.text = info.year.ToString() + "年" + info.month.ToString() + "月" + info.day.ToString() + "日";
        // Content is appended with +=, so ClearText must run between calls or earlier events stay
        // listed; startDate is split at 'T' and the time part is cut to five characters, so
        // 09:30:00 shows as 09:30.
        txtContent.text += "イベント名前: " + info.name + "\n   ○ 開催日時: " + info.startDate.Split('T')[0] + "   " + info.startDate.Split('T')[1].Substring(0, 5) + "\n";
        bool isRegistered = false;
        foreach (Course id in RuntimeData.registeredEvents)
        {
            if (info.id == id.id)
            {
                isRegistered = true;
                break;
            }
        }
        txtContent.text += isRegistered ? "   ○ 予約: 予約済み\n" : "   ○ 予約: 未予約\n";

        var tmpDate = new System.DateTime(info.year, info.month, info.day);
        // Removing the old listeners first keeps a reused cell from opening several dates on one
        // click.
        btnDataDetail.onClick.RemoveAllListeners();
        btnDataDetail.onClick.AddListener(() => OpenDetailData(tmpDate));
    }

    public void SetupNoEvent(Vector3 info)
    {
        txtContent.SetActive(false);
        txtNoContent.SetActive(true);
        // The Vector3 carries the day in x, the month in y and the year in z; the floats are cast
        // to int for the DateTime.
        txtDate.text = info.z.ToString() + "年" + info.y.ToString() + "月" + info.x.ToString() + "日";
        txtNoContent.text = "イベントがありません";

        var tmpDate = new System.DateTime((int)info.z, (int)info.y, (int)info.x);
        btnDataDetail.onClick.RemoveAllListeners();
        btnDataDetail.onClick.AddListener(() => OpenDetailData(tmpDate));
    }

    public void ClearText()
    {
        txtDate.text = "";
        txtContent.text = "";
    }

    private void OpenDetailData(System.DateTime date)
    {
        var detailPanel = ScreenManager.Instance.checkDataScreen.GetComponent<DetailDataController>();
        // The date is set on the detail panel before the screen is opened.
        detailPanel.calendarDate = date;
        detailPanel.SetToButtons(false);
        ScreenManager.Instance.OpenCheckDataScreen(true);
    }
}

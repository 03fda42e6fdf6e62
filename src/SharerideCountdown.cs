/*
 * Shows a countdown to the nearest share ride for premium users and a locking button for everyone
 * else. On enable it wires that button to a subscription popup, subscribes to share-ride updates
 * and runs CheckTime, which either shows the lock or fetches the start time asynchronously. Update
 * counts timeToWait down by frame time and hides the countdown button once it reaches zero. Each
 * share-ride update clears the remaining time and repeats the check.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UniRx.Async;
using static Networking.Api;

public class SharerideCountdown : MonoBehaviour
{
    [SerializeField]
    private Text countdownText;
    
    [SerializeField]
    private Button btnCountdown;

    [SerializeField]
    private Button btnShareRideHider;
    
    private TimeSpan span;
    TimeSpan timeToWait;
    float daysToWait;
    float secondsLeft;
    
    private NotificationDetection noti;

    private DateTime sampletime = new DateTime(2023, 09, 18, 13, 00, 00);

    private void OnEnable()
    {
        btnShareRideHider.onClick.RemoveAllListeners();
        btnShareRideHider.onClick.AddListener(UnlockShareRide);
        noti = FindObjectOfType<NotificationDetection>();
        if(noti != null)
        {
            noti.OnSharerideUpdate += OnSharerideUpdate;
        }
        CheckTime();
    }

    void CheckTime()
    {
        if (!RuntimeData.isPremium)
        {
            btnShareRideHider.gameObject.SetActive(true);
        }
        else
        {
            btnShareRideHider.gameObject.SetActive(false);
            // Runs without awaiting. Until it completes, timeToWait keeps its earlier value, which
            // is zero at first, so Update keeps the countdown button hidden.
            GetRemainTime().Forget();
        }
    }

    private void OnDisable()
    {
        if (noti != null)
        {
            noti.OnSharerideUpdate -= OnSharerideUpdate;
        }
    }

    private void OnSharerideUpdate(string course)
    {
        // Zeroing the wait stops the countdown until the refetch sets a new time.
        timeToWait = default(TimeSpan);
        CheckTime();
    }

    private async UniTask GetRemainTime()
    {
        var nearestSR = await Courses.GetNearestShareRide();
        var nearestTime = DateTime.Now;

        if (nearestSR != null && nearestSR.Length > 0)
        {
            // Parses an ISO-8601 UTC string with milliseconds, and RoundtripKind keeps the
            // trailing Z as UTC. Any other format throws. The result is compared with the
            // WorldTimeAPI clock.
            nearestTime = DateTime.ParseExact(nearestSR[0].startAt, "yyyy-MM-ddTHH:mm:ss.fffZ",
                System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
            Debug.Log("nearest time is: " + nearestTime.ToString());
            Debug.Log("now is: " + WorldTimeAPI.Instance.GetCurrentDateTime().ToString());
            btnCountdown.gameObject.SetActive(true);
        }
        else
        {
            if (btnCountdown)
            {
                btnCountdown.gameObject.SetActive(false);
            }
            Debug.Log("nearestSR is NULL");
        }

        // A start time at or before the current API time gives a zero wait, which Update treats as
        // finished.
        if (nearestTime > WorldTimeAPI.Instance.GetCurrentDateTime())
        {
            span = nearestTime - WorldTimeAPI.Instance.GetCurrentDateTime();
            Debug.Log("time span: " + ((float)span.TotalDays).ToString());
            timeToWait = span;
        }
        else
        {
            timeToWait = TimeSpan.Zero;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(Ready())
        {
            OnEnd();
        }
        else
        {
            // Frame time is subtracted every frame with no re-sync to the clock, so any drift
            // builds up until the next fetch.
            timeToWait -= TimeSpan.FromSeconds(Time.deltaTime);

            // The hours field uses TotalHours, so 1 day and 2 hours shows as 26:MM:SS.
            string timeFormat = string.Empty;
            // ここで一時的に一日以上の場合でも時間で表示するように対応
            timeFormat = String.Format("開始まで  {0:00}:{1:00}:{2:00}", (int)timeToWait.TotalHours, timeToWait.Minutes, timeToWait.Seconds);
            countdownText.text = timeFormat;

        }
    }

    private bool Ready()
    {
        // A zero or negative wait counts as ready, so OnEnd runs every frame after that and keeps
        // the button hidden.
        if (timeToWait.TotalSeconds <= 0)
        {
            return true;
        }

        return false;
    }

    private void OnEnd()
    {
        btnCountdown.gameObject.SetActive(false);
    }

    void UnlockShareRide()
    {
        // Confirming buys the first plan in RuntimeData.subscriptionPlans, and the result callback
        // does nothing.
        var popup = UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", "サブスクリプション購入により、全てのコースのライドが可能となります。購入しますか？", () => {
            SingletonMonoBehaviour<IAPManager>.Instance.BuySubscription(RuntimeData.subscriptionPlans[0], (subscriptionId) =>
            {

            });
        });
        popup.SetTitle("課金\u3000¥ 1,000円/月（サブスク）");
    }
}

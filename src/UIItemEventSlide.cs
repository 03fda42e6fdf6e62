/*
 * Fills a slide for the course held in RuntimeData.curentFocusCourse: image, name, reserved
 * players against capacity, a countdown to its start and a register or cancel button. SetupEvent
 * starts two things at once: an unawaited chain that loads the user's registered events and the
 * reserved count and then wires the button, and a coroutine that ticks the countdown. The fields
 * playerCount, isRegistered and countdownEnded are shared between them and decide whether the
 * button is interactable. After each successful register or cancel, the button's label and
 * listener are swapped and the count is fetched again.
 */
using static Networking.Api;
using System.Collections;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

public class UIItemEventSlide : MonoBehaviour
{
    [SerializeField]
    private LoadOnlineImageToCanvas EventImage;
    [SerializeField]
    private GameObject Info;
    [SerializeField]
    private Text PlayerCount;
    [SerializeField]
    private Text TimeRemain;
    [SerializeField]
    private Button btnRegister;
    [SerializeField]
    private Text EventName;

    private int playerCount;
    private bool isRegistered;
    private bool countdownEnded;

    public void SetupEvent()
    {
        EventImage.gameObject.SetActive(true);
        Info.SetActive(true);

        updateRegisteredEvent().Forget();

        EventImage.SetImage(RuntimeData.curentFocusCourse.imageUrl);
        EventName.text = RuntimeData.curentFocusCourse.name;
        StartCoroutine(CountdownTime(RuntimeData.curentFocusCourse.startDate));
    }

    protected virtual async UniTask GetReserved()
    {
        var reservedCount = await Networking.Api.Courses.GetReservedCount(RuntimeData.curentFocusCourse.id);
        playerCount = reservedCount;
        // E.g. 12 reserved out of a capacity of 20 shows " <size=27>12</size>/20人".
        PlayerCount.text = $" <size=27>{playerCount}</size>/{RuntimeData.curentFocusCourse.reservedPlayerNumber}人";
    }

    private void CheckData()
    {
        // Disabled once the countdown has ended or the course is full; e.g. capacity 20 with 20
        // reserved disables it.
        btnRegister.interactable = countdownEnded || playerCount >= RuntimeData.curentFocusCourse.reservedPlayerNumber ? false : true;
    }

    protected virtual async UniTask updateRegisteredEvent()
    {
        var request = await Networking.Api.Event.GetRegisteredEvents();
        // On a null response isRegistered keeps its previous value and
        // RuntimeData.registeredEvents is left as it was.
        if (request != null)
        {
            RuntimeData.registeredEvents = request;
            isRegistered = HasRegistered(request);
        }
        await GetReserved();

        // Only an unregistered user's button goes through the ended-or-full check here; a
        // registered user's button is left as it is.
        if (!isRegistered)
        {
            CheckData();
        }

        btnRegister.GetComponentInChildren<Text>().text = isRegistered == false ? "参加する" : "やめる";
        if (isRegistered)
        {
            btnRegister.onClick.AddListener(() => { CancelRegister().Forget(); });
        }
        else
        {
            btnRegister.onClick.AddListener(() => { RegisterEvent().Forget(); });
        }
    }

    private bool HasRegistered(Course[] infos)
    {
        foreach (var e in infos)
        {
            if (e.id == RuntimeData.curentFocusCourse.id)
                return true;
        }

        return false;
    }

    /// <summary>
    /// The full date and time of both values are compared. E.g. start 15:30:00 and now
    /// 14:10:20 on the same day give 4780 s. A start not later than now skips the loop.
    /// </summary>
    IEnumerator CountdownTime(string Time)
    {
        countdownEnded = false;
        var curentTime = WorldTimeAPI.Instance.GetCurrentDateTime();

        var time = WorldTimeAPI.Instance.ParseDateTime(Time);

        var totalSecond = (int)(time - curentTime).TotalSeconds;

        while (totalSecond > 0)
        {
            // The count is lowered before the one-second wait, so after the first tick a start
            // 4780 s away shows 4779 / 3600 = 1 in hours; the last pass shows 0 seconds.
            var temp = totalSecond--;
            yield return new WaitForSeconds(1f);

            if ((totalSecond / 3600) > 0)
                TimeRemain.text = $" <size=27>{(totalSecond / 3600)}</size>時";
            else if((totalSecond / 60) > 0)
                TimeRemain.text = $" <size=27>{(totalSecond / 60)}</size>分";
            else
                TimeRemain.text = $" <size=27>{(totalSecond)}</size>秒";
        }
        // Reached at once when the start is not later than now, which disables the button right
        // away.
        countdownEnded = true;
        btnRegister.interactable = false;
    }

    private async UniTask RegisterEvent()
    {
        if ((await Networking.Api.Event.RegisterEvent(new PostRegisterCourseRequest.PostObject { CourseId = RuntimeData.curentFocusCourse.id })).Item1)
        {
            btnRegister.GetComponentInChildren<Text>().text = "やめる";
            // Removing all listeners first leaves exactly one handler, so one click can't run both
            // register and cancel.
            btnRegister.onClick.RemoveAllListeners();
            btnRegister.onClick.AddListener(() => { CancelRegister().Forget(); });
            Debug.Log("Register Successfully");

            await GetReserved();
        }
        else
            Debug.Log("Register Failed");
    }

    private async UniTask CancelRegister()
    {
        if ((await Networking.Api.Event.CancelRegisterEvent(new PostRegisterCourseRequest.PostObject { CourseId = RuntimeData.curentFocusCourse.id })).Item1)
        {
            btnRegister.GetComponentInChildren<Text>().text = "参加する";
            btnRegister.onClick.RemoveAllListeners();
            btnRegister.onClick.AddListener(() => { RegisterEvent().Forget(); });
            Debug.Log("Cancel Register Successfully");

            await GetReserved();
        }
        else
            Debug.Log("Cancel Register Failed");
    }

   

}

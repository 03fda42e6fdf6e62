/*
 * Shows one notification toast at a time. The message item drops in with a bounce, stays for 4
 * seconds, then moves up while fading and is hidden.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ToastManager : MonoBehaviour
{
    [SerializeField] Transform messageItem;
    /// <summary>
    /// While this is true, further messages are dropped and not queued.
    /// </summary>
    bool hasNotifyMessage = false;
    [SerializeField] Text debugRoomId;
    [SerializeField] CanvasScaler canvasScaler;
   

    void Init()
    {
        messageItem.gameObject.SetActive(false);
    }

    void OnReceiveMessage(NotifyMessageData messageData)
    {
        ShowMessage(messageData);
    }

    void ShowMessage(NotifyMessageData messageData)
    {
        // The canvas scaler is switched to match height on each call, including for dropped
        // messages.
        canvasScaler.matchWidthOrHeight = 1f;
        if (!hasNotifyMessage)
        {
            hasNotifyMessage = true;
            messageItem.gameObject.SetActive(true);
            messageItem.GetComponentInChildren<Text>().text = messageData.message+"\n"+messageData.mission;
            // The toast falls to y 355 over 0.75 s, then the nested tween rises to y 700 after a 4
            // s delay.
            messageItem.DOLocalMoveY(355, 0.75f).SetEase(Ease.OutBounce).OnComplete(() =>
            {
                // The fade starts when the upward move begins, not when it is scheduled.
                messageItem.DOLocalMoveY(700, 0.75f).SetEase(Ease.InBounce).OnStart(() => {
                    StartCoroutine(FadeController.Instance.ScreenFadeOut(messageItem.gameObject));
                }).OnComplete(() => {
                    // The flag is cleared only after the exit tween completes, which reopens the
                    // toast for the next message.
                    hasNotifyMessage = false;
                    messageItem.gameObject.SetActive(false);
                }).SetDelay(4f);
            });
        }
    }
}

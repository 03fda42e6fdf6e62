/*
 * Scrolls a single line of text sideways when it is wider than its container. Enabling the object,
 * or calling UpdateText, waits one frame, rebuilds the layout, and resets the text position. If
 * the text overflows, it loops a linear slide leftward by the overflow, with pauses before and
 * after. Disabling stops the tween and resets the position. The tween state is held in
 * tweenSequence, target and duration, all recomputed on each check.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Async;

public class TextScrollerController : MonoBehaviour
{
    /// <summary>
    /// The scroll speed is in local units per second.
    /// </summary>
    [SerializeField] private float tweenSpeed = 100;
    [SerializeField] private RectTransform Container;
    [SerializeField] private RectTransform TextContent;

    private Sequence tweenSequence;

    float dif;
    Vector3 target;
    float duration;


    public void UpdateText()
    {
        // If the object is inactive, the SetActive(true) after the check fires OnEnable, which
        // runs the check once more.
        UpdateTextContent().Forget();
    }

    async UniTask UpdateTextContent()
    {
        await ValidText();
        gameObject.SetActive(true);
    }

    private void OnEnable()
    {
        ValidText().Forget();
    }

    private async UniTask ValidText()
    {
        // Waiting a frame lets newly set text and layout settle before their widths are measured.
        await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
        if (TextContent == null || Container == null)
        {
            return;
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(TextContent);
        StopTween();
        var contentRectWidth = TextContent.rect.width;
        var containerRectWidth = Container.rect.width;

        // A fitting text gets no tween; the stop above has already stopped and reset any earlier scroll.
        if (contentRectWidth <= containerRectWidth)
        {
            return;
        }
        // A left pivot and left-edge anchors make the leftward move measure from the text's left
        // side.
        TextContent.pivot = new Vector2(0, 0.5f);
        //set anchor to left and center vertical
        TextContent.anchorMin = new Vector2(0, 0);
        TextContent.anchorMax = new Vector2(0, 1);

        //stop previous
        StopTween();
        dif = contentRectWidth - containerRectWidth;

        // The target is computed after SetTextOrigin has reset x to -containerWidth/2, so each
        // scroll starts from the same place.
        target = new Vector3(TextContent.transform.localPosition.x - dif, TextContent.transform.localPosition.y, TextContent.transform.localPosition.z);
        // For example, content 500 wide in a 300 container gives dif 200, which at speed 100 is a
        // 2 second slide.
        duration = dif / tweenSpeed;
        
        StartTween();


    }

    void StartTween()
    {
        tweenSequence = DOTween.Sequence();
        tweenSequence.AppendInterval(1.5f);
        tweenSequence.Append(TextContent.transform.DOLocalMove(target, duration).SetEase(Ease.Linear));
        tweenSequence.AppendInterval(0.5f);
        // -1 loops forever. Each loop restarts from the origin, giving a 1.5 s pause, the slide,
        // then a 0.5 s pause.
        tweenSequence.SetLoops(-1);
        tweenSequence.Play();
    }

    void StopTween()
    {
        tweenSequence?.Kill();
        SetTextOrigin();
    }

    /// <summary>
    /// Also sets y and z to 0, so any other vertical offset is lost on reset.
    /// </summary>
    void SetTextOrigin()
    {
        //Reset position
        TextContent.transform.localPosition = new Vector3(-Container.rect.width / 2, 0, 0);
        //set position
        LayoutRebuilder.ForceRebuildLayoutImmediate(TextContent);
    }

    private void OnDisable()
    {
        //stop previous
        StopTween();
    }
}

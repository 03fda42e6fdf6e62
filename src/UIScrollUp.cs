/*
 * Toggles a panel between anchored y 0 and ScrollDistance on each button click. The panel slides a
 * fixed step per frame while an arrow icon flips between 0 and -180 degrees.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class UIScrollUp : MonoBehaviour
{
    [SerializeField]
    private float ScrollDistance;
    [SerializeField]
    private float ScrollSpeed;

    [SerializeField]
    private RectTransform ScrollBox;

    [SerializeField]
    private RectTransform ImageArrow;

    [SerializeField]
    private Button ScrollBtn;
    
    bool isShow = true;
    private void Awake()
    {
        ScrollBtn.onClick.AddListener(OnScrollBtnClick);
    }

    private void OnScrollBtnClick()
    {
        Debug.Log("OnScrollBtnClick");
        // Cancels any slide in progress, so two coroutines never pull the box in opposite
        // directions.
        StopAllCoroutines();
        if (isShow)
        {
            ImageArrow.localEulerAngles = Vector3.forward * 0;
            // Scroll reads isShow before the flip below, because a coroutine runs up to its first
            // yield immediately. The first click (isShow true) therefore targets y 0.
            StartCoroutine(Scroll());
        }
        else
        {
            ImageArrow.localEulerAngles = Vector3.forward * -180;
            StartCoroutine(Scroll());
        }
        isShow = !isShow;
    }
    IEnumerator Scroll()
    {
        var Target = isShow ? Vector2.zero : Vector2.up * ScrollDistance;

        while (!Mathf.Approximately(ScrollBox.anchoredPosition.y, Target.y))
        {
            yield return new WaitForEndOfFrame();
            // ScrollSpeed is the per-frame step in anchored units and is not scaled by time.
            ScrollBox.anchoredPosition = Vector2.MoveTowards(ScrollBox.anchoredPosition, Target, ScrollSpeed);
        }
    }
}

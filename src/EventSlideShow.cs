/*
 * A slide show for event courses. It shows a placeholder when there is no data, and when there is
 * more than one item it shows the change controls and advances automatically every DelayTime
 * seconds.
 */
using System.Collections;
using UnityEngine;

public class EventSlideShow : SlideShow
{
    [SerializeField] GameObject PlaceHolder;

    [SerializeField] float DelayTime = 5.0f;

    public override void Init(object[] data)
    {
        PlaceHolder.SetActive(data.Length == 0);
        HideChange(data.Length > 1);
        base.Init(data);
        StartCoroutine(SlideRun(data.Length > 1));
    }

    public override GameObject CreateItem(int index)
    {
        var itemObj = base.CreateItem(index);
        // The global focus course is set to this item's Course before SetupEvent runs, and
        // allItems entries must be Course.
        RuntimeData.curentFocusCourse = (Course) allItems[index];
        itemObj.GetComponent<UIItemEventSlide>().SetupEvent();
        return itemObj;
    }

    IEnumerator SlideRun(bool isRun)
    {
        if (isRun)
        {
            while (true)
            {
                yield return new WaitForSeconds(DelayTime);
                // The index wraps: with three items it runs 0, 1, 2, 0, and so on. The loop never
                // ends on its own.
                if (currentIndex == totalItem - 1)
                {
                    currentIndex = 0;
                }
                else
                {
                    currentIndex++;
                }

                ShowByIndex(currentIndex);
            }
        }
        yield return null;
    }
}

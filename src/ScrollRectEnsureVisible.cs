using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls a vertical list so that an item of its content comes to the middle: the scroll position follows the
/// item's place among the content's active rows (the first row at the top, the last at the bottom).
/// </summary>
public class ScrollRectEnsureVisible : MonoBehaviour
{
    [SerializeField] private ScrollRect scrollRect;

    public void CenterOnItem(RectTransform target)
    {
        var content = scrollRect.content;
        if (target == null || content == null)
        {
            return;
        }
        int index = -1, count = 0;
        for (var i = 0; i < content.childCount; i++)
        {
            var row = content.GetChild(i);
            if (!row.gameObject.activeSelf)
            {
                continue;
            }
            if (row == target || target.IsChildOf(row))
            {
                index = count;
            }
            count++;
        }
        if (index < 0)
        {
            return;
        }
        scrollRect.verticalNormalizedPosition = count > 1 ? 1f - (float)index / (count - 1) : 1f;
    }
}

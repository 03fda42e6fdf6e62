using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A list of rows built from a template. Initialize makes one row per data entry under content,
/// reusing the rows it already has before making new ones; rows left over are hidden and kept for
/// the next call. ListItems holds the rows of the current data in order, so ListItems[i] shows
/// entry i. A click on a row reports its index through OnClickOneItem and the row itself through
/// OnClickOneScrollItem.
/// </summary>
public class UIScrollBase : MonoBehaviour
{
    [SerializeField] protected UIScrollItemBase itemPrefab;
    [SerializeField] protected RectTransform content;
    [SerializeField] protected ScrollRect scrollRect;

    /// <summary>Called for each row after it has its data and index, in index order.</summary>
    public Action<UIScrollItemBase> OnCreateOneItem;
    public Action<int> OnClickOneItem;
    public Action<UIScrollItemBase> OnClickOneScrollItem;
    /// <summary>
    /// When set, a second click on the row clicked last reports its index here instead of through
    /// the click callbacks, and clears the selection.
    /// </summary>
    public Action<int> OnUnSelectItem;

    /// <summary>
    /// While false, each enable clears the search and goes back to the top of the list.
    /// </summary>
    public bool IsIgnoreReset = true;

    public List<UIScrollItemBase> ListItems = new List<UIScrollItemBase>();

    private readonly List<UIScrollItemBase> pool = new List<UIScrollItemBase>();
    private int selectedIndex = -1;

    protected virtual void Awake()
    {
        // A template kept inside the list is not a row of it.
        if (itemPrefab != null && itemPrefab.transform.IsChildOf(transform) && itemPrefab.gameObject.activeSelf)
        {
            itemPrefab.gameObject.SetActive(false);
        }
    }

    protected virtual void OnEnable()
    {
        if (!IsIgnoreReset)
        {
            Search(string.Empty);
            SetScrollPosition(0f);
        }
    }

    protected Transform Content => content != null ? (Transform)content : transform;

    /// <summary>
    /// Shows one row per entry of datas. scrollPosition is where the view starts: 0 is the start
    /// of the list, 1 its end. onCompleted runs once every row has been made.
    /// </summary>
    public virtual void Initialize(List<ItemDataBase> datas, Action onCompleted = null, float scrollPosition = 0f)
    {
        var previous = new List<UIScrollItemBase>(ListItems);
        ListItems.Clear();
        selectedIndex = -1;

        var count = datas != null ? datas.Count : 0;
        for (var i = 0; i < count; i++)
        {
            var item = TakeRow(previous);
            if (item == null)
            {
                break;
            }
            ShowRow(item, datas[i], i);
        }

        foreach (var left in previous)
        {
            Release(left);
        }

        SetScrollPosition(scrollPosition);
        onCompleted?.Invoke();
    }

    /// <summary>Adds one row at the end of the list.</summary>
    public virtual void AddItem(ItemDataBase data)
    {
        var item = TakeRow(null);
        if (item != null)
        {
            ShowRow(item, data, ListItems.Count);
        }
    }

    /// <summary>Hides every row; they are reused by the next Initialize or AddItem.</summary>
    public virtual void HideAll()
    {
        foreach (var item in ListItems)
        {
            Release(item);
        }
        ListItems.Clear();
        selectedIndex = -1;
    }

    /// <summary>
    /// Shows only the rows whose texts contain the given text, ignoring case; an empty text shows
    /// every row again.
    /// </summary>
    public virtual void Search(string text)
    {
        foreach (var item in ListItems)
        {
            if (item == null)
            {
                continue;
            }
            item.gameObject.SetActive(string.IsNullOrEmpty(text) || Matches(item, text));
        }
    }

    private static bool Matches(UIScrollItemBase item, string text)
    {
        foreach (var label in item.GetComponentsInChildren<Text>(true))
        {
            if (label.text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }
        }
        return false;
    }

    private UIScrollItemBase TakeRow(List<UIScrollItemBase> previous)
    {
        // Rows the screen destroyed itself are dropped on the way.
        while (previous != null && previous.Count > 0)
        {
            var item = previous[0];
            previous.RemoveAt(0);
            if (item != null)
            {
                return item;
            }
        }
        while (pool.Count > 0)
        {
            var item = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
            if (item != null)
            {
                return item;
            }
        }
        if (itemPrefab == null)
        {
            Debug.LogError($"{name}: the list has no item template.");
            return null;
        }
        var created = Instantiate(itemPrefab, Content);
        created.name = itemPrefab.name;
        return created;
    }

    private void ShowRow(UIScrollItemBase item, ItemDataBase data, int index)
    {
        item.transform.SetParent(Content, false);
        item.transform.SetSiblingIndex(index);
        item.onClicked = OnRowClicked;
        item.gameObject.SetActive(true);
        ListItems.Add(item);
        item.SetData(data, index);
        OnCreateOneItem?.Invoke(item);
    }

    private void Release(UIScrollItemBase item)
    {
        if (item == null)
        {
            return;
        }
        item.gameObject.SetActive(false);
        if (!pool.Contains(item))
        {
            pool.Add(item);
        }
    }

    private void OnRowClicked(UIScrollItemBase item)
    {
        var index = item.MyIndex;
        if (OnUnSelectItem != null && index == selectedIndex)
        {
            selectedIndex = -1;
            OnUnSelectItem(index);
            return;
        }
        selectedIndex = index;
        OnClickOneItem?.Invoke(index);
        OnClickOneScrollItem?.Invoke(item);
    }

    private void SetScrollPosition(float position)
    {
        if (scrollRect == null)
        {
            return;
        }
        position = Mathf.Clamp01(position);
        // The scroll view counts 1 as its top and 0 as its bottom.
        scrollRect.verticalNormalizedPosition = 1f - position;
        scrollRect.horizontalNormalizedPosition = position;
    }
}

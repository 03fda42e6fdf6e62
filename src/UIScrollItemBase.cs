using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a UIScrollBase list. The list gives it its data and index with SetData; a click on
/// btnClick is reported to the list, which passes the index on to the screen.
/// </summary>
public class UIScrollItemBase : MonoBehaviour
{
    [SerializeField] protected Button btnClick;

    protected int myIndex;

    /// <summary>Set by the list that owns this row; called with the row on each click.</summary>
    internal Action<UIScrollItemBase> onClicked;

    public int MyIndex => myIndex;

    public ItemDataBase CurrentData { get; private set; }

    /// <summary>
    /// Subclasses that define their own Start without calling this one keep the click to
    /// themselves.
    /// </summary>
    protected virtual void Start()
    {
        if (btnClick)
        {
            btnClick.onClick.AddListener(OnClick);
        }
    }

    private void OnClick()
    {
        onClicked?.Invoke(this);
    }

    public virtual void SetData(ItemDataBase data, int index)
    {
        CurrentData = data;
        myIndex = index;
    }

    public virtual void Select()
    {
    }

    public virtual void UnSelect()
    {
    }

    public virtual void SetImage(Sprite imgSprite)
    {
    }

    public virtual void SetHost(string nickname, int iconId, string iconUrl)
    {
    }
}

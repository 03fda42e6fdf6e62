using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UIScrollBase whose rows are laid out in a grid with a fixed number of columns.
/// </summary>
public class UIScrollGrid : UIScrollBase
{
    public void Initialize(List<ItemDataBase> datas, int columnCount)
    {
        var grid = Content.GetComponent<GridLayoutGroup>();
        if (grid != null)
        {
            grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            grid.constraintCount = Mathf.Max(1, columnCount);
        }
        Initialize(datas);
    }
}

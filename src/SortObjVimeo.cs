using System.Collections.Generic;

/// <summary>
/// Orders the rows of an archive category by their index in the category's video list: first to last, or last
/// to first when up is false. A null on either side counts as equal.
/// </summary>
public class SortObjVimeo : IComparer<ItemListVimeo>
{
    public bool up = true;

    public int Compare(ItemListVimeo x, ItemListVimeo y)
    {
        if (x == null || y == null)
        {
            return 0;
        }
        return up ? x.MyIndex.CompareTo(y.MyIndex) : y.MyIndex.CompareTo(x.MyIndex);
    }
}

/*
 * A slide show that passes initialization and item creation straight to SlideShow without change.
 */
using UnityEngine;
using UnityEngine.UI;

public class CalendarSlideShow : SlideShow
{
    public override void Init(object[] data)
    {
        base.Init(data);
    }

    public override GameObject CreateItem(int index)
    {
        return base.CreateItem(index);
    }
}

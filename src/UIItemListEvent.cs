/*
 * Shows an event's name and a star rating of up to five stars in a list row, and swaps the button
 * sprite on selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIItemListEvent : UIScrollItemBase
{
    [SerializeField]
    private Text text;
    [SerializeField]
    private List<GameObject> stars;
    [SerializeField]
    private Sprite imageNormal;

    public void SetButton(string textStr, int star)
    {
        text.text = textStr;
        // Ratings above 5 are capped; e.g. 7 lights stars[0] to stars[4], while 0 or less lights
        // none after all are hidden.
        star = star > 5 ? 5 : star;
        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].SetActive(false);
        }
        if(star > 0)
        {
            for (int i = 1; i <= star; i++)
            {
                stars[i - 1].SetActive(true);
            }
        }
    }

    public override void UnSelect()
    {
        btnClick.image.sprite = imageNormal;
    }

    public override void Select()
    {
        btnClick.image.sprite = btnClick.spriteState.highlightedSprite;
    }
}

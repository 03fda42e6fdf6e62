/*
 * Scroll list item that only displays a reward icon sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemChallengeReward : UIScrollItemBase
{
    public Image icon;
    public void SetIconReward(Sprite iconSprite)
    {
        icon.sprite = iconSprite;
    }
}

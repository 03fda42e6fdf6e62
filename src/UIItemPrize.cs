/*
 * Holds the reward icon and point label for one prize entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemPrize : MonoBehaviour
{
    public Image rewardIcon;
    public Text pointText;
}

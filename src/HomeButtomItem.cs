using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One item of the home scene's bottom bar: its icon and label take the colour that marks it as
/// chosen or not.
/// </summary>
public class HomeButtomItem : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Text label;

    public void SetColor(Color color)
    {
        if (icon)
        {
            icon.color = color;
        }
        if (label)
        {
            label.color = color;
        }
    }
}

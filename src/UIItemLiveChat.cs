using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the live chat: the sender's name with the message, and the sender's icon (the user icon of that id
/// until the sender's own picture has loaded).
/// </summary>
public class UIItemLiveChat : MonoBehaviour
{
    [SerializeField] private Text txtMessage;
    public Image Avatar;

    public void SetupData(string message, float iconId)
    {
        txtMessage.text = message;
        var icons = AssetModels.Instance.UserIconList;
        var index = (int)iconId;
        if (icons != null && index >= 0 && index < icons.Count)
        {
            Avatar.sprite = icons[index];
        }
    }
}

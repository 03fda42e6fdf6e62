using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Colours a player list entry's index text white when the entry is selected and red on
/// deselection, except for the current user's entry, which stays white.
/// </summary>
public class PlayerNewUIButton : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField] Text indexText;
    [SerializeField] UIItemListPlayer uIItemListPlayer;

    public void OnSelect(BaseEventData eventData)
    {
        indexText.color = Color.white;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (!uIItemListPlayer.isCurrentUser)
        {
            indexText.color = Color.red;
        }
    }
}

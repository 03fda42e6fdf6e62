/*
 * Plays the tap sound effect on pointer down for interactable Buttons, any Toggle, and
 * interactable Dropdowns. buttonPressed stays true from pointer down until pointer up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler
{
    public bool buttonPressed;

    public void OnPointerDown(PointerEventData eventData)
    {
        buttonPressed = true;
        Button btn = GetComponent<Button>();
        Toggle toggle = GetComponent<Toggle>();
        Dropdown dropdown = GetComponent<Dropdown>();
        // A Button takes priority. If the Button is present but not interactable, no sound plays
        // and the toggle and dropdown checks are skipped.
        if (btn)
        {
            if (btn.interactable)
            {
                SoundManager.Instance?.Play((int)SeType.TapOk);

                return;
            }
        }
        else
        {
            // Toggles play the sound whether or not they are interactable.
            if (toggle)
            {
                SoundManager.Instance?.Play((int)SeType.TapOk);

                return;
            }

            if (dropdown && dropdown.interactable)
            {
                SoundManager.Instance?.Play((int)SeType.TapOk);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        buttonPressed = false;
    }
}

/*
 * Closes a date picker on left clicks. Pointer enter and exit track whether the cursor is over
 * this object. Each frame while canvasPar is active, a matching click toggles the picker.
 */
using UI.Dates;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


public class ClickOverDateTimePicker : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject canvasPar;
    public DatePicker datePicker;

    private bool onPointerEnter;
    [SerializeField] private bool onBackGround;
    [SerializeField] private List<GameObject> childMenu;

    private void Update()
    {
        if (canvasPar && canvasPar.activeSelf)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // With onBackGround false, a click away from this object closes the picker. With
                // it true, only a click on this object does.
                if ((!onBackGround && !onPointerEnter) || (onBackGround && onPointerEnter))
                {
                    SoundManager.Instance?.Play(Galvivio.Online.EditedByGalvivio.GameConfigs.SeId.Click_Quit);
                    OffMenu();
                }
            }
        }
    }

    private void OnEnable()
    {
    }

    private void OffMenu()
    {
        // The hover flag is cleared before the toggle so the next click starts from "not over".
        onPointerEnter = false;
        datePicker.ToggleDisplay();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        onPointerEnter = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        onPointerEnter = false;

    }
}

/*
 * Closes a menu panel on clicks by combining per-frame mouse polling with the pointer-down event.
 * Enter and exit record hover in onPointerEnter. Update closes on a left click that matches the
 * onBackGround rule, and OnPointerDown closes on a press while no hover is recorded. Closing
 * unselects child menus, resets store and garage state, and fades canvasPar out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class ClickOverGameobject : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler
{
    public GameObject canvasPar;
    public GameObject canvasChil;

    private bool onPointerEnter;
    [SerializeField] private bool onBackGround;
    [SerializeField] private List<GameObject> childMenu;

    private void Update()
    {
        if (canvasPar && canvasPar.activeSelf)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Example: with onBackGround false, clicking anywhere while the cursor is off this
                // object closes the menu.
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
        UnSelect();
        // After closing, the flag becomes the opposite of onBackGround, or false when canvasChil
        // exists.
        onPointerEnter = !onBackGround;
        if (canvasChil)
        {
            canvasChil.SetActive(false);
            onPointerEnter = false;
        }
        StartCoroutine(FadeController.Instance.ScreenFadeOut(canvasPar, true));
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        if (canvasPar)
        {
            // This path only unselects and fades; it neither hides canvasChil nor resets the hover
            // flag.
            if (!onPointerEnter)
            {
                SoundManager.Instance?.Play(Galvivio.Online.EditedByGalvivio.GameConfigs.SeId.Click_Quit);
                UnSelect();
                StartCoroutine(FadeController.Instance.ScreenFadeOut(canvasPar, true));
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        onPointerEnter = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        onPointerEnter = false;

    }
    private void UnSelect()
    {
        // With no child menus, store and garage are not reset either.
        if (childMenu.Count <= 0)
        {
            return;
        }

        StoreScreen store = canvasPar.GetComponent<StoreScreen>();
        if (store)
        {
            store.Dispose();
            store.Unselect();
        }
        GarageScreen garage = canvasPar.GetComponent<GarageScreen>();

        if (garage)
        {
            garage.UpdateChanges();
        }

        foreach (var child in childMenu)
        {
            child.SetActive(false);
        }
    }

}

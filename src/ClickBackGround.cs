/*
 * Closes a menu when its background is pressed. The press plays the quit sound, unselects child
 * menus, hides canvasChil if set, and fades canvasPar out through FadeController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class ClickBackGround : MonoBehaviour, IPointerDownHandler
{
    public GameObject canvasPar;
    public GameObject canvasChil;

    private bool onPointerEnter;
    [SerializeField] private bool onBackGround;
    [SerializeField] private List<GameObject> childMenu;

    private void OffMenu()
    {
        UnSelect();
        onPointerEnter = !onBackGround;
        if (canvasChil)
        {
            canvasChil.SetActive(false);
            onPointerEnter = false;
        }
        // The fade coroutine runs on this component and needs FadeController.Instance to exist.
        StartCoroutine(FadeController.Instance.ScreenFadeOut(canvasPar, true));
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        onPointerEnter = true;
        SoundManager.Instance?.Play(Galvivio.Online.EditedByGalvivio.GameConfigs.SeId.Click_Quit);
        OffMenu();
    }

    private void UnSelect()
    {
        // With an empty childMenu the store and garage components are left untouched.
        if (childMenu.Count <= 0)
        {
            return;
        }

        // Unity's bool conversion is false when a component is absent, so each screen type is
        // handled only if canvasPar carries it.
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

/*
 * Singleton that instantiates popup prefabs under one container and survives scene loads. Prefabs
 * come from Resources/Popup/<name> and are cached by name. Each popup shown gets its yes callback
 * and message, fades in and sets the static _isShowPopup flag, which popups clear when they are
 * destroyed.
 */
using System;

using System.Collections.Generic;
using UnityEngine;

public class UIPopupManager : SingletonMonoBehaviour<UIPopupManager>
{
    [SerializeField] private Transform container;
    public static Transform Container { get => Instance.container; }

    public static bool _isShowPopup = false;

    private Dictionary<string, GameObject> dicPopup = new Dictionary<string, GameObject>();

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    public static T CreatePopupByName<T>(string namePopup, string message, Action OnClickYesCB = null) where T : UIPopupBase
    {
        return Instance.ShowPopup<T>(namePopup, message, OnClickYesCB);
    }

    public static T CreatePopup<T>(string message, Action OnClickYesCB = null) where T : UIPopupBase
    {
        // Allows one default PopupOnlyOK popup at a time: while any popup is open this returns
        // null, whereas CreatePopupByName never checks.
        if (!_isShowPopup)
        {
            return CreatePopupByName<T>("PopupOnlyOK", message, OnClickYesCB);
        }
        else
        {
            return default;
        }
    }

    public T ShowPopup<T>(string namePopup, string message, Action OnClickYesCB = null) where T : UIPopupBase
    {
        if (!dicPopup.ContainsKey(namePopup))
        {
            GameObject popup = (GameObject)Resources.Load("Popup/" + namePopup, typeof(GameObject));
            // The loaded prefab is cached, including a null result when no prefab exists under
            // that name.
            dicPopup[namePopup] = popup;
        }

        T popupBase = Instantiate(dicPopup[namePopup], container).GetComponent<T>();
        popupBase.OnClickYesCB = OnClickYesCB;

        _isShowPopup = true;

        popupBase.HideShowButtonYes(true);
        popupBase.SetMessage(message);

        popupBase.FadeInPopup();

        return popupBase;
    }
    public static void ClearAllPopup()
    {
        // Destroys every child of the container at once and clears the flag.
        foreach (Transform item in Container)
        {
            Destroy(item.gameObject);
        }

        _isShowPopup = false;
    }
}

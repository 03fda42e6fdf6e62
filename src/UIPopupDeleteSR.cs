/*
 * Confirmation popup with yes, no and close buttons, opened from the PopupDeleteSR prefab; the no
 * and close buttons both destroy it and then run OnClickNoCB.
 */
using System;

using UnityEngine;

using UnityEngine.UI;
using TMPro;

public class UIPopupDeleteSR : UIPopupBase
{
    [SerializeField] protected Button buttonNo;
    [SerializeField] protected Button btnClose;
    #region PUBLIC

    public static UIPopupDeleteSR Open(string message, Action OnClickYesCB = null, Action OnClickNoCB = null)
    {
        UIPopupDeleteSR popup = UIPopupManager.CreatePopupByName<UIPopupDeleteSR>("PopupDeleteSR", message, OnClickYesCB);
        // Stored on the instance and read by OnClickButtonNo at click time.
        popup.OnClickNoCB = OnClickNoCB;

        return popup;
    }

    #endregion //PUBLIC

    private Action OnClickNoCB;

    protected override void Start()
    {
        base.Start();

        buttonNo?.onClick.AddListener(OnClickButtonNo);
        btnClose?.onClick.AddListener(OnClickButtonNo);
        btnClose?.gameObject.AddComponent<ButtonClick>();

    }

    protected virtual void OnClickButtonNo()
    {
        DestroyMe();
        OnClickNoCB?.Invoke();
    }

}

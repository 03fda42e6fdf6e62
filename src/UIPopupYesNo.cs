/*
 * Yes/no popup opened from the PopupYesNo prefab. The no button destroys it and then runs
 * OnClickNoCB. Setters change the no button's text, colour and visibility and the width of the
 * message.
 */
using System;

using UnityEngine;

using UnityEngine.UI;
using TMPro;

public class UIPopupYesNo : UIPopupBase
{
    #region PUBLIC

    public static UIPopupYesNo Open(string message, Action action = null, Action OnClickNoCB = null)
    {
        UIPopupYesNo popup = UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", message, action);
        popup.OnClickNoCB = OnClickNoCB;

        return popup;
    }

    #endregion //PUBLIC

    [SerializeField] protected Button buttonNo;

    public Action OnClickNoCB;

    protected override void Start()
    {
        base.Start();

        buttonNo?.onClick.AddListener(OnClickButtonNo);
    }

    protected virtual void OnClickButtonNo()
    {
        DestroyMe();
        OnClickNoCB?.Invoke();
    }

    public virtual void SetTextButtonNo(string text)
    {
        // Same lookup as for the yes button: a TextMeshPro label first, then a legacy Text child.
        var textComponent = buttonNo.GetComponentInChildren<TextMeshProUGUI>();

        if (textComponent)
        {
            textComponent.text = text;
        }
        else
        {
            var buttonText = buttonNo.GetComponentInChildren<Text>();
            if (buttonText)
            {
                buttonText.text = text;
            }
        }
    }

    public virtual void SetTextBoxWidth(float width)
    {
        // Changes only the width and keeps the current height.
        message.rectTransform.sizeDelta = new Vector2(width, message.rectTransform.sizeDelta.y);
    }

    public virtual void SetColorButtonNo(Color btnColor)
    {
        // Needs an Image on the button itself.
        Image img = buttonNo.GetComponent<Image>();
        img.color = btnColor;
    }

    public virtual void HideShowButtonNo(bool isShow)
    {
        buttonNo.gameObject.SetActive(isShow);
    }
}

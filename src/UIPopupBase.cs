/*
 * Base for modal popups built from prefabs. It wires the yes button and lets Return act as yes
 * while the shared UIPopupManager._isShowPopup flag is set. On yes it starts a fade-out that
 * destroys its GameObject, then runs OnClickYesCB. Setters change the message, title, course name
 * and button text, and some optional fields are checked before use. Destroying any popup clears
 * the shared flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIPopupBase : MonoBehaviour
{
    [SerializeField] protected Button buttonYes;
    [SerializeField] protected Text message;
    [SerializeField] protected Text title;
    [SerializeField] protected Text nameCourse;

    public Text Message
    {
        get => message;
        set => message = value;
    }
    public Action OnClickYesCB;

    protected virtual void Start()
    {
        // The null-conditional call skips wiring when no yes button is assigned.
        buttonYes?.onClick.AddListener(OnClickButtonYes);
    }

    public virtual void SetNameCourse(string text)
    {
        if (nameCourse)
        {
            nameCourse.text = text;
        }
    }

    protected virtual void Update()
    {
        // The flag is shared, so every open popup answers the same Return press.
        if(UIPopupManager._isShowPopup && Input.GetKeyDown(KeyCode.Return))
        {
            OnClickButtonYes();
        }
    }

    protected virtual void OnEnable()
    {
        
    }

    protected virtual void OnDisable()
    {
        
    }

    protected virtual void OnClickButtonYes()
    {
        // The callback runs right after the fade-out starts; the GameObject is destroyed from the
        // fade's completion callback.
        DestroyMe();
        OnClickYesCB?.Invoke();
    }

    protected virtual void DestroyMe()
    {
        StartCoroutine(FadeController.Instance.ScreenFadeOut(gameObject, true, 0f, () =>
        {
            Destroy(gameObject);
        }, true));
    }

    public virtual void SetMessage(string messageText)
    {
        message.text = messageText;
    }

    public virtual void SetFont(int fontSize)
    {
        message.fontSize = fontSize;
    }
    public virtual void SetTextButtonYes(string text)
    {
        // Prefers a TextMeshPro label and falls back to a legacy Text child; with neither, nothing
        // changes.
        var textComponent = buttonYes.GetComponentInChildren<TextMeshProUGUI>();
        if(textComponent)
        {
            textComponent.text = text;
        }
        else
        {
            var buttonText = buttonYes.GetComponentInChildren<Text>();
            if(buttonText)
            {
                buttonText.text = text;
            }
        }
    }
    public virtual void SetTitle(string text)
    {
        if (title)
        {
            title.text = text;
        }
    }

    public virtual void SetTitleColor(Color color)
    {
        if(title)
        {
            title.color = color;
        }

        color.a = 1;
    }

    public virtual void HideShowButtonYes(bool isShow)
    {
        buttonYes.gameObject.SetActive(isShow);
    }

    public virtual void FadeInPopup()
    {
        StartCoroutine(FadeController.Instance.ScreenFadeIn(gameObject, 0f, null, true));
    }
    
    public void SetTitleAlignment(TextAnchor anchor)
    {
        title.alignment = anchor;
    }
    
    public void SetMessageAlignment(TextAnchor anchor)
    {
        message.alignment = anchor;
    }
    
    public void SetMessageFontSize(int fontSize)
    {
        message.fontSize = fontSize;
    }

    private void OnDestroy()
    {
        // The flag is cleared even if other popups are still open.
        UIPopupManager._isShowPopup = false;
    }
}

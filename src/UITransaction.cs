/*
 * Fades a panel's CanvasGroup in or out over one second with DOTween, first snapping alpha to the
 * opposite end. Start adds a CanvasGroup if the object has none.
 */
using UnityEngine;
using DG.Tweening;
public class UITransaction : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    // Start is called before the first frame update
    void Start()
    {
        canvasGroup = gameObject.GetComponent<CanvasGroup>();
        if (canvasGroup==null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
    }

    public void PanelFadeIn()
    {
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1,1);
    }

    public void PanelFadeOut()
    {
        canvasGroup.alpha = 1;
        canvasGroup.DOFade(0, 1);
    }
}

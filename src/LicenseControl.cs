/*
 * Hooks the back button to start a fade-out coroutine for this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class LicenseControl : MonoBehaviour
{
    public Button btnBack;

    private void Start()
    {
        btnBack.onClick.AddListener(() =>
        {
            // The coroutine runs on this component, not on the fade controller.
            StartCoroutine(FadeController.Instance.ScreenFadeOut(gameObject));
        });
    }
}

/*
 * Keeps an optional underlay panel active exactly while this popup is enabled, turning it on in
 * OnEnable and off in OnDisable.
 */
using UnityEngine;

public class ConfirmEndPopup : MonoBehaviour
{
    [SerializeField] GameObject underlayPanel;

    void OnEnable()
    {
        if (underlayPanel != null)
        {
            underlayPanel.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (underlayPanel != null)
        {
            underlayPanel.SetActive(false);
        }
    }
}

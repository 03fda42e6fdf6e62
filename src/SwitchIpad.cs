/*
 * Holds an AspectRatioFitter reference and runs UpdateMathWidthOrHeight once when the component
 * awakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchIpad : MonoBehaviour
{
    [SerializeField] private AspectRatioFitter aspectRatio;

    private void Awake()
    {
        UpdateMathWidthOrHeight();
    }

    void UpdateMathWidthOrHeight()
    {
    }
}

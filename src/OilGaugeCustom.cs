using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dial: the needle turns from startAngle (at minValue) to endAngle (at maxValue) and the text shows the rounded
/// value with backText after it. Values outside the range hold the needle at its end.
/// </summary>
public class OilGaugeCustom : MonoBehaviour
{
    public float minValue;
    public float maxValue = 100;
    public float startAngle = 120f;
    public float endAngle = -120f;
    public string backText = "";
    public Transform needle;
    public Image fill;
    public Text theText;

    public void SetData(float minValue, float maxValue)
    {
        this.minValue = minValue;
        this.maxValue = maxValue;
    }

    public void UpdateData(float f)
    {
        var a = maxValue > minValue ? Mathf.Clamp01((f - minValue) / (maxValue - minValue)) : 0;
        needle.localEulerAngles = new Vector3(0, 0, Mathf.Lerp(startAngle, endAngle, a));
        fill.fillAmount = a;
        theText.text = Mathf.RoundToInt(f) + backText;
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The garage's frame colour slider, in degrees of hue (0 red, 120 green, 240 blue). The frame's
/// colour is that hue at full saturation and brightness, kept as a fraction (120 is 0.33); moving
/// the slider tints the previewed bicycle and leaves the hue in the garage, which sends it with the
/// bicycle when the changes are saved.
/// </summary>
public class ColorFade : MonoBehaviour
{
    [SerializeField] private Slider slider;
    [SerializeField] private Image handle;
    [SerializeField] private GarageScreen garageScreen;

    private void Awake()
    {
        slider.minValue = 0f;
        slider.maxValue = 360f;
        slider.wholeNumbers = true;
        slider.onValueChanged.AddListener(OnColorChanged);
    }

    /// <summary>
    /// Starts from the equipped colour. "string" and "a" mean no colour chosen yet, and show red.
    /// </summary>
    private void OnEnable()
    {
        var saved = RuntimeData.user?.info?.garage?.bicycleFrameColor;
        float hue;
        if (!float.TryParse(saved?.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out hue))
        {
            hue = 0f;
        }
        hue = Mathf.Repeat(hue, 1f);
        slider.SetValueWithoutNotify(Mathf.Round(hue * 360f));
        if (handle)
        {
            handle.color = Color.HSVToRGB(hue, 1f, 1f);
        }
    }

    private void OnColorChanged(float degrees)
    {
        var hue = degrees / 360f;
        var color = Color.HSVToRGB(hue, 1f, 1f);
        if (handle)
        {
            handle.color = color;
        }
        garageScreen.currentBikeColor = hue;
        if (garageScreen.customPlayer != null)
        {
            garageScreen.customPlayer.ChangeBikeColor(color);
        }
        if (garageScreen.showRoomCustomPlayer != null)
        {
            garageScreen.showRoomCustomPlayer.ChangeBikeColor(color);
        }
        Debug.Log("Frame colour: " + hue.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
    }
}

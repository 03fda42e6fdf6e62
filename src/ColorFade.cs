using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The garage's frame colour slider. Its value is the hue of the frame at full saturation and
/// brightness (0 red, 0.33 green, 0.67 blue); moving it tints the previewed bicycle and leaves the
/// value in the garage, which sends it with the bicycle when the changes are saved.
/// </summary>
public class ColorFade : MonoBehaviour
{
    [SerializeField] private Slider slider;
    [SerializeField] private Image handle;
    [SerializeField] private GarageScreen garageScreen;

    private void Awake()
    {
        slider.minValue = 0f;
        slider.maxValue = 1f;
        slider.onValueChanged.AddListener(OnColorChanged);
    }

    /// <summary>
    /// Starts from the equipped colour. "string" and "a" mean no colour chosen yet, and show red.
    /// </summary>
    private void OnEnable()
    {
        var saved = RuntimeData.user?.info?.garage?.bicycleFrameColor;
        float hue;
        if (!float.TryParse(saved, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out hue))
        {
            hue = 0f;
        }
        slider.SetValueWithoutNotify(Mathf.Repeat(hue, 1f));
        if (handle)
        {
            handle.color = Color.HSVToRGB(slider.value, 1f, 1f);
        }
    }

    private void OnColorChanged(float hue)
    {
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

using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A number picker with up and down buttons and a field to type in: a year, a month, a day, or, with
/// isTime, a time of day held as minutes since midnight and shown as HH:mm. Values wrap round
/// between min and max. A change made by the user raises OnValueSubmited.
/// </summary>
public class DateTimePicker : MonoBehaviour
{
    [SerializeField] private InputField inputValue;
    [SerializeField] private Button btnUp;
    [SerializeField] private Button btnDown;
    [SerializeField] private bool isTime;
    [SerializeField] private int min;
    [SerializeField] private int max = 1439;
    [SerializeField] private int step = 1;

    private int currentValue;

    public event Action OnValueSubmited;

    public int CurrentValue => currentValue;

    private void Start()
    {
        btnUp.onClick.AddListener(() => Submit(currentValue + step));
        btnDown.onClick.AddListener(() => Submit(currentValue - step));
        inputValue.onEndEdit.AddListener(OnEndEdit);
        Show();
    }

    /// <summary>
    /// Sets the value without raising OnValueSubmited.
    /// </summary>
    public void UpdateValue(int value)
    {
        currentValue = Wrap(value);
        Show();
    }

    private void Submit(int value)
    {
        UpdateValue(value);
        OnValueSubmited?.Invoke();
    }

    private void OnEndEdit(string text)
    {
        if (TryParse(text, out var value))
        {
            Submit(value);
        }
        else
        {
            Show();
        }
    }

    private bool TryParse(string text, out int value)
    {
        value = 0;
        if (isTime)
        {
            if (!DateTime.TryParseExact(text, new[] { "HH:mm", "H:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
            {
                return false;
            }
            value = time.Hour * 60 + time.Minute;
            return true;
        }

        return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) && value >= min && value <= max;
    }

    private int Wrap(int value)
    {
        var range = max - min + 1;
        if (range <= 0)
        {
            return min;
        }
        return ((value - min) % range + range) % range + min;
    }

    private void Show()
    {
        inputValue.SetTextWithoutNotify(isTime
            ? $"{currentValue / 60:00}:{currentValue % 60:00}"
            : currentValue.ToString(CultureInfo.InvariantCulture));
    }
}

// Stand-in for the UI Dates package's DatePicker: keeps the selected date and whether the calendar is shown; a day
// chosen (DayButtonClicked, or a date typed into Ref_InputField as yyyy/MM/dd) raises Config.Events.OnDaySelected.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI.Dates
{
    [Serializable]
    public class DateSelectedEvent : UnityEvent<DateTime> { }

    [Serializable]
    public class DatePickerConfig_Events
    {
        public DateSelectedEvent OnDaySelected = new DateSelectedEvent();
    }

    [Serializable]
    public class DatePickerConfig
    {
        public DatePickerConfig_Events Events = new DatePickerConfig_Events();
        public string DateFormat = "yyyy/MM/dd";
    }

    public class DatePicker : MonoBehaviour
    {
        public DatePickerConfig Config = new DatePickerConfig();

        /// <summary>Shows the selected date; a date typed here picks that day.</summary>
        public InputField Ref_InputField;

        /// <summary>The calendar popup; ToggleDisplay shows and hides it.</summary>
        public GameObject Ref_DatePickerTransform;

        private DateTime selectedDate = DateTime.Today;
        private bool isShown;

        public DateTime SelectedDate
        {
            get => selectedDate;
            set
            {
                selectedDate = value;
                UpdateInputFieldText();
            }
        }

        public bool IsShown => isShown;

        private void Start()
        {
            if (Ref_InputField != null)
            {
                Ref_InputField.onEndEdit.AddListener(OnInputEndEdit);
            }
            UpdateInputFieldText();
        }

        public void DayButtonClicked(DateTime date)
        {
            SelectedDate = date;
            if (isShown) Hide();
            Config.Events.OnDaySelected?.Invoke(date);
        }

        public void ToggleDisplay()
        {
            if (isShown) Hide();
            else Show();
        }

        public void Show()
        {
            isShown = true;
            if (Ref_DatePickerTransform != null) Ref_DatePickerTransform.SetActive(true);
        }

        public void Hide()
        {
            isShown = false;
            if (Ref_DatePickerTransform != null) Ref_DatePickerTransform.SetActive(false);
        }

        void OnInputEndEdit(string text)
        {
            if (DateTime.TryParseExact(text, Config.DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                DayButtonClicked(date.Date);
            }
            else
            {
                Debug.LogWarning("DatePicker: not a date: " + text);
                UpdateInputFieldText();
            }
        }

        void UpdateInputFieldText()
        {
            if (Ref_InputField != null)
            {
                Ref_InputField.SetTextWithoutNotify(selectedDate.ToString(Config.DateFormat, CultureInfo.InvariantCulture));
            }
        }
    }
}

/*
 * Builds birth-date dropdowns and a nationality dropdown. Dropdown index 0 counts as unselected.
 * Changing the month or year rebuilds the day list to fit that month, and any change re-checks the
 * date. GetBirthDay returns the date as yyyy-MM-dd, or null while any part is unselected.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;

public class NewAccount2Screen : MonoBehaviour
{
	[SerializeField] Dropdown dpYear;
	[SerializeField] Dropdown dpMonth;
	[SerializeField] Dropdown dpDay;
	[SerializeField] Dropdown dpNationality;
	
	void Start()
	{
		MyUtils.AddDataDropdown(dpYear, 1919, DateTime.Now.Year, true);
		MyUtils.AddDataDropdown(dpMonth, 1, 13, false);
		MyUtils.AddDataDropdown(dpDay, 1, 29, false);

		dpMonth.onValueChanged.AddListener(OnMonthChange);
		dpDay.onValueChanged.AddListener(OnDayChange);
		dpYear.onValueChanged.AddListener(OnYearChange);

		dpYear.value = 0;
		dpMonth.value = 0;
		dpDay.value = 0;
		OnMonthChange(dpMonth.value);
	}

	void OnMonthChange(int month)
	{
		if (month == 0)
		{
			return;
		}
		int year;
		if (int.TryParse(dpYear.options[dpYear.value].text, out year))
		{
			// The day list is rebuilt from the number of days in the chosen month. For example,
			// February 2001 has 28 days and February 2000 has 29.
			List<int> listDay = Enumerable.Range(1, DateTime.DaysInMonth(year, month)).ToList();
			int dayIndex = dpDay.value;
			MyUtils.AddDataDropdown(dpDay, 1, listDay.Count + 1, false);
			// The previous day index is kept if it still exists; otherwise it is clamped to the
			// last option, so a chosen 31 becomes the month's last day.
			dpDay.value = Mathf.Min(dayIndex, dpDay.options.Count - 1);
		}
		CheckDate();
	}

	void OnDayChange(int day)
	{
		CheckDate();
	}

	void OnYearChange(int year)
	{
		// The year alone can change February's length, so the day list is rebuilt for the current
		// month.
		OnMonthChange(dpMonth.value);
	}

	public void CheckDate()
	{
		string date = GetBirthDay();
		if (date == null)
		{
			return;
		}

		DateTime birthDate = DateTime.Parse(date);
		DateTime now = System.DateTime.Now;
		// A birth date later than the present time turns all three dropdowns red, and any other
		// date turns them white.
		if (birthDate > now)
		{
			dpMonth.targetGraphic.color = UnityEngine.Color.red;
			dpDay.targetGraphic.color = UnityEngine.Color.red;
			dpYear.targetGraphic.color = UnityEngine.Color.red;
		}
		else
		{
			dpMonth.targetGraphic.color = UnityEngine.Color.white;
			dpDay.targetGraphic.color = UnityEngine.Color.white;
			dpYear.targetGraphic.color = UnityEngine.Color.white;
		}
	}

	public int GetCountry()
	{
		return dpNationality.value;
	}

	public string GetBirthDay()
	{
		int day = 1;
		if (dpDay.value != 0)
		{
			// If parsing fails, TryParse sets the value to 0, so the date counts as unselected and
			// null is returned.
			int.TryParse(dpDay.options[dpDay.value].text, out day);
		}
		else day = 0;
		int month = 1;
		if (dpMonth.value != 0)
		{
			int.TryParse(dpMonth.options[dpMonth.value].text, out month);
		}
		else month = 0;
		int year = 1900;
		if (dpYear.value != 0)
		{
			int.TryParse(dpYear.options[dpYear.value].text, out year);
		}
		else year = 0;
		if (day != 0 && month != 0 && year != 0)
		{
			return (new DateTime(year, month, day)).ToString("yyyy-MM-dd");
		}
		return null;
	}
}

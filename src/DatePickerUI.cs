using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A date typed in three fields (year, month, day). date follows the fields when they hold a real
/// date, and keeps its last value otherwise.
/// </summary>
public class DatePickerUI : MonoBehaviour
{
	public InputField year;
	public InputField month;
	public InputField day;

	public DateTime date;

	/// <summary>
	/// Shows the day of d; date keeps d whole, time of day included.
	/// </summary>
	public void Init(DateTime d)
	{
		date = d;
		year.text = d.Year.ToString();
		month.text = d.Month.ToString();
		day.text = d.Day.ToString();
	}

	// Called when a field is edited.
	public void valueChanged()
	{
		int y, m, d;
		if (int.TryParse(year.text, out y) && int.TryParse(month.text, out m) && int.TryParse(day.text, out d)
			&& y >= 1 && y <= 9999 && m >= 1 && m <= 12 && d >= 1 && d <= DateTime.DaysInMonth(y, m))
		{
			date = new DateTime(y, m, d);
		}
	}
}

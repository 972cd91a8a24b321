using System;
using System.Collections.Generic;
using UnityEngine;

public static class TimeFormatter
{
	/// <summary>
	/// A countdown or a duration in hours, minutes and seconds: 3909 s gives "1h 05m 09s", 309 s
	/// "5m 09s", 9 s "9s". Days stay in the hours (86399 s gives "23h 59m 59s"). Fractions of a
	/// second are dropped and a negative time shows as "0s".
	/// </summary>
	public static string formatTime(double seconds)
	{
		long total = seconds > 0 ? (long)Math.Floor(seconds) : 0;
		long h = total / 3600;
		long m = (total % 3600) / 60;
		long s = total % 60;
		if (h > 0) {
			return h + "h " + m.ToString("00") + "m " + s.ToString("00") + "s";
		}
		if (m > 0) {
			return m + "m " + s.ToString("00") + "s";
		}
		return s + "s";
	}

	/// <summary>
	/// The length of a research: only the units switched on are used (a unit switched off rolls
	/// into the next smaller one that is on), and only the two largest from the first one that is
	/// not zero, a zero second unit left out. 90061 s with every unit gives "1d 1h", 3660 s "1h 1m",
	/// 3603 s "1h", 45 s "45s". A time under the smallest unit shown gives "0" and that unit.
	/// </summary>
	public static string formatTimeTruncatedResearch(double seconds, bool showDays, bool showHours, bool showMinutes, bool showSeconds)
	{
		List<int> units;
		List<long> values = splitUnits(seconds, new[] { showDays, showHours, showMinutes, showSeconds }, out units);
		if (values.Count == 0) {
			return string.Empty;
		}
		int first = values.FindIndex(v => v > 0);
		if (first < 0) {
			return "0" + shortUnitNames[units[units.Count - 1]];
		}
		string res = values[first] + shortUnitNames[units[first]];
		if (first + 1 < values.Count && values[first + 1] > 0) {
			res += " " + values[first + 1] + shortUnitNames[units[first + 1]];
		}
		return res;
	}

	// Whole units of a time: the switched-on units only, a unit switched off rolling into the next
	// smaller one that is on (days off: 90061 s is 25 h). Negative times count as 0.
	private static List<long> splitUnits(double seconds, bool[] shown, out List<int> units)
	{
		long rest = seconds > 0 ? (long)Math.Floor(seconds) : 0;
		long[] unitSeconds = { 86400, 3600, 60, 1 };
		List<long> values = new List<long>();
		units = new List<int>();
		for (int i = 0; i < unitSeconds.Length; i++) {
			if (shown[i]) {
				values.Add(rest / unitSeconds[i]);
				units.Add(i);
				rest %= unitSeconds[i];
			}
		}
		return values;
	}

	private static readonly string[] shortUnitNames = { "d", "h", "m", "s" };

	/// <summary>
	/// A time in the units switched on, each one that is not zero: 93784 s with days and hours
	/// gives "1d 2h", 3600 s "1h". Under the smallest unit shown it gives "" (callers then show
	/// "less than one").
	/// </summary>
	public static string formatTimeTruncated(double seconds, bool showDays = true, bool showHours = true, bool showMinutes = true, bool showSeconds = false)
	{
		List<int> units;
		List<long> values = splitUnits(seconds, new[] { showDays, showHours, showMinutes, showSeconds }, out units);
		List<string> parts = new List<string>();
		for (int i = 0; i < values.Count; i++) {
			if (values[i] > 0) {
				parts.Add(values[i] + shortUnitNames[units[i]]);
			}
		}
		return string.Join(" ", parts);
	}

	/// <summary>
	/// A countdown in the units switched on, from the first that is not zero down to the smallest,
	/// each after the first on two digits: 3660 s with hours and minutes gives "1h 01m", 300 s
	/// "5m". Under the smallest unit shown it gives "0" and that unit ("0m").
	/// </summary>
	public static string formatTimeTruncatedBetter(double seconds, bool showDays, bool showHours, bool showMinutes, bool showSeconds)
	{
		List<int> units;
		List<long> values = splitUnits(seconds, new[] { showDays, showHours, showMinutes, showSeconds }, out units);
		if (values.Count == 0) {
			return string.Empty;
		}
		int first = values.FindIndex(v => v > 0);
		if (first < 0) {
			return "0" + shortUnitNames[units[units.Count - 1]];
		}
		List<string> parts = new List<string> { values[first] + shortUnitNames[units[first]] };
		for (int i = first + 1; i < values.Count; i++) {
			parts.Add(values[i].ToString("00") + shortUnitNames[units[i]]);
		}
		return string.Join(" ", parts);
	}

	/// <summary>
	/// A time in words ("2 days 3 hours", the words in the player's language: keys day, days, hour,
	/// hours, minute, minutes, second, seconds), each unit switched on that is not zero; truncated
	/// keeps the two largest from the first that is not zero. Under the smallest unit shown it
	/// gives "0" and that unit's plural.
	/// </summary>
	public static string formatTimeTruncatedLongString(double seconds, bool showDays, bool showHours, bool showMinutes, bool showSeconds, bool truncated)
	{
		string[] singular = { "day", "hour", "minute", "second" };
		string[] plural = { "days", "hours", "minutes", "seconds" };
		List<int> units;
		List<long> values = splitUnits(seconds, new[] { showDays, showHours, showMinutes, showSeconds }, out units);
		if (values.Count == 0) {
			return string.Empty;
		}
		int first = values.FindIndex(v => v > 0);
		if (first < 0) {
			return "0 " + GameLocalization.instance.Get(plural[units[units.Count - 1]]);
		}
		int last = truncated ? Math.Min(first + 1, values.Count - 1) : values.Count - 1;
		List<string> parts = new List<string>();
		for (int i = first; i <= last; i++) {
			if (values[i] > 0) {
				parts.Add(values[i] + " " + GameLocalization.instance.Get(values[i] == 1 ? singular[units[i]] : plural[units[i]]));
			}
		}
		return string.Join(" ", parts);
	}
}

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
		long rest = seconds > 0 ? (long)Math.Floor(seconds) : 0;
		long[] unitSeconds = { 86400, 3600, 60, 1 };
		string[] unitNames = { "d", "h", "m", "s" };
		bool[] shown = { showDays, showHours, showMinutes, showSeconds };

		List<long> values = new List<long>();
		List<string> names = new List<string>();
		for (int i = 0; i < unitSeconds.Length; i++) {
			if (!shown[i]) {
				continue;
			}
			values.Add(rest / unitSeconds[i]);
			names.Add(unitNames[i]);
			rest %= unitSeconds[i];
		}
		if (values.Count == 0) {
			return string.Empty;
		}

		int first = values.FindIndex(v => v > 0);
		if (first < 0) {
			return "0" + names[names.Count - 1];
		}
		string res = values[first] + names[first];
		if (first + 1 < values.Count && values[first + 1] > 0) {
			res += " " + values[first + 1] + names[first + 1];
		}
		return res;
	}
}

using System;
using System.Globalization;
using UnityEngine;

public static class PriceShortener
{
	private static readonly string[] suffixes = { "K", "M", "B" };

	/// <summary>
	/// As shortenPrice, but numbers under 10 000 stay whole: 9500 gives "9500", 12500 "12.5K".
	/// </summary>
	public static string smallShortenPrice(float price, bool withDecimal)
	{
		if (Math.Abs(price) < 10000) {
			return (price < 0 ? "-" : string.Empty) + Math.Floor(Math.Abs((double)price)).ToString("0", CultureInfo.InvariantCulture);
		}
		return shortenPrice(price, withDecimal);
	}

	/// <summary>
	/// Prices under 1000 are shown whole ("950"). Larger ones are divided by 1000 as often as needed
	/// and get K, M or B: 1500 gives "1.5K" with withDecimal, "1K" without. Values are cut down, not
	/// rounded, so 1590 gives "1.5K" and a price is never shown above what it is.
	/// </summary>
	public static string shortenPrice(float price, bool withDecimal)
	{
		string sign = price < 0 ? "-" : string.Empty;
		double value = Math.Abs((double)price);
		if (value < 1000) {
			return sign + Math.Floor(value).ToString("0", CultureInfo.InvariantCulture);
		}
		int unit = -1;
		while (value >= 1000 && unit < suffixes.Length - 1) {
			value /= 1000;
			unit++;
		}
		double shown = withDecimal ? Math.Floor(value * 10) / 10 : Math.Floor(value);
		return sign + shown.ToString(withDecimal ? "0.#" : "0", CultureInfo.InvariantCulture) + suffixes[unit];
	}
}

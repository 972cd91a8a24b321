using System;
using UnityEngine;

public static class StringUtils
{
	// "john" gives "John"; the rest of the text is kept as it is.
	public static string UppercaseFirst(string s)
	{
		if (string.IsNullOrEmpty(s)) {
			return string.Empty;
		}
		return char.ToUpper(s[0]) + s.Substring(1);
	}
}

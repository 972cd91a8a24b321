// Stand-in for UnityEngine.ColorUtility (the Unity engine is not here): the members that src calls.
using System;

namespace UnityEngine
{
	public static class ColorUtility
	{
		// Each channel is clamped to 0..1 and rounded (half to even, as Mathf.Round) to 0..255, written as two uppercase hex digits.
		static string Hex(float channel)
		{
			int v = (int)Math.Round(Math.Clamp(channel, 0f, 1f) * 255f);
			return v.ToString("X2");
		}

		// "RRGGBB", e.g. "FF8000" for (1, 0.5, 0).
		public static string ToHtmlStringRGB(Color color)
		{
			return Hex(color.r) + Hex(color.g) + Hex(color.b);
		}

		// "RRGGBBAA", e.g. "FF000080" for (1, 0, 0, 0.5).
		public static string ToHtmlStringRGBA(Color color)
		{
			return Hex(color.r) + Hex(color.g) + Hex(color.b) + Hex(color.a);
		}
	}
}

using System;
using UnityEngine;

/// <summary>
/// The player's alliance and the alliance colours. Alliances store their colour as a hex code
/// ("RRGGBB"); the colours they can pick are the palette availableColors.
/// </summary>
public class AllianceManager : MonoBehaviour
{
	public static AllianceManager instance;

	public Alliance alliance;
	public Color[] availableColors = new Color[0];

	// The daily challenge popup is shown once per run, not on every return to the island.
	public bool missionPopupDisplayed;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// The palette colour whose hex code is hexCode (case and a leading '#' ignored); a code that
	/// is not in the palette gives the colour it spells.
	/// </summary>
	public Color getAvailableColorByHexCode(string hexCode)
	{
		string code = hexCode.TrimStart('#').ToUpperInvariant();
		foreach (Color c in availableColors) {
			if (ColorUtility.ToHtmlStringRGB(c) == code) {
				return c;
			}
		}
		return new Color(channel(code, 0), channel(code, 2), channel(code, 4), 1f);
	}

	private static float channel(string code, int start)
	{
		return Convert.ToInt32(code.Substring(start, 2), 16) / 255f;
	}
}

using System;
using System.Collections.Generic;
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
	// The flags an alliance can pick, by picto index; neutralFlag stands for no alliance.
	public Sprite[] availableFlags = new Sprite[0];
	public Sprite neutralFlag;
	// The flag of the computer's opponents (the training's trainer).
	public Sprite pirateFlag;

	// The alliance's members (the player too) and the user ids of those online now.
	public List<User> allies = new List<User>();
	public List<string> connectedUsers = new List<string>();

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

	public bool playerHasAnAlliance()
	{
		return alliance != null;
	}

	/// <summary>
	/// The player's alliance and its members, as loaded (null for none). The online list starts
	/// again: the server tells who connects.
	/// </summary>
	public void setAlliance(Alliance playerAlliance, List<User> members)
	{
		alliance = playerAlliance;
		allies = members;
		connectedUsers.Clear();
		Events.instance.FireAllianceChangedEvent();
	}

	/// <summary>
	/// The colour a hex code ("RRGGBB", a leading '#' ignored) spells.
	/// </summary>
	public Color getColorFromHexCode(string hexCode)
	{
		string code = hexCode.TrimStart('#');
		return new Color(channel(code, 0), channel(code, 2), channel(code, 4), 1f);
	}

	public Sprite getSpriteAvailableFlag(int pictoIndex)
	{
		return availableFlags[pictoIndex];
	}

	private static float channel(string code, int start)
	{
		return Convert.ToInt32(code.Substring(start, 2), 16) / 255f;
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The factions: their standings as last loaded (ServerManager.loadFactionData fills factions)
/// and, by faction id, the logo and colour the scene gives them (entry 0 is "no faction").
/// </summary>
public class FactionManager : MonoBehaviour
{
	public static FactionManager instance;

	public List<Faction> factions = new List<Faction>();

	public string[] factionLogoNames = new string[0];
	public Color[] factionColors = new Color[0];

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	public string getFactionLogoName(int factionId)
	{
		return factionLogoNames[factionId];
	}

	public Color getFactionColor(int factionId)
	{
		return factionColors[factionId];
	}
}

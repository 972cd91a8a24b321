using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's icons, found by name in the lists the scene gives (a sprite's name is its asset's
/// name; case does not matter, since callers pass ids as they come: "gunner", "Gunner"). A sprite
/// that is not there is a blank placeholder of that name.
/// </summary>
public class GUIContentManager : MonoBehaviour
{
	public static GUIContentManager instance;

	public List<Sprite> sprites = new List<Sprite>();          // icons and pictures by name ("iconshipyard")
	public List<Sprite> buildingSprites = new List<Sprite>();  // by building id
	public List<Sprite> researchSprites = new List<Sprite>();  // by research id
	public List<Sprite> boatSprites = new List<Sprite>();      // by Ship.ShipType name
	public List<Sprite> rewardSprites = new List<Sprite>();    // by name ("icondiamond64")
	public List<Sprite> markSprites = new List<Sprite>();      // by GridPower.GridPowerId name
	public List<Sprite> pictoSprites = new List<Sprite>();     // small pictograms by name ("noalliance")
	public List<Sprite> cupSprites = new List<Sprite>();       // the leagues' cups, by league id
	public List<Sprite> spellSprites = new List<Sprite>();     // by SpellManager.SpellName name
	public List<Sprite> rouletteSprites = new List<Sprite>();  // by EndBattleRoulette.ItemRoulette name
	public List<Sprite> flagSprites = new List<Sprite>();      // the alliances' small flags, by flag number

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
		DontDestroyOnLoad(gameObject);
	}

	public Sprite getSprite(string spriteName)
	{
		return find(sprites, spriteName) ?? placeholder(spriteName);
	}

	public Sprite getBuildingSprite(string buildingId)
	{
		return find(buildingSprites, buildingId) ?? placeholder(buildingId);
	}

	public Sprite getResearchSprite(string researchId)
	{
		return find(researchSprites, researchId) ?? placeholder(researchId);
	}

	/// <summary>
	/// The icon of any kind of research of a building: a research, a building level (its id is the
	/// building's) or a boat production.
	/// </summary>
	public Sprite getAllResearchSprite(string researchId)
	{
		return find(researchSprites, researchId) ?? find(buildingSprites, researchId) ?? find(boatSprites, researchId) ?? placeholder(researchId);
	}

	public Sprite getRewardSprite(string spriteName)
	{
		return find(rewardSprites, spriteName) ?? placeholder(spriteName);
	}

	public Sprite getBoatSprite(string shipType)
	{
		return find(boatSprites, shipType) ?? placeholder(shipType);
	}

	public Sprite getSpellSprite(string spellName)
	{
		return find(spellSprites, spellName) ?? placeholder(spellName);
	}

	public Sprite getCupSprites(int leagueID)
	{
		return leagueID >= 0 && leagueID < cupSprites.Count && cupSprites[leagueID] != null ? cupSprites[leagueID] : placeholder("cup" + leagueID);
	}

	public Sprite getRouletteSprite(string itemName)
	{
		return find(rouletteSprites, itemName) ?? placeholder(itemName);
	}

	public Sprite getFlagSprite(int flagNumber)
	{
		return flagNumber >= 0 && flagNumber < flagSprites.Count && flagSprites[flagNumber] != null ? flagSprites[flagNumber] : placeholder("flag" + flagNumber);
	}

	public Sprite getPictoSprite(string pictoName)
	{
		return find(pictoSprites, pictoName) ?? placeholder(pictoName);
	}

	public Sprite getMarkSprite(string markName)
	{
		return find(markSprites, markName) ?? placeholder(markName);
	}

	private Sprite find(List<Sprite> list, string spriteName)
	{
		if (string.IsNullOrEmpty(spriteName)) {
			return null;
		}
		Sprite found = list.Find(s => s != null && string.Equals(s.name, spriteName, System.StringComparison.OrdinalIgnoreCase));
		return found == null ? null : found;
	}

	private Sprite placeholder(string spriteName)
	{
		return new Sprite { name = spriteName ?? string.Empty };
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using PlayerIOClient;
using UnityEngine;

/// <summary>
/// One level of the campaign: its mode, map, research level, loot, the enemy hero's spell profile
/// and template, the ships on the sea and the army a prebuilt level gives the player. The levels
/// come from the backend (ServerManager.loadCampainLevels), or are built from the editor's level
/// objects (CombatCreatorManager.buildCampaignLevel).
/// </summary>
[Serializable]
public class CampainLevel
{
	public enum NPCType { HERO, ALLY, VIP, BUILDING, TORNADO }

	public int levelNum;
	public int mapId;
	public int researchLevel;
	public int lootGold;
	public int lootMana;
	public int lootXP;
	public float powerForce;
	public GameMode.MODE mode;
	// IASpellOpponent.ProfileSpell name; the enemy hero's spell levels, "l1,l2,..." by SpellName.
	public string heroProfile = string.Empty;
	public string heroTemplate = string.Empty;
	public List<CampaignShip> shipOnTerrain = new List<CampaignShip>();
	public List<Ship> prebuildArmy = new List<Ship>();

	public CampainLevel()
	{
	}

	/// <summary>
	/// A level of the backend's list: levelNum, mapId, researchLevel, lootGold, lootMana, lootXP,
	/// powerForce, mode (a GameMode.MODE name), heroProfile, heroTemplate, shipOnTerrain (objects:
	/// ship, position "(x, y, z)", type (an NPCType name), wave, waypoints) and prebuildArmy (ships).
	/// </summary>
	public CampainLevel(DatabaseObject dbo)
	{
		levelNum = dbo.GetInt("levelNum");
		mapId = dbo.GetInt("mapId", 0);
		researchLevel = dbo.GetInt("researchLevel", 0);
		lootGold = dbo.GetInt("lootGold", 0);
		lootMana = dbo.GetInt("lootMana", 0);
		lootXP = dbo.GetInt("lootXP", 0);
		powerForce = dbo.GetFloat("powerForce", 0f);
		mode = (GameMode.MODE)Enum.Parse(typeof(GameMode.MODE), dbo.GetString("mode", GameMode.MODE.ATTACK.ToString()));
		heroProfile = dbo.GetString("heroProfile", string.Empty);
		heroTemplate = dbo.GetString("heroTemplate", string.Empty);
		DatabaseArray ships = dbo.GetArray("shipOnTerrain");
		if (ships != null) {
			for (int i = 0; i < ships.Count; i++) {
				shipOnTerrain.Add(new CampaignShip(ships.GetObject(i)));
			}
		}
		DatabaseArray army = dbo.GetArray("prebuildArmy");
		if (army != null) {
			for (int i = 0; i < army.Count; i++) {
				prebuildArmy.Add(new Ship(army.GetObject(i)));
			}
		}
	}

	/// <summary>
	/// The stars the player won on each level, by index (level 1 first), from his record
	/// (User.campainLevelStars, "3,2,0"), as long as the campaign at least: 0 for a level not won.
	/// </summary>
	public static int[] getActualTemplate()
	{
		string[] won = Player.instance.userData.campainLevelStars.Split(',');
		int levels = CombatCreatorManager.instance.campainLevels.FindAll(l => l.levelNum < 9990).Count;
		int[] stars = new int[Math.Max(won.Length, levels)];
		for (int i = 0; i < won.Length; i++) {
			int.TryParse(won[i], out stars[i]);
		}
		return stars;
	}

	/// <summary>
	/// The level as the backend's list holds it, as the constructor above reads it.
	/// </summary>
	public DatabaseObject toDatabaseObject()
	{
		DatabaseArray ships = new DatabaseArray();
		foreach (CampaignShip ship in shipOnTerrain) {
			ships.Add(ship.toDatabaseObject());
		}
		DatabaseArray army = new DatabaseArray();
		foreach (Ship ship in prebuildArmy) {
			army.Add(ship.toDatabaseObject());
		}
		return new DatabaseObject().Set("levelNum", levelNum).Set("mapId", mapId).Set("researchLevel", researchLevel)
			.Set("lootGold", lootGold).Set("lootMana", lootMana).Set("lootXP", lootXP).Set("powerForce", powerForce)
			.Set("mode", mode.ToString()).Set("heroProfile", heroProfile).Set("heroTemplate", heroTemplate)
			.Set("shipOnTerrain", ships).Set("prebuildArmy", army);
	}

	public static string formatPosition(Vector3 position)
	{
		return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", position.x, position.y, position.z);
	}

	/// <summary>
	/// "(x, y, z)", as the levels store positions.
	/// </summary>
	public static Vector3 parsePosition(string text)
	{
		string[] parts = text.Replace("(", string.Empty).Replace(")", string.Empty).Split(',');
		return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
	}
}

using System;
using UnityEngine;
using PlayerIOClient;

/// <summary>
/// A boat of the player, as stored in the player's "Boats" document.
/// </summary>
[Serializable]
public class Ship
{
	// hero is the king; values 1 to 10 are the harbour's boats in the order the harbour unlocks them.
	public enum ShipType { hero, light, gunner, artillerie, support, iceCube, flamer, rocketer, kamikaze, sniper, lazer, tower, freighter, submarine, ally }

	public string id;
	// Empty when the player never renamed it.
	public string name;
	public ShipType type;
	public int level;
	// Grid slot of the boat.
	public int position;
	public bool alive;
	// A sunk boat can be repaired or rescued for a while after this date.
	public DateTime lastFight;
	// Diamonds to rescue the boat once sunk.
	public int rezCost;
	public int xp;
	// Fights the boat took part in, and times it was rescued.
	public int fights;
	public int rezCounter;
	// Loot the boat carries home, and the boats the record stands for (one a record).
	public float capacity;
	public int number = 1;

	// A boat made by a level or a prefab (ShipData, CampaignShipBuilder).
	public Ship()
	{
		name = string.Empty;
		alive = true;
	}

	/// <summary>
	/// A copy of this record: the battle's boat gets its own, so the battle does not change the
	/// player's fleet.
	/// </summary>
	public Ship clone()
	{
		return (Ship)MemberwiseClone();
	}

	/// <summary>
	/// type is stored as the ShipType name ("gunner"), as the server's ship messages send it.
	/// </summary>
	public Ship(DatabaseObject dbo)
	{
		id = dbo.GetString("id", dbo.Key);
		name = dbo.GetString("name", string.Empty);
		type = (ShipType)Enum.Parse(typeof(ShipType), dbo.GetString("type"));
		level = dbo.GetInt("level");
		position = dbo.GetInt("position", 0);
		alive = dbo.GetBool("alive", true);
		lastFight = dbo.GetDateTime("lastFight", DateTime.MinValue);
		rezCost = dbo.GetInt("rezCost", 0);
		xp = dbo.GetInt("xp", 0);
		fights = dbo.GetInt("fights", 0);
		rezCounter = dbo.GetInt("rezCounter", 0);
		capacity = dbo.GetFloat("capacity", 0f);
	}

	/// <summary>
	/// A ship of a campaign level, as the constructor above reads it.
	/// </summary>
	public DatabaseObject toDatabaseObject()
	{
		return new DatabaseObject().Set("id", id).Set("name", name).Set("type", type.ToString()).Set("level", level)
			.Set("position", position).Set("alive", alive).Set("xp", xp);
	}
}

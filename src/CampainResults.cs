using System;
using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// One campaign battle of a player, from the CampainResults table: the level played, whether it was
/// won, the rating and xp it gave, and the boats used and lost (arrays of boat entries, as in a
/// Boats document).
/// </summary>
public class CampainResults
{
	// The result's key in the CampainResults table (a session's Campain action names it).
	public string campainResultId;
	public string playerId;
	public int level;
	public bool win;
	public float rating;
	public DateTime date;
	public int xpWon;
	// Power force of the fleet the player fought with.
	public float powerForce;
	public List<Ship> shipsUsed = new List<Ship>();
	public List<Ship> shipsLost = new List<Ship>();

	public CampainResults(DatabaseObject dbo)
	{
		campainResultId = dbo.Key;
		playerId = dbo.GetString("playerId", string.Empty);
		powerForce = dbo.GetFloat("powerForce", 0f);
		level = dbo.GetInt("level", 0);
		win = dbo.GetBool("win", false);
		rating = dbo.GetFloat("rating", 0f);
		date = dbo.GetDateTime("date", DateTime.MinValue);
		xpWon = dbo.GetInt("xpWon", 0);
		shipsUsed = Ships(dbo.GetArray("shipsUsed"));
		shipsLost = Ships(dbo.GetArray("shipsLost"));
	}

	// A missing array is an empty list.
	public static List<Ship> Ships(DatabaseArray array)
	{
		List<Ship> ships = new List<Ship>();
		if (array != null) {
			for (int i = 0; i < array.Count; i++) {
				ships.Add(new Ship(array.GetObject(i)));
			}
		}
		return ships;
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;
using PlayerIOClient;

/// <summary>
/// A special spot of the combat grid (an attack spot, a parking spot...), unlocked at a shipyard
/// level. Read from the island properties ("gridPowers" entries: id as the GridPowerId name,
/// availableLevel, positions: the grid positions it covers, bonus and malus: the percents it gives
/// and takes).
/// </summary>
public class GridPower
{
	public enum GridPowerId { none, attackSpot, defenseSpot, sniperSpot, runnerSpot, happySpot, lethalSpot, hammerSpot, championSpot, parkingSpot }

	public GridPowerId id;
	// Shipyard level from which the spot is available.
	public int availableLevel;
	public List<int> positions = new List<int>();
	public float bonus;
	public float malus;

	public GridPower(DatabaseObject dbo)
	{
		id = (GridPowerId)Enum.Parse(typeof(GridPowerId), dbo.GetString("id"));
		availableLevel = dbo.GetInt("availableLevel", 0);
		DatabaseArray cells = dbo.GetArray("positions");
		for (int i = 0; cells != null && i < cells.Count; i++) {
			positions.Add(cells.GetInt(i));
		}
		bonus = dbo.GetFloat("bonus", 0f);
		malus = dbo.GetFloat("malus", 0f);
	}

	public bool containsPosition(int position)
	{
		return positions.Contains(position);
	}
}

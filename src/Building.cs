using System;
using UnityEngine;

/// <summary>
/// A building of the player's island. Its level is the level of the building's "buildingLevel"
/// research (same id); Player keeps it in step when that research completes.
/// </summary>
public class Building
{
	public string id;
	public int level;
	// How many workers the building takes at its level (Player.maxAffectablePeasants[level]).
	public int maxAffectablePeasants;

	public Building(string id, int level, int maxAffectablePeasants)
	{
		this.id = id;
		this.level = level;
		this.maxAffectablePeasants = maxAffectablePeasants;
	}
}

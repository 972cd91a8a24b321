using System;
using System.Collections.Generic;
using PlayerIOClient;
using UnityEngine;

/// <summary>
/// A ship of a campaign level: where it starts, what it is (an enemy or an ally, the VIP to escort,
/// a building, a tornado), the wave it comes with (0: at the start) and, for the VIP and the
/// tornados, the waypoints it follows. A VIP's and a building's health travels in ship.xp, a
/// tornado's DPS in ship.xp and its speed in ship.level.
/// </summary>
[Serializable]
public class CampaignShip
{
	public Ship ship;
	public Vector3 position;
	public CampainLevel.NPCType type;
	public int wave;
	public List<Vector3> waypoints = new List<Vector3>();

	public CampaignShip()
	{
	}

	public CampaignShip(DatabaseObject dbo)
	{
		ship = new Ship(dbo.GetObject("ship"));
		position = CampainLevel.parsePosition(dbo.GetString("position", "(0, 0, 0)"));
		type = (CampainLevel.NPCType)Enum.Parse(typeof(CampainLevel.NPCType), dbo.GetString("type", CampainLevel.NPCType.HERO.ToString()));
		wave = dbo.GetInt("wave", 0);
		DatabaseArray points = dbo.GetArray("waypoints");
		if (points != null) {
			for (int i = 0; i < points.Count; i++) {
				waypoints.Add(CampainLevel.parsePosition(points.GetString(i)));
			}
		}
	}

	public DatabaseObject toDatabaseObject()
	{
		DatabaseArray points = new DatabaseArray();
		foreach (Vector3 point in waypoints) {
			points.Add(CampainLevel.formatPosition(point));
		}
		return new DatabaseObject().Set("ship", ship.toDatabaseObject()).Set("position", CampainLevel.formatPosition(position))
			.Set("type", type.ToString()).Set("wave", wave).Set("waypoints", points);
	}
}

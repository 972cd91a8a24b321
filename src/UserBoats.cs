using System;
using System.Collections.Generic;
using UnityEngine;
using PlayerIOClient;

/// <summary>
/// The boats of one player: that player's "Boats" document (keyed by the user id), whose "ships"
/// array holds one entry per boat.
/// </summary>
public class UserBoats
{
	public string userId;
	public List<Ship> ships = new List<Ship>();

	public UserBoats(DatabaseObject dbo)
	{
		userId = dbo.Key;
		DatabaseArray array = dbo.GetArray("ships");
		if (array != null) {
			for (int i = 0; i < array.Count; i++) {
				ships.Add(new Ship(array.GetObject(i)));
			}
		}
	}
}

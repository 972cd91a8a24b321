using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The screen before a battle where the rival's fleet is shown. A bombarded rival ship (a tap on a
/// BombardableComponent) is sunk before the fight: it does not join the battle.
/// </summary>
public class SelectOpponentUI : MonoBehaviour
{
	public List<ShipData> bombardedShips = new List<ShipData>();

	public void bombardShip(ShipData ship)
	{
		ship.ship.alive = false;
		bombardedShips.Add(ship);
	}
}

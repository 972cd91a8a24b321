using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The board of the player's boats: one ShipLine each (the lines it holds). A line tells it when
/// it is selected, and when its boat is given up.
/// </summary>
public class ShipBoardUI : MonoBehaviour
{
	public List<ShipLine> lines = new List<ShipLine>();
	public ShipLine selectedLine;

	void shipLineSelected(ShipLine line)
	{
		selectedLine = line;
	}

	/// <summary>
	/// The line of a boat given up leaves the board.
	/// </summary>
	public void destroyShip(string shipId)
	{
		ShipLine line = lines.Find(l => l != null && l.shipUnit.ship.id == shipId);
		if (line != null) {
			lines.Remove(line);
			if (selectedLine == line) {
				selectedLine = null;
			}
			Destroy(line.gameObject);
		}
	}
}

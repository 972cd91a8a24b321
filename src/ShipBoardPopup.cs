using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A boat's board: its name (which the player may change) and level, for the ship set before its
/// Start.
/// </summary>
public class ShipBoardPopup : MonoBehaviour
{
	public Ship ship;
	public Text shipName;
	public Text shipLevel;

	void Start()
	{
		shipName.text = ship.name;
		shipLevel.text = ship.level.ToString();
	}
}

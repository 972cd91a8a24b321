using UnityEngine;

/// <summary>
/// One of the player's boats in the list of boats he may lend a friend (SelectGiftBoatUI); its
/// button lends it.
/// </summary>
public class BoatGiftLine : MonoBehaviour
{
	public UILabel shipName;
	public UILabel shipLevel;

	public Ship ship;
	private SelectGiftBoatUI giftUI;

	public void init(SelectGiftBoatUI giftUI, Ship ship)
	{
		this.giftUI = giftUI;
		this.ship = ship;
		if (shipName != null) {
			shipName.text = string.IsNullOrEmpty(ship.name) ? GameLocalization.instance.Get("Research_" + ship.type + "_Title") : ship.name;
		}
		if (shipLevel != null) {
			shipLevel.text = ship.level.ToString();
		}
	}

	public void giveShip()
	{
		giftUI.giveShip(ship.id);
	}
}

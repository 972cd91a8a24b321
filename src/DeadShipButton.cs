using UnityEngine;

/// <summary>
/// One sunk ship's row in the harbour popup (NGUI): the ship, its rescue cost, description and icon.
/// </summary>
public class DeadShipButton : MonoBehaviour
{
	public ShipData ship;
	public UILabel gemCost;
	public UILabel description;
	public UISprite shipIcon;
}

using UnityEngine;

/// <summary>
/// The data of one boat object: its Ship (the player's or the level's record of the boat) and how
/// the boat is shown (icon, size in menus, grid mark). Sits on the boat's root with BoatUnit and
/// TeamLayerManager.
/// </summary>
public class ShipData : MonoBehaviour
{
	public Ship ship;
	public Sprite shipIcon;
	// Scale given to the boat's model when it is shown in a menu.
	public float sizeInUI = 1f;
	// Mark of the grid spot the boat stands on; none when it stands on no special spot.
	[HideInInspector]
	public GridPower.GridPowerId currentPower = GridPower.GridPowerId.none;

	// The battle grid: the depth of the boat's row (-1 off the grid) and the index of its cell.
	[HideInInspector]
	public int positionGrid = -1;
	[HideInInspector]
	public int realPosition;
	// A boat taken out of the battle: it no longer counts for its team and is not resurrected.
	[HideInInspector]
	public bool removedFromFight;

	public void setPositionGrid(int depth)
	{
		positionGrid = depth;
	}

	public void setRealPosition(int cellIndex)
	{
		realPosition = cellIndex;
	}

	public bool isRemoveFromFight()
	{
		return removedFromFight;
	}

	/// <summary>
	/// Takes the look of a boat prefab's data (icon and menu size); the ship stays this one's.
	/// </summary>
	public void cloneShipDataUI(ShipData model)
	{
		shipIcon = model.shipIcon;
		sizeInUI = model.sizeInUI;
	}
}

using UnityEngine;

/// <summary>
/// A boat the player placed on the battle grid before the fight: its ship and the cell it stands on
/// (null while held elsewhere, such as the friend's gift slot).
/// </summary>
public class MoveableGridElement : MonoBehaviour
{
	public ShipData shipData;
	public GridCell currentCell;
}

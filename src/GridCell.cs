using UnityEngine;

/// <summary>
/// A cell of a battle grid (GridGenerator): its index on the grid and its row.
/// </summary>
public class GridCell : MonoBehaviour
{
	public int index;
	// Rows count from the front of the grid (0) to its back.
	public int row;

	/// <summary>
	/// How deep in the fleet the cell is: its row, which orders the boats' HUDs.
	/// </summary>
	public int getDepthPosition()
	{
		return row;
	}

	// Cells a row holds: GridGenerator's columns, as the fleets' grids are made.
	public const int cellsPerRow = 5;

	/// <summary>
	/// The row of a grid position, the grid's cells being numbered row by row (GridGenerator).
	/// </summary>
	public static int getDepthPosition(int position)
	{
		return position / cellsPerRow;
	}
}

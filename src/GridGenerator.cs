using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle grid where fleets are placed: columns x rows cells, cellSize apart, as children of
/// this object, numbered row by row from its front-left corner. init makes them the first time.
/// </summary>
public class GridGenerator : MonoBehaviour
{
	public int columns = 5;
	public int rows = 3;
	public float cellSize = 30f;
	public GameObject cellPrefab;

	private List<GridCell> cells = new List<GridCell>();

	public void init()
	{
		cells.RemoveAll(c => c == null);
		if (cells.Count > 0)
			return;
		cells.AddRange(GetComponentsInChildren<GridCell>());
		if (cells.Count > 0)
			return;
		for (int i = 0; i < columns * rows; i++) {
			GameObject go = cellPrefab != null ? Instantiate(cellPrefab) : new GameObject("Cell" + i);
			go.transform.SetParent(transform, false);
			go.transform.localPosition = new Vector3((i % columns - (columns - 1) / 2f) * cellSize, 0f, -(i / columns) * cellSize);
			GridCell cell = go.GetComponent<GridCell>() ?? go.AddComponent<GridCell>();
			cell.index = i;
			cell.row = i / columns;
			cells.Add(cell);
		}
	}

	/// <summary>
	/// The cell of that index; the last cell for an index past the grid.
	/// </summary>
	public GameObject getCell(int index)
	{
		init();
		GridCell cell = cells.Find(c => c.index == index);
		if (cell == null)
			cell = cells[cells.Count - 1];
		return cell.gameObject;
	}
}

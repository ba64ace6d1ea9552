/*
 * Passes one cell count to a 3D grid and to all six face grids, or per-axis counts to the face
 * grids alone.
 */
using UnityEngine;

public class GridSystem : MonoBehaviour 
{
	// Number Of Cells
	[Header ("Level Settings")]
	public int numberOfCells;

	[Header ("List of Grid Controllers")]
	public Grid3DController grid3D;
	public GridController positiveX;
	public GridController positiveY;
	public GridController positiveZ;
	public GridController negativeX;
	public GridController negativeY;
	public GridController negativeZ;

	// Setting the Grid
	public void SetGrids(int _numberOfCells)
	{
		numberOfCells = _numberOfCells;
		grid3D.Set3DGrid (numberOfCells);
		positiveX.SetGrid(numberOfCells);
		positiveY.SetGrid(numberOfCells);
		positiveZ.SetGrid(numberOfCells);
		negativeX.SetGrid(numberOfCells);
		negativeY.SetGrid(numberOfCells);
		negativeZ.SetGrid(numberOfCells);
	}

	/// <summary>
	/// Index 0 sizes both x faces, 1 both y faces and 2 both z faces, so the array needs at least
	/// three entries; grid3D and numberOfCells are left as they were.
	/// </summary>
	public void SetMixedGrids(int[] numberOfCells)
	{
		positiveX.SetGrid(numberOfCells[0]);
		positiveY.SetGrid(numberOfCells[1]);
		positiveZ.SetGrid(numberOfCells[2]);
		negativeX.SetGrid(numberOfCells[0]);
		negativeY.SetGrid(numberOfCells[1]);
		negativeZ.SetGrid(numberOfCells[2]);
	}
}

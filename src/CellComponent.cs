using UnityEngine;

public class CellComponent
{
	// Row 
	public int row;
	// Column
	public int column;
	// Grid Face
	public CubemapFace cubemapFace;
	// Is Occupied?
	public int isOccupied;
	// Cell Positions
	public float xOffset;
	public float yOffset;
	public float zOffset;
	public Vector3 cellPosition;

	// Sets the cell position, row and column.
	public void SetCharacteristics(float _xOffset, float _yOffset, float _zOffset, CubemapFace _gridFace, int _row, int _column)
	{
		xOffset = _xOffset;
		yOffset = _yOffset;
		zOffset = _zOffset;
		// Vector3 is a struct, so cellPosition is a copy of the offsets and is not updated if they
		// change later.
		cellPosition = new Vector3(xOffset, yOffset, zOffset);
		cubemapFace = _gridFace;
		row = _row;
		column = _column;
	}
}

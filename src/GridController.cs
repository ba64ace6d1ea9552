/*
 * Lays out a square grid of cell records on one face of a cube centred on this object's position.
 * SetGrid stores the cell count and allocates collisionPoints. CreateGrid then picks a fill method
 * by gridFace, and that method walks rows and columns, creating one CellComponent per cell at its
 * centre and recording the row and column coordinates. SetCollisionPoints copies collisionPoints
 * into each cell's isOccupied, so it must run after CreateGrid has filled cellArray.
 */
using UnityEngine;

public class GridController : MonoBehaviour 
{
	// Grid Face
	public CubemapFace gridFace;
	// Cell Size
	public float gridSize;
	// Number Of Cell, don't put grid bigger than like 20 guys
	public int numberOfCells;
	// Grids, which saves the cell positions and characteristics
	public CellComponent[,] cellArray;
	/// <summary>
	/// Flat row-major copy of occupancy, numberOfCells squared long; entry i*numberOfCells+j
	/// belongs to cellArray[i,j].
	/// </summary>
	public int[] collisionPoints;
	/// <summary>
	/// Coordinate of each row along the face's vertical axis, indexed by row.
	/// </summary>
	public float[] rowArray;
	/// <summary>
	/// Coordinate of each column along the face's horizontal axis; every row rewrites the same
	/// values.
	/// </summary>
	public float[] columnArray;

	/// <summary>
	/// Cursors shared by all the fill methods and reset at the start of each, so they only hold
	/// meaning during a fill.
	/// </summary>
	private float xOffset;
	private float yOffset;
	private float zOffset;
	private float distanceBetweenCells;
	/// <summary>
	/// Centre of the first cell: the face centre shifted by half the grid, less half a cell. With
	/// gridSize 4, 4 cells and centre 0, the spacing is 1 and centres run -1.5, -0.5, 0.5, 1.5.
	/// </summary>
	private float xOffsetZero;
	private float yOffsetZero;

	//Draw Gizzmos
	public bool showGizmos;

	void Start()
	{

	}

	// Set The Grid
	public void SetGrid(int _numberOfCells)
	{
		numberOfCells = _numberOfCells;
		collisionPoints = new int[numberOfCells * numberOfCells];

		// Cells must exist before occupancy is copied into them.
		CreateGrid();
		SetCollisionPoints();
	}

	//Creating Grid
	public void CreateGrid()
	{
		cellArray = new CellComponent[numberOfCells,numberOfCells];
		rowArray = new float[numberOfCells];
		columnArray = new float[numberOfCells];
		
		// A face value outside these six cases fills nothing, leaving every cellArray entry null.
		switch(gridFace)
		{
			case CubemapFace.PositiveX: 
				FillFacePosXGrid();
				break;
			case CubemapFace.PositiveY: 
				FillFacePosYGrid();
				break;
			case CubemapFace.PositiveZ: 
				FillFacePosZGrid();
				break;
			case CubemapFace.NegativeX: 
				FillFaceNegXGrid();
				break;
			case CubemapFace.NegativeY: 
				FillFaceNegYGrid();
				break;
			case CubemapFace.NegativeZ: 
				FillFaceNegZGrid();
				break;
		}
	}

	// Filling grid.
	public void FillFacePosXGrid()
	{
		distanceBetweenCells = gridSize/numberOfCells;
		// On this face columns run along world z and rows along world y, with world x fixed; the
		// characteristics call gets the fixed x first and the column's z last.
		xOffsetZero = transform.position.z - (gridSize/2) + (distanceBetweenCells/2);
		yOffsetZero = transform.position.y + (gridSize/2) - (distanceBetweenCells/2);
		xOffset = xOffsetZero;
		yOffset = yOffsetZero;
		zOffset = transform.position.x;
		
		//Rows
		for(int i = 0; i < numberOfCells; i++)
		{	
			//Columns
			for(int j = 0; j < numberOfCells; j++)
			{
				columnArray[j] = xOffset;
				CellComponent cell = new CellComponent();
				cell.SetCharacteristics(zOffset,yOffset,xOffset, gridFace, i, j);
				cellArray[i,j] = cell;
				xOffset = xOffset + distanceBetweenCells;
			} 
			
			// After a row, record its height, rewind the column cursor and step one cell down.
			rowArray[i] = yOffset;
			xOffset = xOffsetZero;
			yOffset = yOffset - distanceBetweenCells;
		}
	}

	public void FillFacePosYGrid()
	{
		distanceBetweenCells = gridSize/numberOfCells;
		xOffsetZero = transform.position.x - (gridSize/2) + (distanceBetweenCells/2);
		yOffsetZero = transform.position.z + (gridSize/2) - (distanceBetweenCells/2);
		xOffset = xOffsetZero;
		yOffset = yOffsetZero;
		zOffset = transform.position.y;
		
		//Rows
		for(int i = 0; i < numberOfCells; i++)
		{	
			//Columns
			for(int j = 0; j < numberOfCells; j++)
			{
				columnArray[j] = xOffset;
				CellComponent cell = new CellComponent();
				cell.SetCharacteristics(xOffset,zOffset,yOffset, gridFace, i, j);
				cellArray[i,j] = cell;
				xOffset = xOffset + distanceBetweenCells;
			} 
			
			rowArray[i] = yOffset;
			xOffset = xOffsetZero;
			yOffset = yOffset - distanceBetweenCells;
		}
	}
	
	public void FillFacePosZGrid()
	{
		distanceBetweenCells = gridSize/numberOfCells;
		// Columns start at the positive x edge and step toward negative x.
		xOffsetZero = transform.position.x + (gridSize/2) - (distanceBetweenCells/2);
		yOffsetZero = transform.position.y + (gridSize/2) - (distanceBetweenCells/2);
		xOffset = xOffsetZero;
		yOffset = yOffsetZero;
		zOffset = transform.position.z;
		
		//Rows
		for(int i = 0; i < numberOfCells; i++)
		{	
			//Columns
			for(int j = 0; j < numberOfCells; j++)
			{
				columnArray[j] = xOffset;
				CellComponent cell = new CellComponent();
				cell.SetCharacteristics(xOffset,yOffset,zOffset, gridFace, i, j);
				cellArray[i,j] = cell;
				xOffset = xOffset - distanceBetweenCells;
			} 
			
			rowArray[i] = yOffset;
			xOffset = xOffsetZero;
			yOffset = yOffset - distanceBetweenCells;
		}
	}
	
	public void FillFaceNegXGrid()
	{
		distanceBetweenCells = gridSize/numberOfCells;
		// Columns run along world z, from the positive edge toward negative z.
		xOffsetZero = transform.position.z + (gridSize/2) - (distanceBetweenCells/2);
		yOffsetZero = transform.position.y + (gridSize/2) - (distanceBetweenCells/2);
		xOffset = xOffsetZero;
		yOffset = yOffsetZero;
		zOffset = transform.position.x;
		
		//Rows
		for(int i = 0; i < numberOfCells; i++)
		{	
			//Columns
			for(int j = 0; j < numberOfCells; j++)
			{
				columnArray[j] = xOffset;
				CellComponent cell = new CellComponent();
				cell.SetCharacteristics(zOffset,yOffset,xOffset, gridFace, i, j);
				cellArray[i,j] = cell;
				xOffset = xOffset - distanceBetweenCells;
			} 
			
			rowArray[i] = yOffset;
			xOffset = xOffsetZero;
			yOffset = yOffset - distanceBetweenCells;
		}
	}
	
	public void FillFaceNegYGrid()
	{
		distanceBetweenCells = gridSize/numberOfCells;
		xOffsetZero = transform.position.x - (gridSize/2) + (distanceBetweenCells/2);
		// Rows start at the negative z edge and step toward positive z, the only face whose rows
		// increase.
		yOffsetZero = transform.position.z - (gridSize/2) + (distanceBetweenCells/2);
		xOffset = xOffsetZero;
		yOffset = yOffsetZero;
		zOffset = transform.position.y;
		
		//Rows
		for(int i = 0; i < numberOfCells; i++)
		{	
			//Columns
			for(int j = 0; j < numberOfCells; j++)
			{
				columnArray[j] = xOffset;
				CellComponent cell = new CellComponent();
				cell.SetCharacteristics(xOffset,zOffset,yOffset, gridFace, i, j);
				cellArray[i,j] = cell;
				xOffset = xOffset + distanceBetweenCells;
			} 
			
			rowArray[i] = yOffset;
			xOffset = xOffsetZero;
			yOffset = yOffset + distanceBetweenCells;
		}
	}
	
	public void FillFaceNegZGrid()
	{
		distanceBetweenCells = gridSize/numberOfCells;
		// Same layout as the positive z face, except that columns step toward positive x.
		xOffsetZero = transform.position.x - (gridSize/2) + (distanceBetweenCells/2);
		yOffsetZero = transform.position.y + (gridSize/2) - (distanceBetweenCells/2);
		xOffset = xOffsetZero;
		yOffset = yOffsetZero;
		zOffset = transform.position.z;
		
		//Rows
		for(int i = 0; i < numberOfCells; i++)
		{
			//Columns
			for(int j = 0; j < numberOfCells; j++)
			{
				columnArray[j] = xOffset;
				CellComponent cell = new CellComponent();
				cell.SetCharacteristics(xOffset,yOffset,zOffset, gridFace, i, j);
				cellArray[i,j] = cell;
				xOffset = xOffset + distanceBetweenCells;
			}
			
			rowArray[i] = yOffset;
			xOffset = xOffsetZero;
			yOffset = yOffset - distanceBetweenCells;
		}
	}
	
	//Filling Collision information
	public void SetCollisionPoints()
	{
		// Walks collisionPoints in the same row-major order as the loops, so index equals
		// i*numberOfCells+j.
		int index = 0;
		
		//Rows
		for(int i = 0; i < numberOfCells; i++)
		{	
			//Columns
			for(int j = 0; j < numberOfCells; j++)
			{
				cellArray[i,j].isOccupied = collisionPoints[index];
				index++;
			} 	
		}
	}
}

using UnityEngine;

public class Cell3DComponent
{
    //Offset values
    public int xOffset;
    public int yOffset;
    public int zOffset;

    //Value which is showing whether Cell already has an object on it
    public int isOccupied;

    public Vector3 cellPosition;

	public Cell3DComponent () {
		
	}

    //Function what we use to define a Cell characteristic
    public void SetCharacteristics(Vector3 _cellPosition,int _xOffset,int _yOffset,int _zOffset)
    {
        //Set Offset values
        xOffset = _xOffset;
        yOffset = _yOffset;
        zOffset = _zOffset;

        //Set cell position
        cellPosition = _cellPosition;
    }
}

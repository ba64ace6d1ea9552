using UnityEngine;

public class Grid3DController : MonoBehaviour {

    public float gridSize;
    public int numberOfCells;
    public Cell3DComponent[,,] cell3DArray;

    float distanceBetweenCells;
    Vector3 gridStartingPosition;
    Vector3 cellPosition;

    //Define the 3D Grid
    public void Set3DGrid(int _numberOfCells)
    {
        numberOfCells = _numberOfCells;

        distanceBetweenCells = gridSize / numberOfCells;
        gridStartingPosition = transform.position;
        cellPosition = gridStartingPosition;
        Create3DGrid();
    }

    //Define the Grid with Grid Cell Components
    public void Create3DGrid()
    {
        //Initialize the Cell Array
        cell3DArray = new Cell3DComponent[numberOfCells, numberOfCells, numberOfCells];

        //x value needs to be set first, otherwise there will be unnecessary offset on x
        for (int i = 0; i < numberOfCells; i++)
        {
            if (i == 0)
            {
                cellPosition.x -= distanceBetweenCells / 2;
            }
            else
            {
                cellPosition.x -= distanceBetweenCells;
            }

            //Set the Y values
            for (int j = 0; j < numberOfCells; j++)
            {
                if (j == 0)
                {
                    cellPosition.y = gridStartingPosition.y;
                    cellPosition.y -= distanceBetweenCells / 2;
                }
                else
                {
                    cellPosition.y -= distanceBetweenCells;
                }

                //Set the Z values
                for (int k = 0; k < numberOfCells; k++)
                {

                    if (k == 0)
                    {
                        cellPosition.z = gridStartingPosition.z;
                        cellPosition.z += distanceBetweenCells / 2;
                    }
                    else
                    {
                        cellPosition.z += distanceBetweenCells;
                    }

                    //Create a new Cell Component
                    Cell3DComponent myCell = new Cell3DComponent();

                    // The cell component is set up with the defined values
                    myCell.SetCharacteristics(cellPosition, i, j, k);

                    cell3DArray[i, j, k] = myCell;
                }
            }
        }
    }
}

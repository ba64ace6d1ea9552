/*
 * Puts a copy of dummyGO at each grid cell listed in loadObject, using Grid3DController's cell
 * positions.
 */
using UnityEngine;

public class Level3DSystem : MonoBehaviour {

    public Vector3[] loadObject;
    public GameObject dummyGO;
    Grid3DController grid3DController;
    void Start ()
    {
        grid3DController = FindObjectOfType<Grid3DController>();
    }

    void LoadObject()
    {
        for (int i = 0; i < loadObject.Length; i++)
        {
            GameObject newObject = Instantiate(dummyGO);
            // The components are cast to int as indices, so each one must lie inside the built
            // cell3DArray.
            newObject.transform.position = grid3DController.cell3DArray[(int)loadObject[i].x, (int)loadObject[i].y, (int)loadObject[i].z].cellPosition;
        }
    }
}

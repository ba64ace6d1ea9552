using UnityEngine;

public class SelectableComponent : MonoBehaviour
{
	// Size of the piece in cells
	public int numberOfRows;
	public int numberOfColumns;
	// Size of a cell
	public float modelScale;
	// 1 where the piece has a cell
	public int[,] collisionCheckData;
	// Cell of the top left corner
	public int locationRow;
	public int locationColumn;

	public void DisablePiece()
	{
		SetColliders(false);
	}

	public void EnablePiece()
	{
		SetColliders(true);
	}

	private void SetColliders(bool isEnabled)
	{
		foreach(Transform cube in transform)
		{
			cube.GetComponent<Collider>().enabled = isEnabled;
		}
	}
}

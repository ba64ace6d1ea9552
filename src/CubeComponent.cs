using UnityEngine;

public class CubeComponent : MonoBehaviour
{
	//All game systems
	public Transform allSystems;

	// Piece of this cube picked
	public void SelectPiece()
	{
		allSystems.SendMessage("OnPieceDrag", transform.parent.GetComponent<SelectableComponent>());
	}

	// Piece of this cube dropped
	public void DeselectPiece()
	{
		allSystems.SendMessage("OnPieceDrop");
	}
}

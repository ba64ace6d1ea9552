using UnityEngine;

public class UIEndlessUnlockComponent : MonoBehaviour
{
	// Node that announces the endless mode
	public GameObject endlessNode;

	/// <summary>
	/// This only shows the node; nothing here hides it again.
	/// </summary>
	public void ActivateEndlessNode()
	{
		endlessNode.SetActive(true);
	}
}

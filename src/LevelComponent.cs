/*
 * Holds one level's state, file, neighbours, difficulty and face, and reports itself to allSystems
 * through OnSelectLevel when a touch begins on its collider.
 */
using UnityEngine;

public class LevelComponent : MonoBehaviour
{
	public enum LevelState
	{
		LOCKED,
		UNCOMPLETED,
		COMPLETED
	}

	public LevelState state;
	public string levelFile;
	public Transform[] adjacentLevels;
	// Index into the difficulty materials
	public int difficulty;
	public CubemapFace levelCubemapFace;
	//All game systems
	public Transform allSystems;

	// The tapped level selects itself
	private void Update()
	{
		if(Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
		{
			RaycastHit hit;
			// Only the first touch is tested, and only the nearest collider hit counts.
			if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(0).position), out hit) && hit.transform == transform)
			{
				allSystems.SendMessage("OnSelectLevel", this);
			}
		}
	}
}

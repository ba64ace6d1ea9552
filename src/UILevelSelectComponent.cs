/*
 * Holds the data for one level-select button: its file, lock and inner flags, which of three faces
 * are finished, the levels it unlocks and its images.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelSelectComponent : MonoBehaviour
{
	public int id;
	public string fileName;
	public bool levelUnlocked;
	public bool innerLevel;
	public bool[] finishedFaces = new bool[3];
	public UILevelSelectComponent[] levelsToUnlock;

	[Header("Images")]
	public GameObject[] levelFaces = new GameObject[3];
	public Image cubeOutline;
	public Image numberBorder;
	public Image innerBorder;
	public Image cubeBorder;

	// Opens the level to be played
	public void EnableLevel()
	{
		levelUnlocked = true;
		// Setting only the flag would leave the button unclickable, so both change together.
		GetComponent<Button>().interactable = true;
	}
}

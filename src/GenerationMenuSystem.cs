/*
 * Runs the generated-level menu. On Start it reads saved level-selection progress to raise the
 * EndlessUnlocked preference, then locks size buttons to match. It restores the last size and
 * inner-piece choice from PlayerPrefs, highlights the size, and places the settings bar at its
 * lowered position. Picking a size or toggling the inner piece stores the choice and sends
 * Generate or GenerateWithInnerPiece to this GameObject. currentState drives both the settings-bar
 * slide and the scale swap between the logo and generation cubes. Each animation keeps its own
 * Coroutine handle, so a new toggle stops the old one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using IO = System.IO;
using SimpleJSON;

public class GenerationMenuSystem : MonoBehaviour
{

	public Text tapToPlayText;

	public Sprite lockedSprite;

	public Button[] gameButtons;
	public Image[] innerButtonImages;
	public RectTransform referenceBar;
	public RectTransform settingsBar;

	public float animationTime;
	public AnimationCurve animationCurve;

	public ColorBlock[] buttonColors;

	public Transform logoCube;
	public Transform generationCube;

	private bool innerButtonToggle;
	/// <summary>
	/// Sizes 3 to 5 map to gameButtons 0 to 2 through currentSize - 3.
	/// </summary>
	private int currentSize = 3;
	private Color[] gameColors;
	private Vector3 startPosition;
	private Vector3 targetPosition;

	private Coroutine settingsBarSequence;
	private Coroutine cubeSwapSequence;

	private bool currentState;

	private JSONNode levelSelectionNode;

	void Start()
	{
		LoadLevelSelectionNode();
		SetEndlessUnlocks();

		// Must run before SetOlderSettings, because PaintInnerButton reads gameColors.
		SetGameColors();
		SetStartingPositions();
		DisableButtons();
		SetOlderSettings();
		HighlightSelectedSize();

		// The bar starts lowered, matching currentState false.
		settingsBar.position = targetPosition;

		// When the preference is 1, the raised state is applied at once without animation.
		if (PlayerPrefs.GetInt("LoadsFromGeneration", 0) == 1)
		{
			ToggleSettingsBarInstant();
		}
	}

	public void GenerateLevel(int levelSize)
	{
		tapToPlayText.text = I2.Loc.ScriptLocalization.TAP_TO_PLAY;

		PlayerPrefs.SetInt("GeneratedLevelSize", levelSize);
		currentSize = levelSize;
		HighlightSelectedSize();
		if (!innerButtonToggle)
		{
			// The chosen size goes as the message argument to components on this GameObject.
			this.SendMessage("Generate", currentSize);
		}
		else
		{
			this.SendMessage("GenerateWithInnerPiece", currentSize);
		}
		InputEnable();
	}

	private void HighlightSelectedSize()
	{
		// Resets the three size buttons before highlighting one. For example, currentSize 4 gives
		// gameButtons[1] the colors in buttonColors[1]. Sizes outside 3 to 5 would index out of
		// range.
		for (int i = 0; i < 3; i++)
		{
			gameButtons[i].colors = buttonColors[0];
		}

		gameButtons[currentSize - 3].colors = buttonColors[1];
	}

	private void ToggleSettingsBar()
	{
		// Stops an unfinished slide, so the new one starts from wherever the bar currently is.
		if (settingsBarSequence != null)
		{
			StopCoroutine(settingsBarSequence);
			settingsBarSequence = null;
		}

		// true means raised, at startPosition; false means lowered, at targetPosition.
		currentState = !currentState;
		settingsBarSequence = StartCoroutine(SettingsBarSequence(currentState));

		SetGameColors();
		SwapCubes();
	}

	private void ToggleSettingsBarInstant()
	{
		currentState = !currentState;

		// Uses scheme 1, the same scheme that SetGameColors reads from.
		ColorSystem.instance.selectedColorSchemeID = 1;
		ColorSystem.instance.PaintScene();

		settingsBar.position = startPosition;
		this.SendMessage("MovePlayBarInstant");

		logoCube.localScale = Vector3.zero;
		// 5.25 is the full scale that CubeSwapSequence uses for the visible cube.
		generationCube.localScale = Vector3.one * 5.25f;
	}

	private void SetStartingPositions()
	{
		startPosition = settingsBar.position;
		// For example, a reference bar 100 units tall puts the lowered position 300 units below
		// the start on y.
		targetPosition = startPosition - new Vector3(0.0f, referenceBar.rect.height * 3.0f, 0.0f);
	}

	private void SetGameColors()
	{
		gameColors = new Color[3];

		for (int i = 0; i < gameColors.Length; i++)
		{
			// Copies the first three colors of scheme 1 for the inner-piece button.
			gameColors[i] = ColorSystem.instance.colorSchemes[1].colors[i];
		}
	}

	private void SwapCubes()
	{
		if (cubeSwapSequence != null)
		{
			StopCoroutine(cubeSwapSequence);
			cubeSwapSequence = null;
		}
		cubeSwapSequence = StartCoroutine(CubeSwapSequence(currentState));
	}

	private void DisableButtons()
	{
		// EndlessUnlocked 0 locks buttons 1 and 2, 1 unlocks button 1 only, and 2 unlocks both.
		// Button 0 is never locked.
		if(PlayerPrefs.GetInt("EndlessUnlocked",0) >= 1)
		{
			gameButtons[1].interactable = true;
		}else{
			gameButtons[1].interactable = false;
			gameButtons[1].GetComponent<Image>().sprite = lockedSprite;
		}

		if(PlayerPrefs.GetInt("EndlessUnlocked",0) == 2)
		{
			gameButtons[2].interactable = true;
		}else{
			gameButtons[2].interactable = false;
			gameButtons[2].GetComponent<Image>().sprite = lockedSprite;
		}
	}

	public void ToggleInnerButton()
	{
		if (!innerButtonToggle)
		{
			innerButtonToggle = true;
			PaintInnerButton();
		}
		else
		{
			innerButtonToggle = false;
			PaintInnerButton();
		}

		// Stored as 0 or 1. SetOlderSettings reads it back on the next Start.
		PlayerPrefs.SetInt("GeneratedLevelInner", System.Convert.ToInt32(innerButtonToggle));
		// Regenerates at once with the new inner-piece choice.
		GenerateLevel(currentSize);
		InputEnable();
	}

	private void InputEnable()
	{
		this.SendMessage("SetMouseLock", false);
	}

	private void PaintInnerButton()
	{
		if (innerButtonToggle)
		{
			for (int i = 0; i < innerButtonImages.Length; i++)
			{
				// Each image takes its own scheme color, so innerButtonImages must not be longer
				// than gameColors (3).
				innerButtonImages[i].color = gameColors[i];
			}
		}
		else
		{
			for (int i = 0; i < innerButtonImages.Length; i++)
			{
				innerButtonImages[i].color = gameColors[0];
			}
		}
	}

	private void SetOlderSettings()
	{
		innerButtonToggle = PlayerPrefs.GetInt("GeneratedLevelInner", 0) == 1 ? true : false;
		currentSize = PlayerPrefs.GetInt("GeneratedLevelSize", 3);

		PaintInnerButton();
	}
	
	private Vector3 Curve(float delta, Vector3 startVector, Vector3 endVector, AnimationCurve animationCurve)
	{
		// Scales the start-to-end difference by the curve's value at delta. For example, start 0,
		// end 10 and a curve value of 0.5 give 5. Curve values outside 0 to 1 overshoot.
		return ((endVector - startVector) * animationCurve.Evaluate(delta)) + startVector;
	}
	
	IEnumerator SettingsBarSequence(bool value)
	{
		Vector3 start = settingsBar.position;
		Vector3 target;
		if (value)
		{
			target = startPosition;
		}
		else
		{
			target = targetPosition;
		}

		float lerpValue = 0.0f;
		while (lerpValue < 1.0f)
		{
			settingsBar.position = Curve(lerpValue, start, target, animationCurve);
			
			yield return null;
			lerpValue += Time.deltaTime / animationTime;
		}
		
		settingsBar.position = target;
		// Clearing the handle tells ToggleSettingsBar there is nothing left to stop.
		settingsBarSequence = null;
	}

	IEnumerator CubeSwapSequence(bool value)
	{
		Vector3[] startPositions = new Vector3[2];
		Vector3[] targetPositions = new Vector3[2];
		startPositions[0] = logoCube.localScale;
		startPositions[1] = generationCube.localScale;
		bool isRecolored = false;

		if (!value)
		{
			targetPositions[0] = Vector3.one * 5.25f;
			targetPositions[1] = Vector3.zero;
		}
		else
		{
			targetPositions[0] = Vector3.zero;
			targetPositions[1] = Vector3.one * 5.25f;
		}
		
		float lerpValue = 0.0f;
		// Uses <= rather than <, so a frame that lands exactly on 1 still updates the scale.
		while (lerpValue <= 1.0f)
		{
			logoCube.localScale = Curve(lerpValue, startPositions[0], targetPositions[0], animationCurve);
			generationCube.localScale = Curve(lerpValue, startPositions[1], targetPositions[1], animationCurve);
			// Recolors materials only once, in the first frame at or past about the halfway point
			// in time.
			if (lerpValue >= 0.49f && !isRecolored)
			{
				ColorSystem.instance.RecolorMaterials();
				isRecolored = true;
			}
			yield return null;
			lerpValue += Time.deltaTime / animationTime;
		}
		
		logoCube.localScale = targetPositions[0];
		generationCube.localScale = targetPositions[1];
		cubeSwapSequence = null;
	}


	private void SetEndlessUnlocks()
	{
		// EndlessUnlocked only ever rises. It goes from 0 to 1 if level 9 or 10 passes
		// IsLevelUnlocked. The second check rereads the value, so a single call can go from 0
		// straight to 2.
		if(PlayerPrefs.GetInt("EndlessUnlocked",0) == 0)
		{
			if(IsLevelUnlocked(9) || IsLevelUnlocked(10))
			{
				PlayerPrefs.SetInt("EndlessUnlocked", 1);
			}
		}

		if(PlayerPrefs.GetInt("EndlessUnlocked",0) <= 1)
		{
			if(IsLevelUnlocked(30) || IsLevelUnlocked(31))
			{
				PlayerPrefs.SetInt("EndlessUnlocked", 2);
			}
		}
	}

	private void LoadLevelSelectionNode()
	{
		// The file name includes IntroSystem.VERSION. If the file is absent, the node stays null
		// and no level counts as unlocked.
		string levelSelectionFilePath = Application.persistentDataPath + "/" + "version_" + IntroSystem.VERSION + "_level_selection.json";
		
		if (IO.File.Exists(levelSelectionFilePath))
		{
			string json = IO.File.ReadAllText(levelSelectionFilePath);
			levelSelectionNode = JSON.Parse(json);
		}
	}

	private bool IsLevelUnlocked(int index)
	{
		if (levelSelectionNode == null)
		{
			return false;
		}

		// A level counts only if entries 0, 1 and 2 under its key all equal "True" exactly; the
		// comparison is case-sensitive.
		return string.Compare( (string) levelSelectionNode[index.ToString()][0], "True", false) == 0 && string.Compare( (string) levelSelectionNode[index.ToString()][1], "True", false) == 0 && string.Compare( (string) levelSelectionNode[index.ToString()][2], "True", false) == 0;
	}
}

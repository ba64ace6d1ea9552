/*
 * Maps level ids to level files and builds scenes 4 and 6. Scene 4 is a UI scroll of 51 level
 * buttons with a line prefab, two endless-mode notices, a rate menu and ending credits. Scene 6
 * places twelve level cubes over three faces stacked down the y axis and links each cube to the
 * levels it opens. Both scenes use LevelFile for their files and end with a fade whose back button
 * returns to scene 2.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	// The game's levels: 50 that unlock one another and the final one that 50 completed open
	public const int LevelCount = 51;

	// Level id (1..) -> its file: the tutorial first, then the classic files in turn
	public static string LevelFile(int id)
	{
		// For id 1 the result is level_0_01.json. From id 2 onwards the result cycles through four
		// files: id 2 → level_1_01, id 5 → level_1_04, id 6 → level_1_01 again.
		return id == 1 ? "level_0_01.json" : "level_1_0" + ((id - 2) % 4 + 1) + ".json";
	}

	// Scene 4: the scroll of level buttons, the rate menu and the ending credits
	static void BuildLevelSelection()
	{
		Transform cameraPivot = Obj("CameraPivot").transform;
		MainCamera(cameraPivot, new Vector3(0, 0, -10), Vector3.zero);
		Transform canvas = Canvas();
		Image background = Picture("Background", canvas, 540, 960, 1080, 1920);

		// The rate menu is ready before the level selection asks it for the rate
		GameObject systems = Obj("Systems");
		// The colour system here only paints the background image.
		Colors(systems, new Material[0], new Image[] { background });
		RateMenuSystem rate = systems.AddComponent<RateMenuSystem>();
		UILevelSelectionSystem selection = systems.AddComponent<UILevelSelectionSystem>();
		systems.AddComponent<HighScoreSystem>();
		systems.AddComponent<AnalyticsSystem>();

		// The scroll view: its content moves; the levels and the lines between them sit on it
		RectTransform scrollView = UI("ScrollView", canvas, 540, 960, 1080, 1920);
		selection.scrollRect = scrollView.gameObject.AddComponent<ScrollRect>();
		selection.levelSelectionView = UI("LevelSelectionView", scrollView, 540, 960, 1080, 10260);
		selection.lines = UI("Lines", selection.levelSelectionView, 540, 960, 1080, 10260);
		selection.levels = UI("Levels", selection.levelSelectionView, 540, 5310, 1080, 10260);
		selection.animationCurve = Curve();
		selection.tweenTime = 0.3f;
		selection.levelUnlockTime = 0.2f;
		selection.lineTime = 0.3f;
		selection.circleTime = 0.2f;
		// 0..2 face colors (from ColorSystem), 3 locked, 4 unlocked, 5 empty face
		Color locked = new Color(0.35f, 0.35f, 0.4f);
		// The first three colours are white placeholders.
		selection.faceColors = new Color[] { Color.white, Color.white, Color.white, locked, Color.white, new Color(0.5f, 0.5f, 0.55f) };

		RectTransform line = UI("UILine", null, 0, 0, 0, 8);
		line.gameObject.AddComponent<Image>();
		UILineComponent lineComponent = line.gameObject.AddComponent<UILineComponent>();
		lineComponent.imageRectTransform = line;
		lineComponent.lineWidth = 8;
		Host.MakeAsset(line.gameObject);
		// The 8-unit height matches lineWidth; the prefab's position is fixed by the selection
		// system when it is instantiated.
		selection.uiLinePrefab = line.gameObject;

		// Level buttons snake up the scroll, level 1 at the bottom
		UILevelSelectComponent[] buttons = new UILevelSelectComponent[LevelCount];
		for(int i = 0; i < LevelCount; i++)
		{
			// Buttons zigzag through the column pattern centre, right, centre, left, 170 units
			// apart from y 300. For example, i = 5 lands at (790, 1150).
			float x = 540 + 250 * (i % 4 == 1 ? 1 : i % 4 == 3 ? -1 : 0), y = 300 + 170 * i;
			Button press = Press((i + 1).ToString(), selection.levels, x, y);
			// Only level 1 starts pressable and unlocked.
			press.interactable = i == 0;
			UILevelSelectComponent level = buttons[i] = press.gameObject.AddComponent<UILevelSelectComponent>();
			level.id = i + 1;
			level.fileName = LevelFile(i + 1);
			level.levelUnlocked = i == 0;
			// Every twelfth level (12, 24, 36, 48) is an inner level and shows its inner border.
			level.innerLevel = i % 12 == 11;
			for(int f = 0; f < 3; f++)
			{
				// The three face markers sit 40 units apart around the button centre and start
				// hidden.
				level.levelFaces[f] = Picture("Face" + f, press.transform, x - 40 + 40 * f, y, 40, 40).gameObject;
				level.levelFaces[f].SetActive(false);
			}
			level.cubeOutline = Picture("CubeOutline", press.transform, x, y, 140, 140);
			level.numberBorder = Picture("NumberBorder", press.transform, x, y - 80, 60, 60);
			level.innerBorder = Picture("InnerBorder", press.transform, x, y, 60, 60);
			level.innerBorder.gameObject.SetActive(level.innerLevel);
			level.cubeBorder = Picture("CubeBorder", press.transform, x, y, 160, 160);
			// The border starts unfilled.
			level.cubeBorder.fillAmount = 0;
			level.cubeOutline.color = level.numberBorder.color = level.innerBorder.color = locked;
			Label("Number", level.numberBorder.transform, x, y - 80, level.id.ToString(), 60, 60);
		}
		for(int i = 0; i < LevelCount; i++)
		{
			// Levels 1 to 49 each open the next one; level 50 and the final level 51 open nothing
			// through this list.
			buttons[i].levelsToUnlock = i < 49 ? new UILevelSelectComponent[] { buttons[i + 1] } : new UILevelSelectComponent[0];
		}
		selection.finalLevel = buttons[50];

		// Opening levels 9 or 10, then 30 or 31, announces the endless mode, beside the level on its side with room
		selection.endlessUnlockLevels = new UILevelSelectComponent[] { buttons[8], buttons[9], buttons[29], buttons[30] };
		selection.endlessUnlockComponents = new UIEndlessUnlockComponent[2];
		for(int e = 0; e < 2; e++)
		{
			// The notice goes 300 units toward the side with room. Level 9 sits at x 540, so its
			// notice goes to 840; level 30 sits at 790, so its notice goes to 490.
			Vector3 near = buttons[e == 0 ? 8 : 29].transform.position;
			UIEndlessUnlockComponent unlock = selection.endlessUnlockComponents[e] = Obj("EndlessUnlock" + e, selection.levelSelectionView).AddComponent<UIEndlessUnlockComponent>();
			unlock.endlessNode = Label("EndlessNode", unlock.transform, near.x + (near.x > 540 ? -300 : 300), near.y, "ENDLESS", 300, 100).gameObject;
			unlock.endlessNode.SetActive(false);
		}

		// Rate menu: the question slides in from the left, the three buttons from below
		rate.androidAppId = "com.belnomex.lvl";
		rate.iosAppId = "1263424242";
		Transform holder = UI("RateMenuHolder", canvas, 540, 960, 1080, 1920);
		rate.rateMenuHolder = holder.gameObject;
		rate.rateFadePanel = Picture("RateFadePanel", holder, 540, 960, 1080, 1920);
		rate.rateFadePanel.color = new Color(0, 0, 0, 0);
		rate.referenceBar = UI("ReferenceBar", holder, 540, 960, 800, 150);
		rate.rateUsQuestion = Label("RateUsQuestion", holder, 540, 1300);
		rate.rateMenuElements = new RectTransform[4];
		rate.rateMenuElements[0] = rate.rateUsQuestion.rectTransform;
		string[] answers = { "RATE", "LATER", "NO, THANKS" };
		for(int r = 1; r <= 3; r++)
		{
			// Buttons step down 180 units from y 920, and each is registered under
			// "RateMenuSystem.RateButton r" for clicks.
			Button answer = Press("RateButton" + r, holder, 540, 1100 - 180 * r, "RateMenuSystem.RateButton " + r);
			Label("Text", answer.transform, 540, 1100 - 180 * r, answers[r - 1], 400, 100);
			rate.rateMenuElements[r] = (RectTransform)answer.transform;
		}
		rate.tweenTime = 0.3f;
		rate.travelTime = 0.5f;
		rate.curve1 = rate.curve2 = Curve();
		// The whole rate menu stays hidden until the rate menu system shows it.
		rate.rateMenuHolder.SetActive(false);

		// Ending credits: the thanks scroll up to the reference
		rate.endingPanel = UI("EndingPanel", canvas, 540, 960, 1080, 1920).gameObject;
		rate.endingCanvasGroup = rate.endingPanel.AddComponent<CanvasGroup>();
		rate.endingCanvasGroup.alpha = 0;
		// The thanks start below the screen at y -300; the reference at 2200 is above the 1920
		// top.
		rate.thanksScroller = Label("ThanksScroller", rate.endingPanel.transform, 540, -300, "THANKS FOR PLAYING").rectTransform;
		rate.thanksScrollerReference = UI("ThanksScrollerReference", rate.endingPanel.transform, 540, 2200, 800, 100);
		rate.endingPanel.SetActive(false);

		Fade(systems, cameraPivot, 2);
	}

	// Scene 6: level cubes two abreast down a column of faces; the camera moves along it
	static void BuildLevelSelection3D()
	{
		Transform cameraPivot = Obj("CameraPivot").transform;
		MainCamera(cameraPivot, new Vector3(0, 0, -10), Vector3.zero);
		LevelSelectionMovementSystem movement = cameraPivot.gameObject.AddComponent<LevelSelectionMovementSystem>();
		movement.cameraPivot = cameraPivot;
		movement.animationCurve = Curve();
		movement.bottomLimit = -8;
		// The limits bracket the faces placed at y 0, -4 and -8.
		movement.topLimit = 0;

		GameObject systems = Obj("Systems");
		LevelSelectionSystem selection = systems.AddComponent<LevelSelectionSystem>();
		selection.loadSavedFile = true;
		selection.levelsTransform = Obj("Levels").transform;
		selection.difficultyMetarials = new Material[] { new Material(new Color(0.3f, 0.8f, 0.35f)), new Material(new Color(1f, 0.55f, 0.1f)), new Material(new Color(0.9f, 0.2f, 0.25f)), new Material(Color.white) };
		Material locked = new Material(new Color(0.35f, 0.35f, 0.4f));

		CubemapFace[] faces = { CubemapFace.PositiveZ, CubemapFace.PositiveX, CubemapFace.PositiveY };
		List<LevelComponent> all = new List<LevelComponent>();
		for(int f = 0; f < faces.Length; f++)
		{
			Transform face = Obj(faces[f].ToString(), selection.levelsTransform, new Vector3(0, -4 * f, 0)).transform;
			// n continues from the cubes already made, so each face adds four cubes; face 1 adds
			// levels 5 to 8.
			for(int n = all.Count; n < 4 * f + 4; n++)
			{
				// Even n goes left and odd n goes right; n / 2 % 2 picks the upper or lower row.
				// For example, n = 6 on face 1 sits at (-0.8, -4.8).
				GameObject cube = Obj((n + 1).ToString(), face, new Vector3(n % 2 == 0 ? -0.8f : 0.8f, 0.8f - 1.6f * (n / 2 % 2) - 4 * f, 0));
				cube.transform.localScale = Vector3.one * 0.8f;
				cube.AddComponent<BoxCollider>();
				cube.AddComponent<MeshRenderer>().material = locked;
				cube.AddComponent<TweenComponent>();
				LevelComponent level = cube.AddComponent<LevelComponent>();
				level.allSystems = systems.transform;
				level.levelFile = LevelFile(n + 1);
				// The difficulty is the face index.
				level.difficulty = f;
				level.levelCubemapFace = faces[f];
				// Only the first cube starts open; all others start locked.
				level.state = n == 0 ? LevelComponent.LevelState.UNCOMPLETED : LevelComponent.LevelState.LOCKED;
				all.Add(level);
			}
		}
		// A level opens the one beside it and the one below it
		for(int n = 0; n < all.Count; n++)
		{
			List<Transform> adjacent = new List<Transform>();
			// Even cubes open their right-hand neighbour, and every cube opens the one two places
			// on when it exists. For example, cube 10 opens only 11, and cube 11 opens nothing.
			if(n % 2 == 0)
			{
				adjacent.Add(all[n + 1].transform);
			}
			if(n + 2 < all.Count)
			{
				adjacent.Add(all[n + 2].transform);
			}
			all[n].adjacentLevels = adjacent.ToArray();
		}
		Fade(systems, cameraPivot, 2);
	}
}

using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	// The scroll views' EventTriggers: BeginDrag (true) and EndDrag (false) go to the callback; the host drags their content
	public static readonly Dictionary<ScrollRect, Action<bool>> Drags = new Dictionary<ScrollRect, Action<bool>>();

	const float BarWidth = 1080, BarHeight = 200;

	// Scene 2: the logo cube turning, the play bar (classic, swiped right to endless) at the bottom, the settings bar
	// (language and reset, store, share and scores, credits) at the top, the endless settings rising from below
	static void BuildMenu()
	{
		Transform cameraPivot = Obj("CameraPivot").transform;
		MainCamera(null, new Vector3(0, 0, -20), Vector3.zero);
		Transform cubePivot = Obj("CubePivot", cameraPivot).transform;
		Material[] materials = { new Material(), new Material(), new Material() };
		Transform logoCube = MenuCube("LogoCube", cubePivot, materials, 5.25f);
		Transform generationCube = MenuCube("GenerationCube", cubePivot, materials, 0);

		// The systems, in the order their Start needs each other (MenuSystem lays the bars out first)
		GameObject systems = Obj("Systems");
		MenuSystem menu = systems.AddComponent<MenuSystem>();
		MenuFreeRotationSystem rotation = systems.AddComponent<MenuFreeRotationSystem>();
		GenerationMenuSystem generation = systems.AddComponent<GenerationMenuSystem>();
		systems.AddComponent<LevelGenerationSystem>();
		CreditsMenuSystem credits = systems.AddComponent<CreditsMenuSystem>();
		HighScoreSystem highScore = systems.AddComponent<HighScoreSystem>();

		rotation.cameraPivot = cameraPivot;
		rotation.cubePivot = cubePivot;
		rotation.borderColor = new Color(0.15f, 0.15f, 0.15f);

		Transform canvas = Canvas();
		List<Image> barImages = new List<Image>();
		RectTransform referenceBar = UI("ReferenceBar", canvas, 540, 960, BarWidth, BarHeight);
		menu.referenceBar = generation.referenceBar = referenceBar;
		menu.androidAppId = "com.belnomex.lvl";
		menu.animationTime = 2f;
		menu.restartAnimationTime = 0.3f;
		menu.restartAnimationCurve = Curve();
		menu.infoAnimationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.15f, 1), new Keyframe(0.85f, 1), new Keyframe(1, 0));
		menu.restartHoldTime = 3;
		menu.infoText = Label("InfoText", canvas, 540, 330, "", BarWidth, 100).rectTransform;

		// Play bar: classic (levels, classic leaderboard), endless (endless leaderboard and score)
		ScrollRect playView = View("PlayView", canvas, 150, systems, menu.SetPlayDragging);
		menu.playScrollView = playView;
		menu.playCenter = UI("PlayCenter", playView.transform, 540, 150, 10, 10);
		menu.playArrows = Arrows(playView);
		foreach(Image arrow in menu.playArrows)
		{
			// The arrows nudge outwards and back
			TweenAnimation nudge = arrow.gameObject.AddComponent<TweenAnimation>();
			nudge.animationType = AnimationType.Move;
			nudge.curve = Curve();
			nudge.startValues = arrow.transform.position;
			nudge.endValues = arrow.transform.position + new Vector3(arrow.transform.position.x < 540 ? -15 : 15, 0, 0);
			nudge.tweenTime = 0.6f;
			nudge.swapEndWithStart = true;
		}
		menu.playBarElements = BarElements(playView, 2, -1, barImages);
		menu.playBars = new RectTransform[2];
		string[] modes = { "CLASSIC", "ENDLESS" };
		for(int i = 0; i < 2; i++)
		{
			menu.playBars[i] = Label(modes[i], menu.playBarElements[i + 1], 540, 190, modes[i], 400).rectTransform;
		}
		Press("Play", menu.playBars[0], 340, 110, "FadeSystem.LoadWithFade 4");
		Press("ClassicScores", menu.playBars[0], 740, 110, "HighScoreSystem.ShowLeaderBoardClassic");
		Press("EndlessScores", menu.playBars[1], 740, 110, "HighScoreSystem.ShowLeaderBoardEndless");
		highScore.Text = Label("EndlessScoreText", menu.playBars[1], 340, 110, "", 300);

		// Settings bar: language and reset | store, share and scores | credits
		ScrollRect settingsView = View("SettingsView", canvas, 1770, systems, menu.SetDragging);
		menu.settingsScrollView = credits.scrollView = settingsView;
		menu.settingsCenter = UI("SettingsCenter", settingsView.transform, 540, 1770, 10, 10);
		menu.settingsArrows = Arrows(settingsView);
		menu.settingsBarElements = BarElements(settingsView, 3, 1, barImages);
		menu.settingsBars = new RectTransform[3];
		string[] settings = { "LanguageBar", "StoreBar", "CreditsBar" };
		for(int i = 0; i < 3; i++)
		{
			menu.settingsBars[i] = UI(settings[i], menu.settingsBarElements[i + 1], 540, 1770, BarWidth, BarHeight);
		}
		menu.languageImage = Press("Language", menu.settingsBars[0], 340, 1770, "MenuSystem.ChangeLanguage").GetComponent<Image>();
		menu.languageFlags = LocalizationManager.GetAllLanguages(true).ConvertAll(language => Art("Flag" + language)).ToArray();
		Buttons["MenuSystem.RestartCountdown false"] = Press("Reset", menu.settingsBars[0], 740, 1770, "MenuSystem.RestartCountdown true");
		Press("Store", menu.settingsBars[1], 290, 1770, "MenuSystem.GoToStorePage");
		Press("Share", menu.settingsBars[1], 540, 1770, "MenuSystem.ShareOnSocial");
		menu.scoresButton = Press("Scores", menu.settingsBars[1], 790, 1770, "HighScoreSystem.ShowAllLeaderBoards");

		// Credits: the team, their name and job below, the social button
		credits.members = new RectTransform[4];
		credits.names = new string[] { "Member 1", "Member 2", "Member 3", "Member 4" };
		for(int i = 0; i < 4; i++)
		{
			credits.members[i] = (RectTransform)Press("CreditMember" + i, menu.settingsBars[2], 100 + 180 * i, 1810, "CreditsMenuSystem.SelectTeamMember " + i).transform;
		}
		credits.textHolder = Label("CreditsText", menu.settingsBars[2], 460, 1710, "", 700);
		credits.textHolder.color = new Color(1, 1, 1, 0);
		credits.socialMediaButton = (RectTransform)Press("Social", menu.settingsBars[2], 950, 1770).transform;
		credits.travelTime = 0.3f;
		credits.fadeTime = 0.2f;

		// Endless settings: sizes 3, 4, 5 (locked until unlocked), the inner piece toggle; tap to play
		Image endless = Picture("EndlessSettings", canvas, 540, 500, BarWidth, BarHeight);
		barImages.Add(endless);
		endless.gameObject.AddComponent<InputDisableComponent>().allSystems = systems.transform;
		generation.settingsBar = endless.rectTransform;
		generation.gameButtons = new Button[3];
		for(int size = 3; size <= 5; size++)
		{
			generation.gameButtons[size - 3] = Press("Size" + size, endless.transform, 240 + 200 * (size - 3), 500, "GenerationMenuSystem.GenerateLevel " + size);
			generation.gameButtons[size - 3].GetComponent<Image>().sprite = Art("Size" + size);
		}
		Button inner = Press("InnerPiece", endless.transform, 840, 500, "GenerationMenuSystem.ToggleInnerButton");
		generation.innerButtonImages = new Image[3];
		for(int i = 0; i < 3; i++)
		{
			generation.innerButtonImages[i] = Picture("InnerPieceFace" + i, inner.transform, 790 + 50 * i, 500, 40, 40);
		}
		generation.lockedSprite = Art("Lock");
		ColorBlock selected = ColorBlock.defaultColorBlock;
		selected.normalColor = new Color(1f, 0.85f, 0.2f);
		generation.buttonColors = new ColorBlock[] { ColorBlock.defaultColorBlock, selected };
		generation.animationTime = 0.5f;
		generation.animationCurve = Curve();
		generation.logoCube = logoCube;
		generation.generationCube = generationCube;
		generation.tapToPlayText = Label("TapToPlayText", Press("TapToPlay", canvas, 540, 960, "FadeSystem.LoadWithFade 5").transform, 540, 960);

		Colors(systems, materials, barImages.ToArray());
		Fade(systems, cameraPivot, 9);
	}

	// A cube of the menu: three face colours the ColorSystem paints, each face with its border (tagged for its colour)
	static Transform MenuCube(string name, Transform parent, Material[] materials, float scale)
	{
		Transform cube = Obj(name, parent).transform;
		string[] faces = { "PosX", "NegX", "PosY", "NegY", "PosZ", "NegZ" };
		for(int f = 0; f < 6; f++)
		{
			Vector3 normal = Vector3.zero;
			normal[f / 2] = f % 2 == 0 ? 0.5f : -0.5f;
			GameObject face = Obj(name + "Face" + faces[f], cube, normal);
			face.AddComponent<MeshRenderer>().sharedMaterial = materials[f / 2];
			GameObject border = Obj(name + "Border" + faces[f], face.transform, normal);
			border.tag = "Border" + faces[f];
			border.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		}
		cube.localScale = Vector3.one * scale;
		return cube;
	}

	// A horizontal scroll view of bars; a finger on it keeps the cube still
	static ScrollRect View(string name, Transform canvas, float y, GameObject systems, Action<bool> dragging)
	{
		ScrollRect view = UI(name, canvas, 540, y, BarWidth, BarHeight).gameObject.AddComponent<ScrollRect>();
		view.vertical = false;
		view.gameObject.AddComponent<InputDisableComponent>().allSystems = systems.transform;
		Drags[view] = dragging;
		return view;
	}

	static Image[] Arrows(ScrollRect view)
	{
		float y = view.transform.position.y;
		return new Image[] { Picture(view.name + "ArrowLeft", view.transform, 40, y, 40, 80), Picture(view.name + "ArrowRight", view.transform, 1040, y, 40, 80) };
	}

	// The content (elements[0]) at its first bar and every bar authored in the view, pinned where MenuSystem lays them
	// out in a row: by their left edge going right (direction 1), by their right edge going left (-1)
	static RectTransform[] BarElements(ScrollRect view, int count, int direction, List<Image> images)
	{
		float y = view.transform.position.y;
		RectTransform[] elements = new RectTransform[count + 1];
		view.content = elements[0] = UI(view.name + "Content", view.transform, 540 - direction * BarWidth / 2, y, BarWidth * count, BarHeight);
		for(int i = 1; i <= count; i++)
		{
			Image bar = Picture(view.name + "Bar" + (i - 1), elements[0], elements[0].position.x, y, BarWidth, BarHeight);
			bar.rectTransform.pivot = new Vector2((1 - direction) / 2f, 0.5f);
			images.Add(bar);
			elements[i] = bar.rectTransform;
		}
		return elements;
	}
}

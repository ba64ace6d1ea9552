// The scenes of the build, made in code with the fields an inspector would set (Unity loads them from scene files).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// A name's index is the index Build takes; Program.Start loads index 0.
	/// </summary>
	public static readonly string[] Names = { "IntroScene", "LevelScene", "MenuScene", "TutorialScene", "2DLevelSelectionScene", "GeneratedLevelScene", "3DLevelSelectionScene" };

	// Buttons whose press is a call other than one on themselves: "Type.Method argument" -> button
	public static readonly Dictionary<string, Button> Buttons = new Dictionary<string, Button>();

	public static void Build(int index)
	{
		// Both registries are emptied so that clicks and drags only find the scene being built.
		Buttons.Clear();
		Drags.Clear();
		switch(index)
		{
			case 0: BuildIntro(); break;
			// Indexes not listed build nothing.
			case 1: case 3: case 5: BuildLevel(index); break;
			case 2: BuildMenu(); break;
			case 4: BuildLevelSelection(); break;
			case 6: BuildLevelSelection3D(); break;
		}
	}

	// Scene 0: the title, then the menu
	static void BuildIntro()
	{
		Transform cameraPivot = Obj("CameraPivot").transform;
		MainCamera(cameraPivot, new Vector3(0, 0, -10), Vector3.zero);
		GameObject systems = Obj("Systems");
		IntroSystem intro = systems.AddComponent<IntroSystem>();
		intro.leftReference = Obj("LeftReference", null, new Vector3(-1, 0, 0)).transform;
		intro.rightReference = Obj("RightReference", null, new Vector3(1, 0, 0)).transform;
		intro.title = Label("Title", Canvas(), 540, 960, "LVL").gameObject;
		intro.introTime = 2f;
		Fade(systems, cameraPivot, 9);
	}

	// Common parts
	public static GameObject Obj(string name, Transform parent = null, Vector3 position = default(Vector3))
	{
		GameObject gameObject = new GameObject(name);
		gameObject.transform.SetParent(parent, false);
		// Parenting happens first and the position is set afterwards in world space, so callers
		// pass screen or world coordinates, not local ones.
		gameObject.transform.position = position;
		return gameObject;
	}

	public static Camera MainCamera(Transform parent, Vector3 localPosition, Vector3 localEuler)
	{
		GameObject cameraObject = new GameObject("Main Camera");
		// The tag lets Camera.main find this camera, which Program.Show relies on.
		cameraObject.tag = "MainCamera";
		cameraObject.transform.SetParent(parent, false);
		cameraObject.transform.localPosition = localPosition;
		cameraObject.transform.localEulerAngles = localEuler;
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographicSize = 4f;
		return camera;
	}

	public static Transform Canvas()
	{
		// Each call makes a new full-screen canvas centred on the 1080x1920 screen; Fade adds its
		// own.
		return UI("Canvas", null, 540, 960, 1080, 1920);
	}

	// A UI element centred at (x, y) on the screen
	public static RectTransform UI(string name, Transform parent, float x, float y, float width, float height)
	{
		GameObject gameObject = new GameObject(name, typeof(RectTransform));
		RectTransform rect = (RectTransform)gameObject.transform;
		rect.SetParent(parent, false);
		rect.position = new Vector3(x, y, 0);
		// The element is centred at (x, y), and sizeDelta holds its width and height.
		rect.sizeDelta = new Vector2(width, height);
		return rect;
	}

	public static Image Picture(string name, Transform parent, float x, float y, float width = 200, float height = 100)
	{
		return UI(name, parent, x, y, width, height).gameObject.AddComponent<Image>();
	}

	public static Text Label(string name, Transform parent, float x, float y, string text = "", float width = 800, float height = 100)
	{
		Text label = UI(name, parent, x, y, width, height).gameObject.AddComponent<Text>();
		label.text = text;
		return label;
	}

	public static Button Press(string name, Transform parent, float x, float y, string register = null)
	{
		Image image = Picture(name, parent, x, y);
		Button button = image.gameObject.AddComponent<Button>();
		if(register != null)
		{
			// If a key is registered twice, the later button replaces the earlier one.
			Buttons[register] = button;
		}
		return button;
	}

	public static AnimationCurve Curve()
	{
		// Each call returns a new 0-to-1 ease-in-out curve, so curves are not shared unless one
		// result is assigned to several fields.
		return AnimationCurve.EaseInOut(0, 0, 1, 1);
	}

	public static Sprite Art(string name)
	{
		Sprite sprite = new Sprite();
		sprite.name = name;
		return sprite;
	}

	public static FadeSystem Fade(GameObject systems, Transform cameraPivot, int backMenuID)
	{
		FadeSystem fade = systems.AddComponent<FadeSystem>();
		fade.fadeTime = 0.3f;
		fade.cameraPivot = cameraPivot;
		fade.fadePanel = Picture("FadePanel", Canvas(), 540, 960, 1080, 1920);
		fade.fadePanel.color = Color.black;
		fade.isBackButtonEnabled = true;
		// backMenuID is the scene index that the back button returns to.
		fade.backMenuID = backMenuID;
		return fade;
	}

	public static ColorSystem Colors(GameObject systems, Material[] materials, Image[] uiImages)
	{
		ColorSystem colors = systems.AddComponent<ColorSystem>();
		Color orange = new Color(1f, 0.55f, 0.1f), green = new Color(0.3f, 0.8f, 0.35f), red = new Color(0.9f, 0.2f, 0.25f);
		colors.gameColors = new GameColor[3];
		Color[] faceColors = { orange, green, red };
		for(int i = 0; i < 3; i++)
		{
			colors.gameColors[i] = new GameColor();
			colors.gameColors[i].color = faceColors[i];
		}
		colors.colorSchemes = new ColorScheme[2];
		colors.colorSchemes[0] = new ColorScheme();
		// Scheme 0 repeats the three face colours and adds a dark fourth; scheme 1 has four other
		// colours.
		colors.colorSchemes[0].colors = new Color[] { orange, green, red, new Color(0.2f, 0.2f, 0.25f) };
		colors.colorSchemes[1] = new ColorScheme();
		colors.colorSchemes[1].colors = new Color[] { new Color(0.2f, 0.6f, 1f), new Color(0.6f, 0.3f, 0.9f), new Color(1f, 0.85f, 0.2f), new Color(0.1f, 0.1f, 0.3f) };
		colors.materials = materials;
		colors.uiImages = uiImages;
		return colors;
	}
}

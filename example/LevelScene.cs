/*
 * Builds scenes 1, 3 and 5, which are the classic, tutorial and generated levels. It creates a
 * camera on a pivot, a three-unit cube with six face grids, an inner grid, a collider body and two
 * piece prefabs, then the win, pause and share UI. Every system goes onto one Systems object, and
 * its fields are set from the objects made above. The scene index picks the colour scheme, the
 * after-win system, whether the tutorial animations are added and where the back button leads.
 * Clip makes the named, empty audio clips the audio system is given.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	// Scenes 1 (classic level), 3 (tutorial level) and 5 (generated level)
	static void BuildLevel(int index)
	{
		Transform cameraPivot = Obj("CameraPivot").transform;
		// Rotating -90 degrees about Y turns the camera's forward axis to -X, so from local (10,
		// 0, 0) it looks back at the pivot's origin.
		Camera camera = MainCamera(cameraPivot, new Vector3(10, 0, 0), new Vector3(0, -90, 0));

		// The cube: six faces with their grids, the inner grid, the body that stops rays, the pieces
		Transform cube = Obj("Cube").transform;
		BoxCollider body = Obj("Body", cube).AddComponent<BoxCollider>();
		// The faces sit at ±1.5, so the cube spans 3 units; the body at 2.9 stays just inside the
		// grids.
		body.size = Vector3.one * 2.9f;
		CubemapFace[] faces = { CubemapFace.PositiveX, CubemapFace.NegativeX, CubemapFace.PositiveY, CubemapFace.NegativeY, CubemapFace.PositiveZ, CubemapFace.NegativeZ };
		GridController[] grids = new GridController[6];
		for(int f = 0; f < 6; f++)
		{
			Vector3 normal = Vector3.zero;
			// f / 2 picks the axis (0,0,1,1,2,2 → x,y,z) and even f takes the positive side. For
			// example, f = 3 gives (0, -1.5, 0), which must match faces[3] = NegativeY, so the
			// faces array order and this formula go together.
			normal[f / 2] = f % 2 == 0 ? 1.5f : -1.5f;
			grids[f] = Obj("Grid" + faces[f], cube, normal).AddComponent<GridController>();
			grids[f].gridFace = faces[f];
			grids[f].gridSize = 3;
		}
		// The inner grid's origin is the cube corner (1.5, 1.5, -1.5).
		Grid3DController grid3D = Obj("Grid3D", cube, new Vector3(1.5f, 1.5f, -1.5f)).AddComponent<Grid3DController>();
		grid3D.gridSize = 3;
		Transform pieces = Obj("Pieces", cube).transform;

		Material pieceMaterial = new Material(Color.white);
		GameObject cubePrefab = Obj("PieceCube");
		cubePrefab.AddComponent<MeshRenderer>().material = pieceMaterial;
		cubePrefab.AddComponent<BoxCollider>();
		cubePrefab.AddComponent<CubeComponent>();
		Host.MakeAsset(cubePrefab);
		GameObject innerPrefab = Obj("InnerCube");
		innerPrefab.AddComponent<MeshRenderer>().material = new Material(Color.black);
		Host.MakeAsset(innerPrefab);

		// UI
		Transform canvas = Canvas();
		Text infoText = Label("InfoText", canvas, 540, 200);
		RectTransform shareReference = UI("ShareReference", canvas, 800, 400, 300, 150);
		// The order is continue, score, share: winMenu[0] and winMenu[1] receive labels below.
		// SharePanel has the same rect as shareReference.
		RectTransform[] winMenu = { UI("ContinuePanel", canvas, 540, 700, 600, 150), UI("ScorePanel", canvas, 300, 400, 300, 150), UI("SharePanel", canvas, 800, 400, 300, 150) };
		Text continueText = Label("ContinueText", winMenu[0], 540, 700, "CONTINUE");
		Text scoreText = Label("ScoreText", winMenu[1], 300, 400);
		Image pauseImage = Picture("PauseButton", canvas, 980, 1820, 100, 100);
		CanvasGroup pauseMenu = UI("PauseMenu", canvas, 540, 960, 1080, 1920).gameObject.AddComponent<CanvasGroup>();
		// The pause menu starts invisible and ignores input until the game menu system fades it
		// in.
		pauseMenu.alpha = 0;
		pauseMenu.interactable = false;
		// The hidden rect, centred at x 1300 with width 300, lies wholly right of the 1080-wide
		// screen; the holder starts there.
		RectTransform[] shareReferences = { UI("ShareHidden", canvas, 1300, 1820, 300, 100), UI("ShareShown", canvas, 800, 1820, 300, 100) };
		RectTransform shareHolder = UI("ShareHolder", canvas, 1300, 1820, 300, 100);

		// The systems, in the order their Awake and Start need each other
		GameObject systems = Obj("Systems");
		// No materials are passed, so this colour system only paints the pause image. Generated
		// levels take scheme 1, other levels take scheme 0.
		ColorSystem colors = Colors(systems, new Material[0], new Image[] { pauseImage });
		colors.selectedColorSchemeID = index == 5 ? 1 : 0;

		Level3DSystem level3D = systems.AddComponent<Level3DSystem>();
		level3D.dummyGO = innerPrefab;

		LevelSystem level = systems.AddComponent<LevelSystem>();
		level.cubePrefab = cubePrefab;

		GridSystem gridSystem = systems.AddComponent<GridSystem>();
		gridSystem.grid3D = grid3D;
		// These assignments rely on the grids array following the faces order above (0 PositiveX …
		// 5 NegativeZ).
		gridSystem.positiveX = grids[0];
		gridSystem.negativeX = grids[1];
		gridSystem.positiveY = grids[2];
		gridSystem.negativeY = grids[3];
		gridSystem.positiveZ = grids[4];
		gridSystem.negativeZ = grids[5];

		CameraSystem cameraSystem = systems.AddComponent<CameraSystem>();
		cameraSystem.mainCamera = camera;
		cameraSystem.gridControllers = grids;

		DragDropSystem dragDrop = systems.AddComponent<DragDropSystem>();
		dragDrop.pushAmount = 0.3f;
		dragDrop.parentPieces = pieces;

		FreeRotationSystem freeRotation = systems.AddComponent<FreeRotationSystem>();
		freeRotation.cameraPivot = cameraPivot;
		freeRotation.mainCamera = camera;
		freeRotation.leftReference = Obj("LeftReference", cube, new Vector3(0, 0, -1.5f)).transform;
		freeRotation.rightReference = Obj("RightReference", cube, new Vector3(0, 0, 1.5f)).transform;
		freeRotation.zoomInAtStart = true;

		AnimationSystem animation = systems.AddComponent<AnimationSystem>();
		animation.mainCamera = camera;
		// Obj sets the world position, so this child of the camera starts at the world origin, not
		// at the camera.
		animation.reference = Obj("Reference", camera.transform).transform;
		animation.curve = Curve();
		animation.animationTime = 0.2f;

		AudioSystem audio = systems.AddComponent<AudioSystem>();
		audio.audioSource = systems.AddComponent<AudioSource>();
		audio.clips = new AudioClip[] { Clip("Plop"), Clip("SuccessPlop"), Clip("FailPlop") };

		if(index == 5)
		{
			GenerationAfterWinSystem afterWin = systems.AddComponent<GenerationAfterWinSystem>();
			afterWin.cameraPivot = cameraPivot;
			afterWin.cubePivot = cube;
			afterWin.winMenuElements = winMenu;
			afterWin.continueText = continueText;
			afterWin.scoreText = scoreText;
			// The three curve fields share one AnimationCurve instance.
			afterWin.animationCurve = afterWin.continueAnimationCurve = afterWin.otherAnimationCurve = Curve();
			afterWin.tweenTime = 1f;
			afterWin.animationTime = 0.5f;
			// The endless score label sits in the score panel, below scoreText.
			systems.AddComponent<HighScoreSystem>().Text = Label("EndlessScoreText", winMenu[1], 300, 330);
		}
		else
		{
			AfterWinSystem afterWin = systems.AddComponent<AfterWinSystem>();
			afterWin.cameraPivot = cameraPivot;
			afterWin.cubePivot = cube;
			afterWin.winMenuElements = winMenu;
			afterWin.shareReference = shareReference;
			afterWin.infoText = infoText.rectTransform;
			afterWin.continueText = continueText;
			afterWin.animationCurve = afterWin.continueAnimationCurve = afterWin.otherAnimationCurve = afterWin.infoAnimationCurve = Curve();
			afterWin.tweenTime = 1f;
			afterWin.animationTime = 0.5f;
		}

		GameMenuSystem gameMenu = systems.AddComponent<GameMenuSystem>();
		gameMenu.pauseMenuCanvasGroup = pauseMenu;
		gameMenu.pauseImage = pauseImage;
		gameMenu.fadeTime = 0.2f;
		gameMenu.travelTime = 0.3f;
		gameMenu.references = shareReferences;
		gameMenu.shareHolder = shareHolder;

		TweenGameSystem tweenGame = systems.AddComponent<TweenGameSystem>();
		tweenGame.tweenTime = 1f;
		tweenGame.animationCurve = Curve();
		tweenGame.cubeTransform = cube;

		if(index == 3)
		{
			TutorialAnimationSystem tutorial = systems.AddComponent<TutorialAnimationSystem>();
			tutorial.moveAnimationCurve = tutorial.rotateAnimationCurve = tutorial.scaleAnimationCurve = tutorial.alphaShiftAnimationCurve = Curve();
			tutorial.tweenTime = 1f;
			tutorial.moveTransform = UI("TutorialSwipeHand", canvas, 540, 500, 100, 100);
			tutorial.rotateTransform = UI("TutorialRotateHand", canvas, 540, 500, 100, 100);
			tutorial.scaleTransform = UI("TutorialPressCircle", canvas, 540, 500, 100, 100);
			tutorial.alphaShiftImage = Picture("TutorialPressRing", canvas, 540, 500, 100, 100);
		}

		// Back goes to scene 2 (menu) from generated levels and to scene 4 (2D level selection)
		// from the others.
		Fade(systems, cameraPivot, index == 5 ? 2 : 4);
	}

	/// <summary>
	/// Each clip is new and empty apart from its name; the audio system gets them in the order
	/// Plop, SuccessPlop, FailPlop.
	/// </summary>
	static AudioClip Clip(string name)
	{
		AudioClip clip = new AudioClip();
		clip.name = name;
		return clip;
	}
}

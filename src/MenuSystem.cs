/*
 * Drives a swipeable menu made of a settings strip and a play strip. After a drag, each strip
 * snaps to the nearest bar, and the play strip's bar also picks the UI color scheme. Start sizes
 * both strips from a reference bar, allocates the distance arrays, hides the info label below its
 * resting spot, and hooks game-service events that toggle the scores button and sync the
 * endless-mode high score between PlayerPrefs and the leaderboard. Coroutines slide the info label
 * up and back for language changes and for a hold-to-reset countdown that deletes saved level
 * files. Many actions reach other components on the same GameObject through SendMessage.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SA.Common.Pattern;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using System.IO;

public class MenuSystem : MonoBehaviour
{
	public string iosAppId;
	public string androidAppId;

	public Button scoresButton;

	public RectTransform[] settingsBarElements;
	public RectTransform[] playBarElements;
	public RectTransform referenceBar;

	public RectTransform settingsCenter;
	public RectTransform playCenter;

	public ScrollRect settingsScrollView;
	public ScrollRect playScrollView;

	public RectTransform[] settingsBars;
	public RectTransform[] playBars;

	public RectTransform infoText;
    
	public float animationTime;
	public float restartAnimationTime;
	public AnimationCurve restartAnimationCurve;
	public AnimationCurve infoAnimationCurve;
	public int restartHoldTime;

	public Image[] settingsArrows;
	public Image[] playArrows;

	public Sprite[] languageFlags;

	public Image languageImage;

	/// <summary>
	/// Index 0 is the hidden spot below the label and index 1 its visible resting spot;
	/// SetInfoBarValues fills both in Start, so every info coroutine depends on Start having run.
	/// </summary>
	private Vector3[] infoBarPositions;

	/// <summary>
	/// One horizontal distance per bar, measured to the strip's center marker; refilled every frame
	/// while dragging and sized to the bar count in Start.
	/// </summary>
	private float[] settingsDistance;
	private float[] playDistance;

	private bool settingsDragging = false;
	private bool playDragging = false;

	/// <summary>
	/// Width of one bar, taken from referenceBar; snap targets are multiples of it, and both width
	/// setters assign the same value.
	/// </summary>
	private float barDistance;

	/// <summary>
	/// The min fields hold the snap target; the current fields hold the bar last settled on, which
	/// FindClosest penalises so a drag tends to move off it.
	/// </summary>
	private int minSettingsBarNum = 0;
	private int minPlayBarNum = 0;

	private int currentSettingsBarNum = 1;
	private int currentPlayBarNum = 1;

	private List<string> languages;

	private int currentLanguage;
	/// <summary>
	/// Index of the play bar whose scheme was last applied. It starts at 0, the same as
	/// minPlayBarNum, so the first snap does not trigger a switch.
	/// </summary>
	private int currentColorScheme;

	private Coroutine settingsArrowsCoroutine;
	private Coroutine playArrowsCoroutine;

	void Start()
	{
		// Button state is set from the current connection before subscribing, so a player who is
		// already signed in still gets an enabled button.
		if (Singleton<UM_GameServiceManager>.Instance.IsConnected)
		{
			EnableScoresButton();
		}
		else
		{
			DisableScoresButton();
		}
		
		// The distance arrays must exist before Update's first FindClosest call.
		SetPlayDistance();
		SetSettingsDistance();
		
		SetPlayBarWidth();
		SetSettingsBarWidth();
		
		SetInfoBarValues();
		
		UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
		UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
        // The order of this list sets the cycling order in ChangeLanguage and must match
        // languageFlags index for index.
        languages = LocalizationManager.GetAllLanguages(true);
		currentLanguage = languages.IndexOf(LocalizationManager.CurrentLanguage);
		
		SetLanguageIcon(currentLanguage);
	}

	/// <summary>
	/// Besides messaging other components, this freezes both scroll views so the strips cannot be
	/// dragged while input is off.
	/// </summary>
	void DisableGameInput()
	{
		SendMessage("DisableInputs");

		DisablePanel();
	}
	
	void EnableGameInput()
	{
		SendMessage("EnableInputs");
		
		EnablePanel();
	}

	/// <summary>
	/// The handler is subscribed before the request so it catches the result, and it removes itself
	/// afterwards; the request asks for one global, all-time, player-centred entry.
	/// </summary>
	void OnPlayerConnected()
	{
		UM_GameServiceManager.ActionScoresListLoaded += OnEndlessModeScoreLoaded;
		
		UM_GameServiceManager.Instance.LoadPlayerCenteredScores(
			"com.belnomex.lvl.leaderboards.scores_endless",
			1,
			UM_TimeSpan.ALL_TIME,
			UM_CollectionType.GLOBAL
			);
		
		EnableScoresButton();
	}

	void OnPlayerDisconnected()
	{
		DisableScoresButton();
	}

	/// <summary>
	/// Keeps the higher of the local and remote endless scores: local 120 against remote 90 submits
	/// 120, while local 50 against remote 90 stores 90 locally. A missing key reads as 0.
	/// Convert.ToInt32 throws if the long score exceeds int range.
	/// </summary>
	void OnEndlessModeScoreLoaded(UM_LeaderboardResult result)
	{
		if (result.IsSucceeded)
		{
			int localTarget = PlayerPrefs.GetInt("EndlessModeLocalScore");

			int playerTotal = Convert.ToInt32(
				UM_GameServiceManager.Instance.GetCurrentPlayerScore(
					result.Leaderboard,
					UM_TimeSpan.ALL_TIME,
					UM_CollectionType.GLOBAL).LongScore
				);

			if (localTarget > playerTotal)
			{
				UM_GameServiceManager.Instance.SubmitScore(
					"com.belnomex.lvl.leaderboards.scores_endless",
					localTarget
					);
			}
			else
			{
				PlayerPrefs.SetInt("EndlessModeLocalScore", playerTotal);
			}
		}

		// Runs on failure too, so each request triggers this handler once.
		UM_GameServiceManager.ActionScoresListLoaded -= OnEndlessModeScoreLoaded;
	}
	
	public void ChangeLanguage()
	{
		// Wraps around: with 3 languages, index 2 becomes 3 % 3 = 0.
		currentLanguage = ++currentLanguage % languages.Count;
		LocalizationManager.CurrentLanguage = languages[currentLanguage];
		
		SetLanguageIcon(currentLanguage);
		
		SendMessage("PlayInfoAnimation", ScriptLocalization.LANGUAGE_NAME);
		InputEnable();
	}

	void SetLanguageIcon(int languageNumber)
	{
		languageImage.sprite = languageFlags[languageNumber];
	}

	/// <summary>
	/// True starts the countdown; false aborts it by retracting the label without resetting.
	/// StopAllCoroutines first cancels any other running coroutine so two animations never write
	/// infoText.position at once.
	/// </summary>
	public void RestartCountdown(bool isStarted)
	{
		if (isStarted)
		{
			StopAllCoroutines();
			StartCoroutine(RestartHoldSequence());
		}
		else if (!isStarted)
		{
			StopAllCoroutines();
			StartCoroutine(RestartCompleteSequence(false));
		}
	}

	/// <summary>
	/// While a strip is dragged, only its target index is recomputed and the ScrollRect moves the
	/// strip. When it is not dragged, the snap eases toward that target every frame.
	/// </summary>
	void Update()
	{
		if (settingsDragging)
		{
			FindClosestSettingsBar();
		}
		else
		{
			SnapToSettingsBar();
		}
		
		if (playDragging)
		{
			FindClosestPlayBar();
		}
		else
		{
			SnapToPlayBar();
		}
	}

	/// <summary>
	/// Reached through SendMessage from ChangeLanguage; slides the label from hidden to visible,
	/// then jumps it back.
	/// </summary>
	void PlayInfoAnimation(string iText)
	{
		SetInfoText(iText);
		
		StopAllCoroutines();
		StartCoroutine(InfoMoveSequence(infoBarPositions[0], infoBarPositions[1]));
	}

	/// <summary>
	/// The hidden spot is 1.3 label heights below the scene position; a height of 40 puts it 52
	/// units lower. The label moves there at once.
	/// </summary>
	void SetInfoBarValues()
	{
		infoBarPositions = new Vector3[2];
		
		Rect defaultRect = infoText.rect;
		
		infoBarPositions[0] = infoText.position - new Vector3(0, defaultRect.height) * 1.3f;
		infoBarPositions[1] = infoText.position;
		
		infoText.position = infoBarPositions[0];
	}

	void SetInfoText(string newText)
	{
		infoText.GetComponent<Text>().text = newText;
	}

	void ClearInfoText()
	{
		infoText.GetComponent<Text>().text = string.Empty;
	}

	/// <summary>
	/// The current bar's distance is tripled, so a neighbour wins unless the current bar is more
	/// than three times closer: current 30 becomes 90 against a neighbour at 80, and the neighbour
	/// is chosen. On a tie the highest index wins because the second loop keeps overwriting.
	/// </summary>
	void FindClosestSettingsBar()
	{
		for (int i = 0; i < settingsBars.Length; i++)
		{
			settingsDistance[i] = Mathf.Abs(settingsCenter.transform.position.x - settingsBars[i].transform.position.x);
			
			if (i == currentSettingsBarNum)
			{
				settingsDistance[i] = settingsDistance[i] * 3;
			}
		}

		float minDistance = Mathf.Min(settingsDistance);

		for (int i = 0; i < settingsBars.Length; i++)
		{
			if (minDistance == settingsDistance[i])
			{
				minSettingsBarNum = i;
			}
		}
	}

	/// <summary>
	/// Same bias and tie rule as FindClosestSettingsBar, applied to the play strip.
	/// </summary>
	void FindClosestPlayBar()
	{
		for (int i = 0; i < playBars.Length; i++)
		{
			playDistance[i] = Mathf.Abs(playCenter.transform.position.x - playBars[i].transform.position.x);
			
			if (i == currentPlayBarNum)
			{
				playDistance[i] = playDistance[i] * 3;
			}
		}

		float minDistance = Mathf.Min(playDistance);

		for (int i = 0; i < playBars.Length; i++)
		{
			if (minDistance == playDistance[i])
			{
				minPlayBarNum = i;
			}
		}
	}

	/// <summary>
	/// The target x for bar n is -w*n - w/2, so width 200 and n=1 give -300. A lerp factor of
	/// deltaTime*5 closes about 8% of the gap per frame at 60 fps. Updating current here makes the
	/// next drag measure its bias from this bar.
	/// </summary>
	void SnapToSettingsBar()
	{
		float newX = Mathf.Lerp(
			settingsBarElements[0].localPosition.x,
			-barDistance * minSettingsBarNum - barDistance/2,
			Time.deltaTime * 5);
		
		Vector2 newPosition = new Vector2(newX, 0);

		settingsBarElements[0].localPosition = newPosition;

		currentSettingsBarNum = minSettingsBarNum;
	}

	/// <summary>
	/// Mirrors the settings target with a positive sign: width 200 and n=1 give +300. This runs
	/// every frame without a drag, but the scheme shift and messages fire only when the settled bar
	/// differs from the applied scheme.
	/// </summary>
	void SnapToPlayBar()
	{
		float newX = Mathf.Lerp(playBarElements[0].localPosition.x, barDistance * minPlayBarNum + barDistance/2, Time.deltaTime * 5);
		Vector2 newPosition = new Vector2(newX, 0);

		playBarElements[0].localPosition = newPosition;

		currentPlayBarNum = minPlayBarNum;
		
		if (currentColorScheme != currentPlayBarNum)
		{
			ColorSystem.instance.ShiftUIColorScheme(currentPlayBarNum);

			SendMessage("SwitchPositions");
			SendMessage("ToggleSettingsBar");

			currentColorScheme = currentPlayBarNum;
		}
	}

	/// <summary>
	/// Jumps to bar 1 without easing. Setting min as well stops Update from easing back, and unlike
	/// SnapToPlayBar it neither shifts colors nor toggles the settings bar.
	/// </summary>
	void MovePlayBarInstant()
	{
		currentPlayBarNum = 1;
		minPlayBarNum = 1;

		playBarElements[0].localPosition = new Vector2(barDistance * minPlayBarNum + barDistance/2, 0);
		
		if (currentColorScheme != currentPlayBarNum)
		{
			SendMessage("SwitchPositions");

			currentColorScheme = currentPlayBarNum;
		}
	}

	void SetSettingsDistance()
	{
		settingsDistance = new float[settingsBars.Length];
	}

	void SetPlayDistance()
	{
		playDistance = new float[playBars.Length];
	}

	/// <summary>
	/// Element 0 is three bar widths wide; the rest are one width each, placed at 0, w, 2w and so
	/// on. SetStartingPositions is sent after sizing but before placing.
	/// </summary>
	void SetSettingsBarWidth()
	{
		Rect defaultRect = referenceBar.rect;
		
		barDistance = defaultRect.width;
		
		settingsBarElements[0].sizeDelta = new Vector2(defaultRect.width * 3, defaultRect.height);
		for (int i = 1; i < settingsBarElements.Length; i++)
		{
			settingsBarElements[i].sizeDelta = new Vector2(defaultRect.width, defaultRect.height);
		}
		
		SendMessage("SetStartingPositions");

		for (int i = 1; i < settingsBarElements.Length; i++)
		{
			settingsBarElements[i].localPosition = new Vector3(defaultRect.width * (i - 1), 0, 0);
		}
	}

	/// <summary>
	/// Element 0 is two widths wide; the other elements are placed leftwards at 0, -w, -2w.
	/// </summary>
	void SetPlayBarWidth()
	{
		Rect defaultRect = referenceBar.rect;

		barDistance = defaultRect.width;
		
		playBarElements[0].sizeDelta = new Vector2(defaultRect.width * 2, defaultRect.height);
		for (int i = 1; i < playBarElements.Length; i++)
		{
			playBarElements[i].sizeDelta = new Vector2(defaultRect.width, defaultRect.height);
			playBarElements[i].localPosition = new Vector3(defaultRect.width * (i - 1) * -1, 0, 0);
		}
	}

	/// <summary>
	/// Stops any running fade before starting a new one so only one coroutine writes the arrow
	/// alpha. Arrows fade out during a drag and back in on release.
	/// </summary>
	public void SetDragging(bool isDragging)
	{
		settingsDragging = isDragging;

		if (settingsArrowsCoroutine != null)
		{
			StopCoroutine(settingsArrowsCoroutine);
		}

		if (settingsDragging)
		{
			settingsArrowsCoroutine = StartCoroutine(FadeSettingsArrowSequence(0));
		}
		else
		{
			settingsArrowsCoroutine = StartCoroutine(FadeSettingsArrowSequence(1));
		}
	}

	public void SetPlayDragging(bool isDragging)
	{
        playDragging = isDragging;

		if (playArrowsCoroutine != null)
		{
			StopCoroutine(playArrowsCoroutine);
		}

		if (playDragging)
		{
			playArrowsCoroutine = StartCoroutine(FadePlayArrowSequence(0));
		}
		else
		{
			playArrowsCoroutine = StartCoroutine(FadePlayArrowSequence(1));
		}
	}

	/// <summary>
	/// Only messages other components; unlike DisableGameInput it leaves the scroll views as they
	/// are.
	/// </summary>
	public void SetInputs(bool isEnabled)
	{
		if (!isEnabled)
		{
			SendMessage("DisableInputs");
		}
		else if (isEnabled)
		{
			SendMessage("EnableInputs");
		}
	}

	void DisablePanel()
	{
		settingsScrollView.enabled = false;
		playScrollView.enabled = false;
	}
	
	void EnablePanel()
	{
		settingsScrollView.enabled = true;
		playScrollView.enabled = true;
	}

	void EnableScoresButton()
	{
		scoresButton.interactable = true;
	}

	void DisableScoresButton()
	{
		scoresButton.interactable = false;
	}

	/// <summary>
	/// On any other platform nothing opens, but the mouse lock is still released.
	/// </summary>
	public void GoToStorePage()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.OpenURL("itms-apps://itunes.apple.com/app/id" + iosAppId);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			Application.OpenURL("market://details?id=" + androidAppId);
		}

		InputEnable();
	}

	public void ShareOnSocial()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			UM_ShareUtility.ShareMedia(string.Empty, "#LVLgame https://itunes.apple.com/app/id" + iosAppId);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			UM_ShareUtility.ShareMedia(string.Empty, "#LVLgame https://play.google.com/store/apps/details?id=" + androidAppId);
		}
		
		InputEnable();
	}
	
	void InputEnable()
	{
		SendMessage("SetMouseLock", false);
	}

	/// <summary>
	/// Besides removing the LastUIPosition key, deletes every file whose full path string from
	/// GetFiles contains "level", case-sensitive, not just the name part.
	/// </summary>
	void ResetGame()
	{
		string[] files = Directory.GetFiles(Application.persistentDataPath);

		PlayerPrefs.DeleteKey("LastUIPosition");

        foreach (string file in files)
		{
			if (file.Contains("level"))
			{
				File.Delete(file);
			}
		}
	}
    
	/// <summary>
	/// Starts from the first arrow's current alpha, so an interrupted fade resumes smoothly. t
	/// grows by deltaTime/0.15, so the fade lasts about 0.15 s, and the final assignment lands
	/// exactly on the target. Clearing the handle lets SetDragging skip StopCoroutine.
	/// </summary>
	IEnumerator FadeSettingsArrowSequence(float targetAlpha)
	{
		Color tempColor = settingsArrows[0].color;

		float startAlpha = tempColor.a;

		float t = 0.0f;

		while (t < 1.0f)
		{
			tempColor.a = Mathf.Lerp(startAlpha, targetAlpha, t);

			foreach(Image arrow in settingsArrows)
			{
				arrow.color = tempColor;
			}
			
			yield return null;
			t += Time.deltaTime / 0.15f;
		}
		
		tempColor.a = targetAlpha;
		
		foreach(Image arrow in settingsArrows)
		{
			arrow.color = tempColor;
		}

		settingsArrowsCoroutine = null;
	}

	/// <summary>
	/// Same 0.15 s fade as the settings arrows, applied to playArrows and playArrowsCoroutine.
	/// </summary>
	IEnumerator FadePlayArrowSequence(float targetAlpha)
	{
		Color tempColor = playArrows[0].color;
		
		float startAlpha = tempColor.a;
		
		float t = 0.0f;
		
		while (t < 1.0f)
		{
			tempColor.a = Mathf.Lerp(startAlpha, targetAlpha, t);
			
			foreach(Image arrow in playArrows)
			{
				arrow.color = tempColor;
			}
			
			yield return null;
			t += Time.deltaTime / 0.15f;
		}
		
		tempColor.a = targetAlpha;
		
		foreach(Image arrow in playArrows)
		{
			arrow.color = tempColor;
		}

		playArrowsCoroutine = null;
	}

	/// <summary>
	/// Slides the label in over restartAnimationTime, then counts down one second per step: a hold
	/// time of 3 shows 3, 2, 1, using the singular text at 1. RestartCountdown(false) stops it if
	/// the hold ends early.
	/// </summary>
	IEnumerator RestartHoldSequence()
	{
		float startTime = Time.time;

		Vector3 startVector = infoBarPositions[0];
		Vector3 targetVector = infoBarPositions[1];
		
		if (restartHoldTime == 1)
		{
			SetInfoText(ScriptLocalization.RESET_INFO_SINGULAR.Replace("{TIME}", restartHoldTime.ToString()));
		}
		else
		{
			SetInfoText(ScriptLocalization.RESET_INFO.Replace("{TIME}", restartHoldTime.ToString()));
		}

		float t = 0.0f;

		while (t < 1.0f)
		{
			Vector3 tweenValue = Curve(DeltaTime(startTime, restartAnimationTime), startVector, targetVector, restartAnimationCurve);
			infoText.position = tweenValue;

			yield return null;
			t += Time.deltaTime / restartAnimationTime;
		}

		for (int i = restartHoldTime; i > 0; i--)
		{
			if (i == 1)
			{
				SetInfoText(ScriptLocalization.RESET_INFO_SINGULAR.Replace("{TIME}", i.ToString()));
			}
			else
			{
				SetInfoText(ScriptLocalization.RESET_INFO.Replace("{TIME}", i.ToString()));
			}
			
			float t2 = 0.0f;
			
			while (t2 < 1.0f)
			{
				yield return null;
				t2 += Time.deltaTime;
			}
		}
		
		StartCoroutine(RestartCompleteSequence(true));
	}

	/// <summary>
	/// When restarted, the reset and "done" message repeat twice, taking about 2 s. It then
	/// retracts from wherever the label is now, so an aborted countdown pulls back from mid-slide.
	/// </summary>
	IEnumerator RestartCompleteSequence(bool isRestarted)
	{
		if (isRestarted)
		{
            for (int i = 0; i < 2; i++)
            {
                ResetGame();

                SetInfoText(ScriptLocalization.RESET_DONE);

                float t = 0.0f;

                while (t < 1.0f)
                {
                    yield return null;
                    t += Time.deltaTime;
                }
            }
		}
		
		float startTime = Time.time;
		
		Vector3 startVector = infoText.position;
		Vector3 targetVector = infoBarPositions[0];
		
		float t2 = 0.0f;

		while (t2 < 1.0f)
		{
			Vector3 tweenValue = Curve(DeltaTime(startTime, restartAnimationTime), startVector, targetVector, restartAnimationCurve);
			infoText.position = tweenValue;

			yield return null;
			t2 += Time.deltaTime / restartAnimationTime;
		}

		infoText.position = targetVector;

		ClearInfoText();
	}

	/// <summary>
	/// Finishes by jumping to startVector, not targetVector, and clearing the text.
	/// </summary>
	IEnumerator InfoMoveSequence(Vector3 startVector, Vector3 targetVector)
	{
		float startTime = Time.time;
		
		float t = 0.0f;
		while (t < 1.0f)
		{
			Vector3 tweenValue = Curve(DeltaTime(startTime, animationTime), startVector, targetVector, infoAnimationCurve);
			infoText.position = tweenValue;

			yield return null;
			t += Time.deltaTime / animationTime;
		}

		infoText.position = startVector;

		ClearInfoText();
	}

	/// <summary>
	/// Returns elapsed time as a fraction of tweenTime, capped at 1: with a 0.5 s tween, 0.2 s
	/// elapsed gives 0.4 and 0.6 s gives 1. A tweenTime of 0 returns 1 at once.
	/// </summary>
	float DeltaTime(float startTime, float tweenTime)
	{
		float deltaTime = Time.time - startTime;
		
		if (deltaTime < tweenTime)
		{
			return deltaTime / tweenTime;
		}
		else
		{
			return 1;
		}
	}

	/// <summary>
	/// Maps the curve value onto the segment: start y 0, end y 50 and curve 0.5 give 25. Curve
	/// values outside 0 to 1 overshoot the ends.
	/// </summary>
	Vector3 Curve(float delta, Vector3 startVector, Vector3 endVector, AnimationCurve animationCurve)
	{
		return (endVector - startVector) * animationCurve.Evaluate(delta) + startVector;
	}
}

/*
 * Drives a rate-this-app prompt and an ending credits panel in Unity UI. A saved "rate" counter in
 * PlayerPrefs holds the score at which ShowRateUs opens the prompt. Postponing moves the counter
 * to the next entry in rateScores, while rating or declining sets it to 999999, which no listed
 * score matches. Opening and closing each run coroutines in parallel: a panel fade, a slide for
 * the question text, and a chain of button slides. Start must call SetRateMenuPositions first,
 * because the open slides aim at the positions it records. The ending panel fades in, scrolls the
 * credits, and can be closed by touch once a quarter of the scroll has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RateMenuSystem : MonoBehaviour
{
	public string iosAppId;
	public string androidAppId;
	
	public Text rateUsQuestion;
	public Image rateFadePanel;
	public GameObject rateMenuHolder;

	public RectTransform referenceBar;
	public RectTransform[] rateMenuElements;
	
	public float tweenTime;
	public float travelTime;
	public AnimationCurve curve1;
	public AnimationCurve curve2;

	[Header("EndingPanelHolders")]
	public GameObject endingPanel;
	public CanvasGroup endingCanvasGroup;
	public RectTransform thanksScroller;
	public RectTransform thanksScrollerReference;

	/// <summary>
	/// Ordered thresholds the stored "rate" value steps through. Start seeds the first one, 5, and
	/// each postpone moves to the next, so 15 becomes 25.
	/// </summary>
	private int[] rateScores = new int[] {5, 15, 25, 35, 45, 50};
	
	/// <summary>
	/// Layout positions of rateMenuElements, recorded before they are hidden; the open slides move
	/// each element back to its entry here.
	/// </summary>
	private Vector3[] startingPositions;

	/// <summary>
	/// Let each chained button coroutine start only once per run of its parent; the parent clears
	/// its flag when it finishes.
	/// </summary>
	private bool isCorotune2Started = false;
	private bool isCorotune3Started = false;
	
	private bool isEndingCorotuneStarted = false;
	/// <summary>
	/// Set by the credits scroll after a quarter of its run; Update closes the ending panel on
	/// touch only once this is true.
	/// </summary>
	private bool isCreditsSkipable;
	
	void Start()
	{
		SetRateMenuPositions();
		
		rateUsQuestion.text = string.Format(
			"{0}\n{1}",
			I2.Loc.ScriptLocalization.RATE_US_QUESTION,
			I2.Loc.ScriptLocalization.RATE_US);
		
		// Seeding only when the key is missing keeps a saved counter, including 999999, across
		// launches.
		if (!PlayerPrefs.HasKey("rate"))
		{
			PlayerPrefs.SetInt("rate", rateScores[0]);
		}
	}

	void Update()
	{
		// DisableEndingPanel clears isEndingCorotuneStarted, so a held touch starts only one
		// fade-out.
		if (isEndingCorotuneStarted && Input.touchCount > 0 && isCreditsSkipable)
		{
			DisableEndingPanel();
		}
	}

	/// <summary>
	/// Opens the prompt only on an exact match: with "rate" at 15, a score of 15 opens it and 16
	/// does not.
	/// </summary>
	void ShowRateUs(int score)
	{
		int currentRate = PlayerPrefs.GetInt("rate");

		if (currentRate == score)
		{
			EnableRateMenu();
		}
	}
    
	public void EnableRateMenu()
	{
		StartCoroutine(FadePanelSequence(true));

		StartCoroutine(RateTextSequence(true));
		StartCoroutine(RateButton1Sequence(true));
	}
	
	public void DisableRateMenu()
	{
		StartCoroutine(FadePanelSequence(false));
		
		StartCoroutine(RateTextSequence(false));
		StartCoroutine(RateButton1Sequence(false));
	}

	void EnableEndingPanel()
	{
		StartCoroutine(EndingAlphaSequence(1));
		
		isEndingCorotuneStarted = true;
	}

	void DisableEndingPanel()
	{
		StartCoroutine(EndingAlphaSequence(0));

		isEndingCorotuneStarted = false;
	}

	/// <summary>
	/// 1 opens the store, 2 postpones and 3 declines; any other value does nothing.
	/// </summary>
	public void RateButton(int result)
	{
		if (result == 1)
		{
			GoToStorePage();
			PlayerPrefs.SetInt("rate", 999999);

            DisableRateMenu();
		}
		else if (result == 2)
        {
            int currentRate = PlayerPrefs.GetInt("rate");

            // The bound stops one short of the end so i + 1 stays in range: 45 becomes 50, while
            // 50 or any unlisted value falls through to 999999.
            for (int i = 0; i < rateScores.Length - 1; i++)
            {
                if (currentRate == rateScores[i])
                {
                    PlayerPrefs.SetInt("rate", rateScores[i + 1]);
		            DisableRateMenu();
                    return;
                }
            }

            PlayerPrefs.SetInt("rate", 999999);
            DisableRateMenu();
        }
		else if (result == 3)
		{
			//No thanks
			PlayerPrefs.SetInt("rate", 999999);
			DisableRateMenu();
		}
	}

	/// <summary>
	/// On any other platform, the editor included, no page opens.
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
	}
	
	void SetRateMenuPositions()
	{
		startingPositions = new Vector3[rateMenuElements.Length];
		
		for (int i = 0; i < rateMenuElements.Length; i++)
		{
			startingPositions[i] = rateMenuElements[i].position;
		}
		
		// The hiding offsets are multiples of referenceBar's size, so they scale with the layout:
		// the text moves three widths left and each button three heights down.
		Rect defaultRect = referenceBar.rect;
		
		// Indexes 0 to 3 are used here and in the slide coroutines, so rateMenuElements needs at
		// least four entries.
		rateMenuElements[0].position = rateMenuElements[0].position - new Vector3(defaultRect.width * 3, 0);
		rateMenuElements[1].position = rateMenuElements[1].position - new Vector3(0, defaultRect.height * 3);
		rateMenuElements[2].position = rateMenuElements[2].position - new Vector3(0, defaultRect.height * 3);
		rateMenuElements[3].position = rateMenuElements[3].position - new Vector3(0, defaultRect.height * 3);
	}

    IEnumerator FadePanelSequence(bool value)
    {
		// The holder is activated in both directions so the closing fade can be seen; it is
		// deactivated only after the fade-out ends.
		rateMenuHolder.SetActive(true);
		
        Color targetColor;
        Color tempColor;

        if (value)
        {
            // Opening sets alpha to 0 and then fades to 0.65; closing fades from the current alpha
            // to 0.
            targetColor = rateFadePanel.color;
            targetColor.a = 0.65f;

            tempColor = rateFadePanel.color;
            tempColor.a = 0f;

            rateFadePanel.color = tempColor;
        }
        else
        {
            targetColor = rateFadePanel.color;
            targetColor.a = 0f;
        }

        Color startColor = rateFadePanel.color;

        float t = 0.0f;

        // t grows by frame time divided by tweenTime, so a tweenTime of 0.5 takes about 30 frames
        // at 60 fps. t usually overshoots 1, so the colour is set to the exact target after the
        // loop.
        while (t < 1.0f)
        {
            tempColor = Color.Lerp(startColor, targetColor, t);
            rateFadePanel.color = tempColor;

            yield return null;
            t += Time.deltaTime / tweenTime;
        }
        
        rateFadePanel.color = targetColor;

		if (!value)
		{
			rateMenuHolder.SetActive(false);
		}
    }

	IEnumerator RateTextSequence(bool value)
	{
		Vector3 startVector = rateMenuElements[0].position;
		Vector3 targetVector;
		
		if (value)
		{
			targetVector = startingPositions[0];
		}
		else
		{
			Rect defaultRect = referenceBar.rect;
			// Closing moves the text 3.5 widths left of where it is, farther than the 3 widths
			// used at start; the next open still returns it to startingPositions[0].
			targetVector = rateMenuElements[0].position - new Vector3(defaultRect.width * 3.5f, 0);
		}
		
		// Position comes from elapsed Time.time through DeltaTime and curve1, while the loop ends
		// on summed deltaTime. Both span travelTime, and the assignment after the loop closes any
		// gap.
		float startTime = Time.time;
		
		float t = 0.0f;
		while (t < 1.0f)
		{
			Vector3 tweenValue = Curve(DeltaTime(startTime, travelTime), startVector, targetVector, curve1);
			rateMenuElements[0].position = tweenValue;
			
			yield return null;
			t += Time.deltaTime / travelTime;
		}

		rateMenuElements[0].position = targetVector;
	}

    IEnumerator RateButton1Sequence(bool value)
    {
        Vector3 startVector = rateMenuElements[1].position;
        Vector3 targetVector;

        if (value)
        {
            targetVector = startingPositions[1];
        }
        else
        {
			Rect defaultRect = referenceBar.rect;
            targetVector = rateMenuElements[1].position - new Vector3(0, defaultRect.height * 3);
        }

        float startTime = Time.time;

        float t = 0.0f;
        while (t < 1.0f)
        {
            Vector3 tweenValue = Curve(DeltaTime(startTime, travelTime), startVector, targetVector, curve2);
            rateMenuElements[1].position = tweenValue;
            
            // Once this button is 30% through travelTime, the next button starts, which staggers
            // the slides; RateButton2Sequence starts the third button the same way.
            if (t >= 0.3f && !isCorotune2Started)
            {
                StartCoroutine(RateButton2Sequence(value));
                isCorotune2Started = true;
            }
            
            yield return null;
            t += Time.deltaTime / travelTime;
        }

        // Cleared at the end so the next open or close can start the chain again.
        isCorotune2Started = false;
        
        rateMenuElements[1].position = targetVector;
    }

	IEnumerator RateButton2Sequence(bool value)
	{
		Vector3 startVector = rateMenuElements[2].position;
		Vector3 targetVector;
		
		if (value)
		{
			targetVector = startingPositions[2];
		}
		else
		{
			Rect defaultRect = referenceBar.rect;
			targetVector = rateMenuElements[2].position - new Vector3(0, defaultRect.height * 3);
		}
		
		float startTime = Time.time;
		
		float t = 0.0f;
		while (t < 1.0f)
		{
			Vector3 tweenValue = Curve(DeltaTime(startTime, travelTime), startVector, targetVector, curve2);
			rateMenuElements[2].position = tweenValue;
			
			if (t >= 0.3f && !isCorotune3Started)
			{
				StartCoroutine(RateButton3Sequence(value));
				isCorotune3Started = true;
			}
			
			yield return null;
			t += Time.deltaTime / travelTime;
		}
		
		isCorotune3Started = false;

		rateMenuElements[2].position = targetVector;
	}

	IEnumerator RateButton3Sequence(bool value)
	{
		Vector3 startVector = rateMenuElements[3].position;
		Vector3 targetVector;
		
		if (value)
		{
			targetVector = startingPositions[3];
		}
		else
		{
			Rect defaultRect = referenceBar.rect;
			targetVector = rateMenuElements[3].position - new Vector3(0, defaultRect.height * 3);
		}
		
		float startTime = Time.time;

		float t = 0.0f;
		while (t < 1.0f)
		{
			Vector3 tweenValue = Curve(DeltaTime(startTime, travelTime), startVector, targetVector, curve2);
			rateMenuElements[3].position = tweenValue;
			
			yield return null;
			t += Time.deltaTime / travelTime;
		}
		
		rateMenuElements[3].position = targetVector;
	}

	/// <summary>
	/// Serves both directions: a target of 1 fades in and then starts the credits scroll, and 0
	/// fades out and deactivates the panel. The fade length reuses travelTime.
	/// </summary>
	IEnumerator EndingAlphaSequence(float targetAlpha)
	{
		endingPanel.SetActive(true);

		float startAlpha = endingCanvasGroup.alpha;
		
		float t = 0.0f;
		
		while (t < 1.0f)
		{
			endingCanvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, t);
			yield return null;
			t += Time.deltaTime /  travelTime;
		}
		
		endingCanvasGroup.alpha = targetAlpha;

		if (targetAlpha == 1)
			StartCoroutine(EndingScrollSequence());

		if (targetAlpha == 0)
			endingPanel.SetActive(false);
	}

	/// <summary>
	/// Moves the credits to the reference position over a fixed 20 seconds; t reaches 0.25 after 5
	/// seconds, and from then a touch can skip.
	/// </summary>
	IEnumerator EndingScrollSequence()
	{
		Vector3 startingVector = thanksScroller.position;
		Vector3 targetVector = thanksScrollerReference.position;

		float t = 0.0f;

		while (t < 1.0f)
		{
			Vector3 tempVector = Vector3.Lerp(startingVector, targetVector, t);

			thanksScroller.position = tempVector;

			if (t >= 0.25f)
			{
				isCreditsSkipable = true;
			}

			yield return null;
			t += Time.deltaTime /  20;
		}

		// Closes the panel at the end unless a touch has already closed it.
		if (isEndingCorotuneStarted)
			DisableEndingPanel();
	}

	/// <summary>
	/// Returns progress from 0 to 1: with a start of 2.0, a time of 2.3 and a tweenTime of 0.6, it
	/// returns 0.5, and after 0.6 seconds or more it returns 1.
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
	/// Scales the start-to-end offset by the curve value, so values above 1 overshoot: an
	/// evaluation of 1.1 places the element 10% beyond the target.
	/// </summary>
	Vector3 Curve(float delta, Vector3 startVector, Vector3 endVector, AnimationCurve animationCurve)
	{
		return (endVector - startVector) * animationCurve.Evaluate(delta) + startVector;
	}
}

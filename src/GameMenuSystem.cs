/*
 * Animates two UI panels on a Unity component: it fades a pause menu canvas group in or out and
 * slides a share panel between two reference positions. Each toggle flips its flag, stops any
 * running coroutine of its kind and starts a new one from the current alpha or position, so
 * reversing mid-animation continues from where it stopped. The pause toggle also tints the pause
 * button and sends OnPauseMode to the same GameObject.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;

public class GameMenuSystem : MonoBehaviour
{

	public CanvasGroup pauseMenuCanvasGroup;
	public Image pauseImage;
	public float fadeTime;

	public float travelTime;
	public RectTransform[] references;
	public RectTransform shareHolder;

	private bool isPauseMenuOn;
	private bool isShareMenuOn;

	private Coroutine pauseFadeCoroutine;
	private Coroutine shareTravelCoroutine;

	/// <summary>
	/// Button tint captured in Start and restored when the pause menu closes.
	/// </summary>
	private Color pauseButtonColor;

	void Start()
	{
		pauseButtonColor = pauseImage.color;
	}

	public void TogglePauseMenu()
	{
		if (!isPauseMenuOn)
		{
			if (pauseFadeCoroutine != null) StopCoroutine(pauseFadeCoroutine);
			pauseFadeCoroutine = StartCoroutine(PauseMenuFadeSequence(1.0f, fadeTime));
			pauseImage.color = Color.white;
			// Interactivity turns on at once but only turns off after a fade-out completes.
			pauseMenuCanvasGroup.interactable = true;
			isPauseMenuOn = true;
			this.SendMessage("OnPauseMode", true);
		}
		else 
		{
			if (pauseFadeCoroutine != null) StopCoroutine(pauseFadeCoroutine);
			pauseFadeCoroutine = StartCoroutine(PauseMenuFadeSequence(0.0f, fadeTime));
			pauseImage.color = pauseButtonColor;
			isPauseMenuOn = false;
			this.SendMessage("OnPauseMode", false);
		}
	}

	public void ToggleShareMenu()
	{
		if (!isShareMenuOn)
		{
			if (shareTravelCoroutine != null) StopCoroutine(shareTravelCoroutine);
			// references[1] is the open position and references[0] the closed one, so the array
			// needs at least two entries.
			shareTravelCoroutine = StartCoroutine(TravelSequence(shareHolder, references[1].position));
			isShareMenuOn = true;
		}
		else
		{
			if (shareTravelCoroutine != null) StopCoroutine(shareTravelCoroutine);
			shareTravelCoroutine = StartCoroutine(TravelSequence(shareHolder, references[0].position));
			isShareMenuOn = false;
		}
	}
	
	private IEnumerator PauseMenuFadeSequence(float alphaValue, float fadeTime)
	{
		float startAlpha = pauseMenuCanvasGroup.alpha;
		
		float lerpValue = 0.0f;
		
		while (lerpValue < 1.0f)
		{
			float tempAlpha = Mathf.Lerp(startAlpha, alphaValue, lerpValue);
			pauseMenuCanvasGroup.alpha = tempAlpha;
			
			yield return null;
			// Progress grows by frame time over duration; a 0.5 s fade at 0.02 s per frame takes
			// 25 frames.
			lerpValue += Time.deltaTime / fadeTime;
		}

		// Needed because the loop exits before applying the final step.
		pauseMenuCanvasGroup.alpha = alphaValue;

		// Exact comparison holds since callers pass only the literals 0 and 1.
		if (alphaValue == 0.0f)
		{
			pauseMenuCanvasGroup.interactable = false;
		}
	}

	private IEnumerator TravelSequence(RectTransform targetTransform, Vector3 targetPosition)
	{
		
		Vector3 tempPosition = targetTransform.position;
		Vector3 startingPosition = tempPosition;
		
		float lerpValue = 0.0f;
		
		while (lerpValue < 1.0f)
		{
			tempPosition = Vector3.Lerp(startingPosition, targetPosition, lerpValue);
			targetTransform.position = tempPosition;
			
			yield return null;
			lerpValue += Time.deltaTime / travelTime;
		}
		
		targetTransform.position = targetPosition;
	}
}

/*
 * Runs the credits screen, where selecting a member picture either focuses that member or restores
 * the group. Showing a member stops all running animations, slides that member onto member 0's
 * position (unless it is member 0), fades the other pictures out, shows a name and job caption,
 * locks scrolling, and schedules an automatic hide after two seconds. Hiding reverses these steps.
 * Every animation is a coroutine that lerps a position or alpha over travelTime or fadeTime
 * seconds. The return slide reads memberPositions, which SetStartingPositions fills from the
 * members' current positions.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using I2.Loc;

public class CreditsMenuSystem : MonoBehaviour
{

	public Text textHolder;
	public ScrollRect scrollView;
	public RectTransform socialMediaButton;
	public RectTransform[] members;
	public string[] names;

	private string[] jobs;
	public float travelTime;
	public float fadeTime;

	private Vector3[] memberPositions;
	/// <summary>
	/// Decides whether the next selection shows or hides a member.
	/// </summary>
	private bool isMemberActive;

	/// <summary>
	/// A second selection while a member is shown hides it at once rather than waiting for the
	/// timeout.
	/// </summary>
	public void SelectTeamMember(int memberID)
	{
		if (!isMemberActive)
			ShowMember(memberID);
		else
			HideMember(memberID);

		// Both branches end by sending SetMouseLock(false) to this GameObject.
		InputEnable();
	}

	private void ShowMember(int memberID)
	{
		// Cancels any in-progress fades, slides and pending timeout, so two coroutines never
		// animate the same alpha or position. Each new coroutine reads its starting value when it
		// begins, so interrupted animations continue from where they stopped.
		StopAllCoroutines();
		// Member 0's position is the destination, so member 0 stays where it is.
		if (memberID != 0)
		{
			TravelTeamMember(memberID);
		}
		FadeOutTeamMembers(memberID);
		FadeInText(memberID);
		scrollView.enabled = false;
		isMemberActive = true;
		// With a timeout of 2, each frame adds deltaTime/2 to the counter; after about two seconds
		// of scaled time HideMember runs with this same id.
		StartCoroutine(TimeoutSequence(memberID, 2));
	}

	private void HideMember(int memberID)
	{
		// Also cancels the pending timeout when a hide is triggered manually.
		StopAllCoroutines();
		FadeInTeamMembers(memberID);
		TravelTeamMemberBack(memberID);
		FadeOutText();
		isMemberActive = false;
	}

	private void FadeOutTeamMembers(int memberID)
	{
		foreach (RectTransform teamMember in members)
		{
			// This is a reference comparison, so only the selected picture keeps its alpha and
			// button state.
			if (teamMember != members[memberID])
			{
				StartCoroutine(FadeSequence(teamMember.GetComponent<Image>(), teamMember.GetComponent<Button>(), 0));
			}
		}
	}

	private void FadeInTeamMembers(int memberID)
	{
		foreach (RectTransform teamMember in members)
		{
			if (teamMember != members[memberID])
			{
				StartCoroutine(FadeSequence(teamMember.GetComponent<Image>(), teamMember.GetComponent<Button>(), 1));
			}
		}
	}

	private void TravelTeamMember(int memberID)
	{
		StartCoroutine(TravelSequence(members[memberID], members[0].position));
	}

	private void TravelTeamMemberBack(int memberID)
	{
		StartCoroutine(TravelSequence(members[memberID], memberPositions[memberID]));
	}

	private void FadeInText(int memberID)
	{
		// Rebuilt on every call so the captions use the current localization. It holds four
		// entries, so memberID must be 0 to 3 here.
		jobs = new string[4];

		jobs[0] = ScriptLocalization.GAME_DESIGNER;
		jobs[1] = ScriptLocalization.DEVELOPER;
		jobs[2] = ScriptLocalization.DEVELOPER;
		jobs[3] = ScriptLocalization.COMPOSER;
		
		// For example, memberID 2 gives names[2], a line break, then the second developer title.
		textHolder.text = names[memberID] + "\n" + jobs[memberID];
		StartCoroutine(FadeSequence(textHolder, 1));
	}

	private void FadeOutText()
	{
		StartCoroutine(FadeSequence(textHolder, 0));		
	}

	private void FadeInSocialMediaButton(int memberID)
	{
		StartCoroutine(FadeSequence(socialMediaButton.GetComponent<Image>(), 1));
		socialMediaButton.GetComponent<Button>().interactable = true;
	}

	private void FadeOutSocialMediaButton()
	{
		StartCoroutine(FadeSequence(socialMediaButton.GetComponent<Image>(), 0));
		socialMediaButton.GetComponent<Button>().interactable = false;
	}

	private void SetStartingPositions()
	{
		memberPositions = new Vector3[members.Length];
		for (int i = 0; i < members.Length; i++)
		{
			memberPositions[i] = members[i].position;
		}
	}

	private void InputEnable()
	{
		// SendMessage reaches every component on this GameObject that has a SetMouseLock method.
		this.SendMessage("SetMouseLock", false);
	}

	/// <summary>
	/// Counts timeoutTime seconds of scaled time. At 60 fps with a timeout of 2, each frame adds
	/// about 0.0083, so the loop runs for roughly 120 frames.
	/// </summary>
	private IEnumerator TimeoutSequence(int memberID, float timeoutTime)
	{
		float lerpValue = 0.0f;

		while (lerpValue < 1.0f)
		{
			yield return null;
			lerpValue += Time.deltaTime / timeoutTime;
		}

		HideMember(memberID);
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

		// The loop exits after its last lerp below 1, so the position is snapped to the exact
		// target.
		targetTransform.position = targetPosition;
	}

	private IEnumerator FadeSequence(Image targetImage, int fadeValue)
	{
		Color tempColor = targetImage.color;
		float startingAlpha = tempColor.a;
		
		float lerpValue = 0.0f;
		
		while (lerpValue < 1.0f)
		{
			tempColor.a = Mathf.Lerp(startingAlpha, fadeValue, lerpValue);
			targetImage.color = tempColor;
			
			yield return null;
			lerpValue += Time.deltaTime / fadeTime;
		}
		
		// Snaps alpha to exactly 0 or 1, because the last value set inside the loop was below full
		// progress.
		tempColor.a = fadeValue;
		targetImage.color = tempColor;
	}

	private IEnumerator FadeSequence(Text targetText, int fadeValue)
	{
		Color tempColor = targetText.color;
		float startingAlpha = tempColor.a;
		
		float lerpValue = 0.0f;
		
		while (lerpValue < 1.0f)
		{
			tempColor.a = Mathf.Lerp(startingAlpha, fadeValue, lerpValue);
			targetText.color = tempColor;
			
			yield return null;
			lerpValue += Time.deltaTime / fadeTime;
		}
		
		tempColor.a = fadeValue;
		targetText.color = tempColor;

		// Finishing a text fade-out re-enables scrolling, which undoes the scroll lock set in
		// ShowMember.
		if (fadeValue == 0)
			scrollView.enabled = true;
	}

	private IEnumerator FadeSequence(Image memberImage, Button memberButton, int fadeValue)
	{
		Color tempColor = memberImage.color;
		float startingAlpha = tempColor.a;

		// The button stays unclickable while fading, and is re-enabled only when fading to 1. This
		// means faded-out members cannot be pressed.
		memberButton.interactable = false;

		float lerpValue = 0.0f;
		
		while (lerpValue < 1.0f)
		{
			tempColor.a = Mathf.Lerp(startingAlpha, fadeValue, lerpValue);
			memberImage.color = tempColor;
			
			yield return null;
			lerpValue += Time.deltaTime / fadeTime;
		}
		
		tempColor.a = fadeValue;
		memberImage.color = tempColor;

		if (fadeValue == 1)
			memberButton.interactable = true;
	}
}

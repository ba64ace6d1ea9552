/*
 * Fades a full-screen UI image between transparent and opaque, and loads a scene once a fade to
 * opaque finishes. Start fades the panel out to reveal the scene. LoadWithFade, ReturnMenu,
 * LoadMenu and the Escape key store a build index in sceneID, then fade to opaque, and the
 * coroutine then loads that index. Every fade first stops all coroutines on this component, so a
 * newer fade replaces one still running.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FadeSystem : MonoBehaviour 
{
	public float fadeTime = 0.3f;
	public Transform cameraPivot;
	public Image fadePanel;

	[Header("Android Back Button Settings")]
	public bool isBackButtonEnabled;
	public int backMenuID;

	private int sceneID;
	private Material selectedMaterial;

	private void Start()
	{
		SceneFadeIn();
	}

	private void Update()
	{
		if(Input.GetKeyUp(KeyCode.Escape) && isBackButtonEnabled)
		{
			// A backMenuID of 9 quits the application instead of loading scene 9.
			if(backMenuID == 9)
			{
				Application.Quit();
			}
			else
			{
				if(SceneManager.GetActiveScene().name == "2DLevelSelectionScene")
				{
					// SendMessage needs a component on this same GameObject that handles this
					// method name.
					SendMessage("SaveCurrentViewPosition");
				}

				LoadWithFade(backMenuID);
			}
		}
	}

	public void LoadWithFade(int _sceneID)
	{
		sceneID = _sceneID;
		SceneFadeOut();
	}

	private void LoadWithDelayedFade(int _sceneID)
	{
		sceneID = _sceneID;
		SceneFadeOutWithDelay();
	}

	private void MenuFadeIn()
	{
		SceneFadeIn();
	}

	private void SceneFadeOut()
	{
		fadePanel.gameObject.SetActive(true);
		// Without this, two fades could write the panel alpha on the same frames.
		StopAllCoroutines();
		StartCoroutine(SceneFadeSequence(1,fadeTime));
	}

	private void SceneFadeIn()
	{
		fadePanel.gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(SceneFadeSequence(0,fadeTime));
	}

	private void SceneFadeOutWithDelay()
	{
		fadePanel.gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(SceneDelayedFadeSequence(1,fadeTime,1.5f));	
	}

	public void ReturnMenu()
	{
		SendMessage("SaveCurrentViewPosition");
		LoadWithFade(2);
	}

	public void LoadMenu()
	{
		SendMessage("CheckWinConditionsToDestroyPuzzleScene");
		LoadWithFade(4);
	}

	private void PlayInfoAnimation()
	{		
	}

	/// <summary>
	/// Lerps alpha from its starting value to alphaValue; t grows by deltaTime/fadingOutTime, so
	/// 0.3 s at 60 fps takes about 18 frames.
	/// </summary>
	IEnumerator SceneFadeSequence(float alphaValue, float fadingOutTime)
	{
		Color tempColor = fadePanel.color;
		float alpha = tempColor.a;

		float t = 0;

		while (t < 1) 
		{
			tempColor.a = Mathf.Lerp(alpha,alphaValue,t);
			fadePanel.color = tempColor;
			yield return null;
			t += Time.deltaTime / fadingOutTime;
		}

        // The loop's last frame stops short of t = 1, so the exact target alpha is set here.
        tempColor.a = alphaValue;
        fadePanel.color = tempColor;

        if(alphaValue == 0)
        {
        	fadePanel.gameObject.SetActive(false);
        }

        if(alphaValue == 1)
        {
        	SceneManager.LoadScene(sceneID);
        }
	}

	/// <summary>
	/// Waits delayTime seconds, using the same t step, before running the same fade.
	/// </summary>
	IEnumerator SceneDelayedFadeSequence(float alphaValue, float fadingOutTime,float delayTime)
	{
		float t = 0;

		while (t < 1) 
		{
			yield return null;
			t += Time.deltaTime / delayTime;
		}

		Color tempColor = fadePanel.color;
		float alpha = tempColor.a;

		t = 0;

		while (t < 1) 
		{
			tempColor.a = Mathf.Lerp(alpha,alphaValue,t);
			fadePanel.color = tempColor;
			yield return null;
			t += Time.deltaTime / fadingOutTime;
		}

        tempColor.a = alphaValue;
        fadePanel.color = tempColor;

        if(alphaValue == 0)
        {
        	fadePanel.gameObject.SetActive(false);
        }

        if(alphaValue == 1)
        {
        	SceneManager.LoadScene(sceneID);
        }
	}
}

/*
 * Prepares saved settings at launch, then requests a scene change once after introTime seconds.
 * Start wipes PlayerPrefs on the first run of each VERSION, seeds missing defaults, stores a
 * screen-space reference distance as "RefDif" and connects the game service.
 */
using UnityEngine;
using SA.Common.Pattern;
using System.IO;

public class IntroSystem : MonoBehaviour 
{
	public Transform leftReference;
	public Transform rightReference;
	public GameObject title;
	public float introTime;

	public static string VERSION = "1.0";

	public bool deletePlayerPrefsAtBeginning = false;
	
	private bool fadeLock;
	private float localTime;
	
	void Start()
	{
		// Framerate
		Application.targetFrameRate = 60;

		// FadeLock
		fadeLock = false;
		
		// Inputs
		Input.multiTouchEnabled = false;
		Input.simulateMouseWithTouches = false;
		
		string versionPath = Application.persistentDataPath + "/version_" + VERSION + "_player_prefs";

		// The marker file limits the wipe to once per VERSION value.
		if(!File.Exists(versionPath))
		{
			PlayerPrefs.DeleteAll();
			File.Create(versionPath).Close();
		}

		// Starts With Intro
		PlayerPrefs.SetInt("StartsFromIntro", 1);

		// Loads From Level Generation
		PlayerPrefs.SetInt("LoadsFromGeneration", 0);
		
		// Defaults are written only when a key is absent, so saved values are kept.
		if(!PlayerPrefs.HasKey("GeneratedLevelSize"))
		{
			PlayerPrefs.SetInt("GeneratedLevelSize",3);
		}
		
		if(!PlayerPrefs.HasKey("GeneratedLevelInner"))
		{
			PlayerPrefs.SetInt("GeneratedLevelInner",1);
		}

		if(!PlayerPrefs.HasKey("EndlessModeOnlineScore"))
		{
			PlayerPrefs.SetInt("EndlessModeOnlineScore",0);
		}

		if(!PlayerPrefs.HasKey("EndlessModeLocalScore"))
		{
			PlayerPrefs.SetInt("EndlessModeLocalScore",0);
		}

		Vector3 leftNeg = Camera.main.WorldToScreenPoint(leftReference.position);
		Vector3 rightPos = Camera.main.WorldToScreenPoint(rightReference.position);  
		Vector3 difference = rightPos - leftNeg;

		// Each axis whose rounded screen distance is nonzero overwrites RefDif, so the last such
		// axis wins; if all round to zero, nothing is stored.
		for(int i = 0; i < 3; i++)
		{
			if(Mathf.RoundToInt(Mathf.Abs(difference[i])) != 0)
			{
				float diff = Mathf.Abs(difference[i]);
				// Storing referenceDifference
				PlayerPrefs.SetFloat ("RefDif", diff);
			}
		}

		// Delete Player Prefs At Beginning
		if(deletePlayerPrefsAtBeginning)
		{
			// Runs after the defaults and RefDif are set, so it clears those as well.
			PlayerPrefs.DeleteAll();
		}

		Singleton<UM_GameServiceManager>.Instance.Connect ();
	}
	
	void Update()
	{
		localTime += Time.deltaTime;
		// fadeLock stops LoadWithFade being sent again on later frames.
		if(localTime >= introTime && !fadeLock)
		{
			// Changing scene at beginning.
			SendMessage("LoadWithFade", 2);
			fadeLock = true;
		}
	}
}

/*
 * Sends Unity Analytics custom events when a level starts or completes, each carrying the level
 * id; one dictionary is cleared and reused for every event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class AnalyticsSystem : MonoBehaviour
{
	private Dictionary<string, object> dict = new Dictionary<string, object>();

    public void OnLevelStart(int levelId)
    {
        dict.Clear();
	    dict["level_id"] = levelId;
		Analytics.CustomEvent("LevelStarted", dict);
    }

    public void OnLevelComplete(int levelId)
    {
        dict.Clear();
        dict["level_id"] = levelId;
		Analytics.CustomEvent("LevelCompleted", dict);
    }

}

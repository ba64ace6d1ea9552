/*
 * Opens platform leaderboard screens and submits classic and endless scores through the
 * UM_GameServiceManager singleton, keeping a local endless total in PlayerPrefs.
 */
using UnityEngine;
using System.IO;
using SA.Common.Pattern;
using UnityEngine.UI;

public class HighScoreSystem : MonoBehaviour 
{
	public Text Text;

	public void ShowAllLeaderBoards()
	{
		Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardsUI();
	}

	public void ShowLeaderBoardClassic()
	{
		Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI ("com.belnomex.lvl.leaderboards.scores");
	}

	public void ShowLeaderBoardEndless()
	{
		Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI ("com.belnomex.lvl.leaderboards.scores_endless");
	}

	public void SendClassicScore(int completedLevelCount)
	{
		Singleton<UM_GameServiceManager>.Instance.SubmitScore ("com.belnomex.lvl.leaderboards.scores", completedLevelCount);
	}

	public void SendEndlessScore(int point)
	{
		// A marker file named with IntroSystem.VERSION gates this, so points are added and
		// submitted only while the file is absent; later calls do nothing.
		string versionPath = Application.persistentDataPath + "/version_" + IntroSystem.VERSION + "_level_generated_score.json";

		if(!File.Exists(versionPath))
		{
			File.Create(versionPath).Close();

			int score = PlayerPrefs.GetInt("EndlessModeLocalScore");
			PlayerPrefs.SetInt("EndlessModeLocalScore", score + point);

			Singleton<UM_GameServiceManager>.Instance.SubmitScore ("com.belnomex.lvl.leaderboards.scores_endless", score + point);
			// Displays the previous total plus the added points, not their sum: stored 10 and
			// point 5 submits 15 but shows "10 + 5".
			Text.text = score + " + " + point;
			PlayerPrefs.SetString("EndlessModeLocalScoreString", score + " + " + point);
		}

	}
	
}

// Stand-in for Ultimate Mobile's game services and SA.Common's Singleton (sign-in and leaderboards,
// not rebuilt): a plain stand-in. Connecting signs in after a network round trip, submitted scores
// are kept (best kept) in game_services.json under persistentDataPath and are what the leaderboard
// later reports, UI calls are logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SA.Common.Pattern
{
	public abstract class Singleton<T> where T : class, new()
	{
		static T instance;
		public static T Instance { get { return instance ?? (instance = new T()); } }
	}
}

public enum UM_TimeSpan { ALL_TIME, WEEK, TODAY }
public enum UM_CollectionType { GLOBAL, FRIENDS }

public class UM_Leaderboard
{
	public string Id;
	public UM_Leaderboard(string id) { Id = id; }
}

public class UM_Score
{
	public long LongScore;
}

public class UM_LeaderboardResult
{
	public bool IsSucceeded;
	public UM_Leaderboard Leaderboard;
}

public class UM_GameServiceManager : SA.Common.Pattern.Singleton<UM_GameServiceManager>
{
	public static event Action OnPlayerConnected = delegate { };
	public static event Action OnPlayerDisconnected = delegate { };
	public static event Action<UM_LeaderboardResult> ActionScoresListLoaded = delegate { };

	bool connecting;

	public bool IsConnected { get; private set; }

	static string ScoresPath { get { return Path.Combine(Application.persistentDataPath, "game_services.json"); } }

	static Dictionary<string, long> LoadScores()
	{
		if (!File.Exists(ScoresPath)) return new Dictionary<string, long>();
		return JsonSerializer.Deserialize<Dictionary<string, long>>(File.ReadAllText(ScoresPath));
	}

	// sign-in is a network round trip
	public void Connect()
	{
		if (IsConnected || connecting) return;
		connecting = true;
		// Here sign-in always succeeds after a fixed delay, while the real Connect depends on the
		// platform's sign-in, which can fail.
		Host.Invoke(3f, () =>
		{
			connecting = false;
			IsConnected = true;
			Host.Log?.Invoke("GameServices: signed in");
			OnPlayerConnected();
		});
	}

	public void ShowLeaderBoardsUI()
	{
		Host.Log?.Invoke("GameServices: show leaderboards");
	}

	public void ShowLeaderBoardUI(string id)
	{
		Host.Log?.Invoke("GameServices: show leaderboard " + id);
	}

	public void SubmitScore(string id, long score)
	{
		Host.Log?.Invoke("GameServices: submit " + id + " " + score);
		Dictionary<string, long> scores = LoadScores();
		long best;
		if (scores.TryGetValue(id, out best) && best >= score) return;
		scores[id] = score;
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(ScoresPath, JsonSerializer.Serialize(scores));
	}

	/// <summary>
	/// Here the result is raised at once and always succeeds, and maxResults, timeSpan and
	/// collection are ignored, though they filter the real leaderboard query.
	/// </summary>
	public void LoadPlayerCenteredScores(string id, int maxResults, UM_TimeSpan timeSpan, UM_CollectionType collection)
	{
		ActionScoresListLoaded(new UM_LeaderboardResult { IsSucceeded = true, Leaderboard = new UM_Leaderboard(id) });
	}

	public UM_Score GetCurrentPlayerScore(UM_Leaderboard leaderboard, UM_TimeSpan timeSpan, UM_CollectionType collection)
	{
		long score;
		LoadScores().TryGetValue(leaderboard.Id, out score);
		return new UM_Score { LongScore = score };
	}
}

public static class UM_ShareUtility
{
	public static void ShareMedia(string caption, string message)
	{
		Host.Log?.Invoke("Share: " + message);
	}
}

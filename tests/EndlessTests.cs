/*
 * Plays endless mode end to end through scripted player input. The test swipes the menu to endless
 * and generates a size 3 level, then solves it in scene 5. It checks the points shown, the single
 * leaderboard submission and the stored local score. It then restarts, solves again and checks
 * nothing more is added, then asks for a new level and returns to the menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Player;
using Object = UnityEngine.Object;

// Endless mode (menu, then scene 5) played through the example, as a player types it
[Collection("Example")]
public class EndlessTests : IDisposable
{
	readonly List<string> log = new List<string>();
	/// <summary>
	/// A fresh directory per test run keeps saves and generated levels from leaking between runs.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "lvl-endless-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		// Removes the directory and everything the game wrote in it.
		Directory.Delete(dir, true);
	}

	void SolveLevel()
	{
		for(int pair = 0; pair < 3; pair++)
		{
			SolvePair(pair);
		}
		Run("wait 3");
	}

	[Fact]
	public void GeneratedLevelIsWonForItsPointsOnceThenPlayedAgain()
	{
		Host.Log = log.Add;
		Program.Start(dir);
		// The drag from x 540 to 1200 swipes the play bar to endless. The next clicks generate a
		// size 3 level and load scene 5.
		Run("wait 4", "down 540 150", "move 1200 150", "up", "wait 1", "click GenerationMenuSystem.GenerateLevel 3", "click FadeSystem.LoadWithFade 5", "wait 1");
		// This is the generated level file LevelSystem reads in scene 5, here under the test
		// directory.
		string levelPath = Path.Combine(dir, "version_1.0_level_generated.json");
		int points = JSON.Parse(File.ReadAllText(levelPath))["points"].AsInt;
		Assert.NotEmpty(Object.FindObjectOfType<Level3DSystem>().loadObject);

		SolveLevel();
		string submit = "GameServices: submit com.belnomex.lvl.leaderboards.scores_endless " + points;
		Assert.Equal("POINTS: " + points, Host.Objects.First(o => o.name == "ScoreText").GetComponent<Text>().text);
		// Exactly one log line must match this submission.
		Assert.Single(log, submit);
		Assert.Equal(points, PlayerPrefs.GetInt("EndlessModeLocalScore"));

		// The same level again from its unsolved layout: a second win adds nothing
		Run("click GenerationAfterWinSystem.ContinueOrRestart", "wait 1");
		// Scene 5 has been loaded twice, once from the menu and once by the restart.
		Assert.Equal(2, log.Count(l => l == "Scene loaded: 5 GeneratedLevelScene"));
		SolveLevel();
		Assert.Single(log, submit);
		Assert.Equal(points, PlayerPrefs.GetInt("EndlessModeLocalScore"));

		// A new level, then the menu opens on endless mode
		string level = File.ReadAllText(levelPath);
		Run("click GenerationAfterWinSystem.PlayAgain", "wait 1");
		// Different file contents show that a new level was generated.
		Assert.NotEqual(level, File.ReadAllText(levelPath));
		Run("key Escape", "wait 1");
		Assert.Contains("Scene loaded: 2 MenuScene", log.Last(l => l.StartsWith("Scene loaded")));
		// Scheme 1 is the endless colour scheme, so the menu comes back in endless mode.
		Assert.Equal(1, ColorSystem.instance.selectedColorSchemeID);
	}
}

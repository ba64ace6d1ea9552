/*
 * Drives the main menu scene through Program.Run, one typed line per input ("click", "down",
 * "move", "up", "wait"), and checks UI text, sprites, PlayerPrefs, the JSON files in a per-test
 * temp folder and the lines the game writes to Host.Log. Each test calls Menu first, which seeds
 * the folder, hooks the log and starts the program. The other helpers only read state after that.
 * The "Example" collection makes xUnit run these tests one after another with the other classes,
 * which matters because Host.Log and PlayerPrefs are shared static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The main menu (scene 2) played through the example, as a player types it
[Collection("Example")]
public class MenuTests
{
	/// <summary>
	/// Every line the game logs lands here; tests search it for refused buttons and service calls.
	/// </summary>
	readonly List<string> log = new List<string>();
	/// <summary>
	/// xUnit builds a new instance per test, so each test gets its own fresh folder name.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "lvl-menu-" + Guid.NewGuid().ToString("N"));

	// A new player's data folder (with the given files), the intro played, the menu up and signed in
	void Menu(params string[] files)
	{
		Directory.CreateDirectory(dir);
		// Files come as name/content pairs, even index the name and odd index the content, so the
		// array must have an even length.
		for(int i = 0; i < files.Length; i += 2)
		{
			File.WriteAllText(Path.Combine(dir, files[i]), files[i + 1]);
		}
		// Hooked before Program.Start so anything logged during start-up is captured too.
		Host.Log = log.Add;
		Program.Start(dir);
		Run("wait 4");
	}

	static void Run(params string[] lines)
	{
		foreach(string line in lines)
		{
			Program.Run(line);
		}
	}

	/// <summary>
	/// Only active objects match, so hidden copies of a name are skipped; First throws if none is
	/// active.
	/// </summary>
	static GameObject Find(string name) => Host.Objects.First(o => o.name == name && o.activeInHierarchy);
	static T Get<T>(string name) => Find(name).GetComponent<T>();
	static string Info => Get<Text>("InfoText").text;
	/// <summary>
	/// For example, Saved("level_generated") gives dir/version_1.0_level_generated.json.
	/// </summary>
	string Saved(string name) => Path.Combine(dir, "version_1.0_" + name + ".json");

	[Fact]
	public void LanguageChangesTwice()
	{
		Menu();
		Run("click MenuSystem.ChangeLanguage", "wait 0.5");
		Assert.Equal("Türkçe", Info);
		Assert.Equal("FlagTurkish", Get<Image>("Language").sprite.name);
		Assert.Equal("OYNAMAK İÇİN DOKUN", ScriptLocalization.TAP_TO_PLAY);
		Run("wait 2", "click MenuSystem.ChangeLanguage", "wait 0.5");
		Assert.Equal("English", Info);
		Assert.Equal("FlagEnglish", Get<Image>("Language").sprite.name);
		Assert.Equal("TAP TO PLAY", ScriptLocalization.TAP_TO_PLAY);
	}

	[Fact]
	public void ResetHeldToTheEndDeletesLevelFiles()
	{
		Menu("version_1.0_level_selection.json", "{\"1\":[\"True\",\"False\",\"False\"]}");
		// A level is generated first so that there is a level file for the reset to delete.
		Run("click GenerationMenuSystem.GenerateLevel 3", "click MenuSystem.RestartCountdown true", "wait 1");
		// One second into the hold the label reads 3 seconds; in the early-release test, two
		// seconds in it reads 2.
		Assert.Equal("Hold for 3 seconds to reset", Info);
		Assert.True(File.Exists(Saved("level_generated")));
		Run("wait 3");
		Assert.Equal("Progress reset", Info);
		Run("click MenuSystem.RestartCountdown false");
		Assert.False(File.Exists(Saved("level_selection")));
		Assert.False(File.Exists(Saved("level_generated")));
		// The reset removes the level files but leaves the player prefs file in place.
		Assert.True(File.Exists(Path.Combine(dir, "playerprefs.json")));
	}

	[Fact]
	public void ResetLetGoEarlyKeepsLevelFiles()
	{
		Menu("version_1.0_level_selection.json", "{\"1\":[\"True\",\"False\",\"False\"]}");
		Run("click MenuSystem.RestartCountdown true", "wait 2");
		Assert.Equal("Hold for 2 seconds to reset", Info);
		Run("click MenuSystem.RestartCountdown false", "wait 4");
		// After the early release the label is empty again within the four seconds waited.
		Assert.Equal("", Info);
		Assert.True(File.Exists(Saved("level_selection")));
	}

	[Fact]
	public void CreditsShowThenHide()
	{
		Menu();
		// The settings bar dragged twice to the credits: each member back in its place in the view
		Run("down 900 1770", "move 300 1770", "up", "wait 1", "down 900 1770", "move 300 1770", "up", "wait 2");
		Vector3 place = Find("CreditMember2").transform.position;
		// The last argument is decimal precision, so 0 compares x rounded to whole units.
		Assert.Equal(460, place.x, 0);
		Run("click CreditsMenuSystem.SelectTeamMember 2", "wait 0.5");
		Text text = Get<Text>("CreditsText");
		Assert.Equal("Member 3\nDeveloper", text.text);
		Assert.Equal(1f, text.color.a);
		Assert.Equal(Find("CreditMember0").transform.position.x, Find("CreditMember2").transform.position.x, 0);
		Run("click CreditsMenuSystem.SelectTeamMember 1");
		// While a member's details are shown, the other member buttons refuse clicks, and the
		// refusal is logged.
		Assert.Contains("Button CreditMember1 is not interactable", log);
		Run("wait 2");
		Assert.Equal(0f, text.color.a);
		Assert.Equal(place.x, Find("CreditMember2").transform.position.x, 0);
		Assert.True(Get<Button>("CreditMember1").interactable);
	}

	[Fact]
	public void SwipeToEndlessThenGenerateSize3WithInnerPiece()
	{
		Menu();
		// A rightward swipe along the bottom switches to colour scheme 1 and brings the endless
		// settings up; the leftward swipe at the end returns to scheme 0.
		Run("down 540 150", "move 900 150", "move 1200 150", "up", "wait 1");
		Assert.Equal(1, ColorSystem.instance.selectedColorSchemeID);
		Assert.Equal(500, Find("EndlessSettings").transform.position.y, 2);
		Run("click GenerationMenuSystem.GenerateLevel 3");
		Assert.Equal("TAP TO PLAY", Get<Text>("TapToPlayText").text);
		JsonElement level = JsonDocument.Parse(File.ReadAllText(Saved("level_generated"))).RootElement;
		Assert.Equal(3, level.GetProperty("size").GetInt32());
		Assert.True(level.GetProperty("inners").GetArrayLength() > 0);
		Run("down 800 150", "move 200 150", "up", "wait 1");
		Assert.Equal(0, ColorSystem.instance.selectedColorSchemeID);
	}

	[Fact]
	public void LockedSizeCantBeChosen()
	{
		Menu();
		Run("click GenerationMenuSystem.GenerateLevel 4");
		// A new player has size 4 locked, so the click is refused and no level file is written.
		Assert.Contains("Button Size4 is not interactable", log);
		Assert.Equal("Lock", Get<Image>("Size4").sprite.name);
		Assert.False(File.Exists(Saved("level_generated")));
	}

	[Fact]
	public void LeaderboardsReachGameServices()
	{
		Menu();
		Run("click HighScoreSystem.ShowAllLeaderBoards", "click HighScoreSystem.ShowLeaderBoardClassic", "click HighScoreSystem.ShowLeaderBoardEndless");
		Assert.Contains("GameServices: show leaderboards", log);
		Assert.Contains("GameServices: show leaderboard com.belnomex.lvl.leaderboards.scores", log);
		Assert.Contains("GameServices: show leaderboard com.belnomex.lvl.leaderboards.scores_endless", log);
	}

	[Fact]
	public void StoreAndShare()
	{
		Menu();
		Run("click MenuSystem.GoToStorePage", "click MenuSystem.ShareOnSocial");
		Assert.Contains("OpenURL: market://details?id=com.belnomex.lvl", log);
		Assert.Contains("Share: #LVLgame https://play.google.com/store/apps/details?id=com.belnomex.lvl", log);
	}

	/// <summary>
	/// Each row pairs a level selection save with the expected EndlessUnlocked value: level 9 or 10
	/// fully solved gives 1, 30 or 31 gives 2, and an empty save or level 9 with one face unsolved
	/// gives 0.
	/// </summary>
	[Theory]
	[InlineData("{}", 0)]
	[InlineData("{\"9\":[\"True\",\"False\",\"True\"]}", 0)]
	[InlineData("{\"9\":[\"True\",\"True\",\"True\"]}", 1)]
	[InlineData("{\"10\":[\"True\",\"True\",\"True\"]}", 1)]
	[InlineData("{\"30\":[\"True\",\"True\",\"True\"]}", 2)]
	[InlineData("{\"31\":[\"True\",\"True\",\"True\"]}", 2)]
	public void EndlessUnlocksFromLevelSelection(string save, int unlocked)
	{
		Menu("version_1.0_level_selection.json", save);
		Assert.Equal(unlocked, PlayerPrefs.GetInt("EndlessUnlocked"));
		// Value 1 opens size 4 only; value 2 opens sizes 4 and 5.
		Assert.Equal(unlocked >= 1, Get<Button>("Size4").interactable);
		Assert.Equal(unlocked == 2, Get<Button>("Size5").interactable);
	}

	[Fact]
	public void EndlessScoreIsAddedOnce()
	{
		Menu();
		HighScoreSystem highScore = UnityEngine.Object.FindObjectOfType<HighScoreSystem>();
		highScore.SendEndlessScore(7);
		// The same score is sent twice, yet it is stored once and submitted once.
		highScore.SendEndlessScore(7);
		Assert.Equal(7, PlayerPrefs.GetInt("EndlessModeLocalScore"));
		Assert.Equal("0 + 7", highScore.Text.text);
		Assert.Single(log, "GameServices: submit com.belnomex.lvl.leaderboards.scores_endless 7");
	}
}

/*
 * Drives the 2D level selection (scene 4) and the 3D one (scene 6) through Program, seeding either
 * the level selection save or the PlayerPrefs message that a level scene leaves on exit. It then
 * checks unlocks, face markers, the save file, logged service calls and which scene is active. The
 * round trip works like this: LoadLevel writes SceneDataFromLevelSelection and opens a level
 * scene, Finished stands in for that scene's SceneDataFromLevel, and reloading the selection scene
 * reads it and updates the save. The constructor starts each test on a fresh folder, and Dispose
 * also fails the test on logged errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Scenes 4 and 6 of the example: choosing levels and keeping progress
[Collection("Example")]
public class SelectionTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "lvl-selection-" + Guid.NewGuid().ToString("N"));
	readonly List<string> log = new List<string>();

	/// <summary>
	/// The log is hooked before Program.Start so that errors raised at start-up are checked in
	/// Dispose.
	/// </summary>
	public SelectionTests() { Host.Log = log.Add; Program.Start(dir); }

	// the game's scripts run without errors ("OnLevelUnlock" has no receiver in the game itself)
	public void Dispose()
	{
		// Logging goes back to the console before the check, so later output doesn't reach this
		// instance's list.
		Host.Log = Console.WriteLine;
		Directory.Delete(dir, true);
		Assert.DoesNotContain(log, l => l.StartsWith("Error") && !l.Contains("OnLevelUnlock"));
	}

	string SaveFile { get { return Path.Combine(dir, "version_1.0_level_selection.json"); } }
	/// <summary>
	/// Parsed again on every access, so it always reflects the latest write.
	/// </summary>
	JSONNode Save { get { return JSON.Parse(File.ReadAllText(SaveFile)); } }

	void Load(int scene, float wait = 1) { Host.LoadScene(scene); Program.Run("wait " + wait); }
	void Run(params string[] lines) { foreach(string line in lines) Program.Run(line); }
	/// <summary>
	/// Unlike the menu tests, this matches inactive objects too; the check that EndingPanel is
	/// hidden needs that.
	/// </summary>
	static GameObject Find(string name) { return Host.Objects.First(o => o.name == name); }
	static UILevelSelectComponent Level(int id) { return Find(id.ToString()).GetComponent<UILevelSelectComponent>(); }
	static int Scene { get { return SceneManager.GetActiveScene().buildIndex; } }

	// What the level scene writes when it is left
	static void Finished(int id, bool f0, bool f1, bool f2)
	{
		// C# writes bools as "True"/"False", the same text the save file uses; the doubled braces
		// are literal JSON braces.
		PlayerPrefs.SetString("SceneDataFromLevel", $"{{\"FinishedLevelId\":\"{id}\",\"FinishedLevelFace0\":\"{f0}\",\"FinishedLevelFace1\":\"{f1}\",\"FinishedLevelFace2\":\"{f2}\"}}");
	}

	// A save file with the first `completed` levels completed
	void Progress(int completed)
	{
		// For example, Progress(2) writes levels 1 and 2 as three "True" each and levels 3 to 51
		// as three "False".
		File.WriteAllText(SaveFile, "{" + string.Join(",", Enumerable.Range(1, 51).Select(id => $"\"{id}\":[" + string.Join(",", Enumerable.Repeat(id <= completed ? "\"True\"" : "\"False\"", 3)) + "]")) + "}");
	}

	/// <summary>
	/// The order follows face 0, 1, 2 as held by the level's button.
	/// </summary>
	static bool[] Faces(int id) { return Level(id).levelFaces.Select(f => f.activeSelf).ToArray(); }

	[Fact]
	public void PlayerPicksTheFirstLevelAndComesBackWithItSolved()
	{
		Load(4);
		Assert.All(Enumerable.Range(1, 51), id => Assert.Equal("False,False,False", string.Join(",", Enumerable.Range(0, 3).Select(i => Save[id.ToString()][i].Value))));
		Assert.True(Level(1).levelUnlocked);
		// On a fresh save only level 1 is open; every other level button refuses input.
		Assert.All(Enumerable.Range(2, 50), id => Assert.False(Level(id).GetComponent<Button>().interactable));

		Run("click UILevelSelectionSystem.LoadLevel 2", "wait 0.5");
		Assert.Contains("Button 2 is not interactable", log);
		Assert.Equal(4, Scene);

		// The message is written at once, but the scene only changes after the half-second wait.
		Run("click UILevelSelectionSystem.LoadLevel 1");
		JSONNode data = JSON.Parse(PlayerPrefs.GetString("SceneDataFromLevelSelection"));
		Assert.Equal("1 level_0_01.json False", data["ActiveLevelId"].Value + " " + data["ActiveLevelFile"].Value + " " + data["ActiveLevelIsCompletedBefore"].Value);
		Assert.Contains("Analytics: LevelStarted {level_id=1}", log);
		Run("wait 0.5");
		Assert.Equal(3, Scene);

		Finished(1, true, true, true);
		// Back from level 1 with all three faces solved: level 2 opens, the score is submitted and
		// the completion is logged.
		Load(4, 2);
		Assert.Equal(new[] { true, true, true }, Faces(1));
		Assert.True(Level(2).levelUnlocked && Level(2).GetComponent<Button>().interactable);
		Assert.False(Level(3).levelUnlocked);
		Assert.Contains("GameServices: submit com.belnomex.lvl.leaderboards.scores 1", log);
		Assert.Contains("Analytics: LevelCompleted {level_id=1}", log);
		Assert.Equal("True", Save["1"][2].Value);
		Assert.Equal(1, Find("Lines").transform.childCount);
		Assert.Equal(1f, Level(2).cubeBorder.fillAmount);

		// Restarting on the same folder shows that the progress comes back from the save file, not
		// from memory.
		Program.Start(dir);
		Load(4);
		Assert.Equal(new[] { true, true, true }, Faces(1));
		Assert.True(Level(2).levelUnlocked);
		Assert.False(Level(3).levelUnlocked);
		Assert.Equal(1, Find("Lines").transform.childCount);
	}

	[Fact]
	public void CompletedLevelPlayedAgainCountsNothingMore()
	{
		Progress(3);
		Load(4);
		// Level 2 is already complete, so playing it again and leaving through the menu must
		// submit and log nothing.
		Run("click UILevelSelectionSystem.LoadLevel 2", "wait 2", "click FadeSystem.LoadMenu", "wait 3");
		Assert.Equal(4, Scene);
		Assert.DoesNotContain(log, l => l.StartsWith("GameServices: submit") || l.StartsWith("Analytics: LevelCompleted"));
		Assert.Equal(new[] { true, true, true }, Faces(2));
	}

	[Fact]
	public void PartlySolvedLevelKeepsOnlyItsSolvedFaces()
	{
		Load(4);
		Finished(1, true, false, true);
		Load(4);
		Assert.Equal(new[] { true, false, true }, Faces(1));
		// A solved face takes the game colour with the same index.
		Assert.Equal(ColorSystem.instance.gameColors[2].color, Level(1).levelFaces[2].GetComponent<Image>().color);
		Assert.False(Level(2).levelUnlocked);
		Assert.DoesNotContain(log, l => l.StartsWith("Analytics: LevelCompleted"));
		Assert.Equal("True,False,True", string.Join(",", Enumerable.Range(0, 3).Select(i => Save["1"][i].Value)));
		Load(4);
		Assert.Equal(new[] { true, false, true }, Faces(1));
	}

	[Fact]
	public void RateMenuComesAtItsThresholds()
	{
		Progress(4);
		// Finishing level 5 with four levels done brings up the rate menu.
		Finished(5, true, true, true);
		Load(4);
		GameObject holder = Find("RateMenuHolder"), systems = Find("Systems");
		Assert.True(holder.activeSelf);
		Run("click RateMenuSystem.RateButton 2", "wait 1");
		// Button 2 moves the next prompt threshold to 15 and hides the menu; the next click is
		// refused because the menu is gone.
		Assert.Equal(15, PlayerPrefs.GetInt("rate"));
		Assert.False(holder.activeSelf);
		Run("click RateMenuSystem.RateButton 1");
		Assert.Contains("Button RateButton1 is not interactable", log);

		// 5 is under the threshold of 15, so the menu stays hidden; at 15 it shows, and button 1
		// opens the store and sets 999999.
		systems.SendMessage("ShowRateUs", 5);
		Run("wait 1");
		Assert.False(holder.activeSelf);
		systems.SendMessage("ShowRateUs", 15);
		Run("wait 1", "click RateMenuSystem.RateButton 1", "wait 1");
		Assert.Contains("OpenURL: market://details?id=com.belnomex.lvl", log);
		Assert.Equal(999999, PlayerPrefs.GetInt("rate"));

		PlayerPrefs.SetInt("rate", 45);
		systems.SendMessage("ShowRateUs", 45);
		Run("wait 1", "click RateMenuSystem.RateButton 2", "wait 1");
		// From 45, button 2 moves the threshold to 50; at 50, button 3 sets 999999 without opening
		// the store again.
		Assert.Equal(50, PlayerPrefs.GetInt("rate"));
		systems.SendMessage("ShowRateUs", 50);
		Run("wait 1", "click RateMenuSystem.RateButton 3", "wait 1");
		Assert.Equal(999999, PlayerPrefs.GetInt("rate"));
		Assert.Single(log, l => l.StartsWith("OpenURL"));
	}

	[Fact]
	public void FiftyCompletedLevelsRollTheEndingOnceAndOpenTheFinalLevel()
	{
		Progress(50);
		Load(4);
		Assert.True(Find("EndingPanel").activeSelf);
		Assert.Equal(1f, Find("EndingPanel").GetComponent<CanvasGroup>().alpha);
		Assert.True(Level(51).levelUnlocked && Level(51).GetComponent<Button>().interactable);
		// Fifty levels done shows the ending, opens level 51, shrinks the scroll view to 0.4 of
		// the height and shows every endless node.
		Assert.Equal(0.4f, Find("ScrollView").GetComponent<RectTransform>().anchorMax.y);
		Assert.All(Host.Objects.Where(o => o.name == "EndlessNode"), node => Assert.True(node.activeSelf));
		Run("click UILevelSelectionSystem.LoadLevel 51");
		Assert.Contains("Analytics: LevelStarted {level_id=51}", log);

		Load(4);
		// The ending is shown only on the first visit after reaching fifty.
		Assert.False(Find("EndingPanel").activeSelf);
		Assert.True(Level(51).levelUnlocked);
	}

	// A tap on the 3D level cube of that name
	void Tap(string name)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(Find(name).transform.position);
		// InvariantCulture keeps "." as the decimal point, so the coordinates parse whatever the
		// machine's culture.
		Run(string.Format(CultureInfo.InvariantCulture, "down {0} {1}", p.x, p.y), "up", "wait 0.5");
	}

	static LevelComponent.LevelState[] States() { return Enumerable.Range(1, 5).Select(id => Find(id.ToString()).GetComponent<LevelComponent>().state).ToArray(); }

	[Fact]
	public void ThreeDSelectionOpensUnlockedLevelsOnly()
	{
		var (locked, open, done) = (LevelComponent.LevelState.LOCKED, LevelComponent.LevelState.UNCOMPLETED, LevelComponent.LevelState.COMPLETED);
		Load(6);
		Assert.Equal(new[] { open, locked, locked, locked, locked }, States());
		Material[] materials = Find("Systems").GetComponent<LevelSelectionSystem>().difficultyMetarials;
		Assert.Equal(materials[0].color, Find("1").GetComponent<MeshRenderer>().material.color);
		Assert.NotEqual(materials[0].color, Find("2").GetComponent<MeshRenderer>().material.color);
		// The 3D selection saves to level_selection.json, without the version prefix the 2D save
		// uses.
		Assert.True(File.Exists(Path.Combine(dir, "level_selection.json")));

		Tap("2");
		Assert.Equal(6, Scene);
		// Tapping a locked level neither changes the scene nor writes the message.
		Assert.False(PlayerPrefs.HasKey("SceneDataFromLevelSelection"));
		Tap("1");
		Assert.Equal("PositiveZ 1 level_0_01.json", string.Join(" ", new[] { "ActiveLevelFace", "ActiveLevelId", "ActiveLevelFile" }.Select(k => JSON.Parse(PlayerPrefs.GetString("SceneDataFromLevelSelection"))[k].Value)));
		Assert.Equal(3, Scene);

		// The 3D message names the finished face instead of listing three face flags.
		PlayerPrefs.SetString("SceneDataFromLevel", "{\"FinishedLevelFace\":\"PositiveZ\",\"FinishedLevelId\":\"1\"}");
		Load(6);
		Assert.Equal(new[] { done, open, open, locked, locked }, States());
		// Loading again with the same message leaves the states unchanged.
		Load(6);
		Assert.Equal(new[] { done, open, open, locked, locked }, States());
		Tap("4");
		Assert.Equal(6, Scene);

		// a drag settles on whole units within the limits
		Transform pivot = Find("CameraPivot").transform;
		// A 130-pixel upward drag settles the pivot at -1; the long drag stops at -8, and the drag
		// back returns it to 0.
		Run("down 540 500", "move 540 630", "up", "wait 0.5");
		Assert.Equal(-1f, pivot.position.y, 3);
		Run("down 540 500", "move 540 1500", "up", "wait 0.5");
		Assert.Equal(-8f, pivot.position.y, 3);

		Run("down 540 1500", "move 540 700", "up", "wait 0.5");
		Assert.Equal(0f, pivot.position.y, 3);
		// Level 3 opens in scene 1, not 3, with its own level file.
		Tap("3");
		Assert.Equal("level_1_02.json", JSON.Parse(PlayerPrefs.GetString("SceneDataFromLevelSelection"))["ActiveLevelFile"].Value);
		Assert.Equal(1, Scene);
	}
}

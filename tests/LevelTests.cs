using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using static Player;

// A level (scenes 1 and 3) played through the example, as a player types it
[Collection("Example")]
public class LevelTests : IDisposable
{
	readonly List<string> log = new List<string>();
	readonly string dir = Path.Combine(Path.GetTempPath(), "lvl-level-" + Guid.NewGuid().ToString("N"));

	public LevelTests()
	{
		Host.Log = log.Add;
		Program.Start(dir);
		Run("wait 0.1");
	}

	public void Dispose()
	{
		Directory.Delete(dir, true);
	}

	// Enters a level as the level selection names it
	void Enter(int scene, string id, string file, bool completedBefore = false)
	{
		// The bool joins as "True" or "False", which LevelSystem reads with AsBool.
		PlayerPrefs.SetString("SceneDataFromLevelSelection", "{\"ActiveLevelId\":\"" + id + "\",\"ActiveLevelFile\":\"" + file + "\",\"ActiveLevelIsCompletedBefore\":\"" + completedBefore + "\"}");
		Host.LoadScene(scene);
		Run("wait 1");
	}

	/// <summary>
	/// Locations are listed in hierarchy order, so equal strings mean the same layout.
	/// </summary>
	static string Layout() => string.Join(" ", Object.FindObjectOfType<DragDropSystem>().parentPieces.Cast<Transform>().Select(t => t.GetComponent<SelectableComponent>()).Select(p => p.locationRow + "," + p.locationColumn));

	/// <summary>
	/// This counts the taken cells on one face.
	/// </summary>
	static int Occupied(GridController grid) => grid.cellArray.Cast<CellComponent>().Sum(c => c.isOccupied);

	[Fact]
	public void TutorialIsPlayedToAWinSavedAndLeft()
	{
		Enter(3, "1", "level_0_01.json");
		string start = Layout();
		GridController front = Grids()[0];
		SelectableComponent middle = Pieces(front).Single(p => p.locationRow == 1);

		// Paused, nothing can be picked; a finger on the cube lifted in the pause lets go of it; share opened and closed mid-fade
		Run("down 100 200", "wait 0.2", "click GameMenuSystem.TogglePauseMenu", "up", "click GameMenuSystem.ToggleShareMenu", "wait 0.5");
		CanvasGroup pauseMenu = Object.FindObjectOfType<GameMenuSystem>().pauseMenuCanvasGroup;
		Assert.Equal(1f, pauseMenu.alpha);
		// A move during the pause must play no sound and must not move the piece.
		Move(middle, 2, 0);
		Run("click GameMenuSystem.TogglePauseMenu", "click GameMenuSystem.ToggleShareMenu", "wait 0.5");
		Assert.Equal(0f, pauseMenu.alpha);
		Assert.DoesNotContain("Sound: Plop", log);
		Assert.DoesNotContain(log, l => l.StartsWith("Error"));

		// Onto a taken cell, past the edge: back where it was, nothing changed
		Move(middle, 0, 0);
		Move(middle, 1, 1);
		Assert.Equal(2, log.Count(l => l == "Sound: FailPlop"));
		Assert.Equal((1, 0, 6), (middle.locationRow, middle.locationColumn, Occupied(front)));
		// Failed moves write no save.
		Assert.False(File.Exists(Path.Combine(dir, "version_1.0_level_1_save.json")));

		// One pair solved is not a win
		SolvePair(0);
		Assert.Contains("Sound: SuccessPlop", log);
		// The first successful move writes the save.
		string saved = File.ReadAllText(Path.Combine(dir, "version_1.0_level_1_save.json"));
		Run("wait 2");
		// The camera stays put, because one pair is not a win.
		Assert.Equal(Vector3.zero, Object.FindObjectOfType<AfterWinSystem>().cameraPivot.localPosition);

		SolvePair(1);
		SolvePair(2);
		Run("wait 3");
		// After all three pairs, the win animation moves the camera pivot.
		Assert.Equal(new Vector3(17, -1.75f, 0), Object.FindObjectOfType<AfterWinSystem>().cameraPivot.localPosition);
		Assert.NotEqual(saved, File.ReadAllText(Path.Combine(dir, "version_1.0_level_1_save.json")));
		string won = Layout();

		// Leaving tells the level selection, which opens the next level
		Run("click AfterWinSystem.ContinueOrRestart", "wait 1");
		Assert.Contains("Scene loaded: 4 2DLevelSelectionScene", log);
		JSONNode selection = JSON.Parse(File.ReadAllText(Path.Combine(dir, "version_1.0_level_selection.json")));
		// The selection file keeps one flag per pair under the level id.
		Assert.Equal("True True True", string.Join(" ", Enumerable.Range(0, 3).Select(i => selection["1"][i].Value)));

		// Back in the level, now completed, the pieces stand where they were saved, won, and RESTART brings back its unsolved layout
		Enter(3, "1", "level_0_01.json", true);
		// A completed level reopens from its save, already won.
		Assert.Equal(won, Layout());
		Run("wait 2");
		Assert.Equal("RESTART", Object.FindObjectOfType<AfterWinSystem>().continueText.text);
		Run("click AfterWinSystem.ContinueOrRestart", "wait 1");
		Assert.Equal(start, Layout());
		// RESTART deletes the save and reloads the file's layout.
		Assert.False(File.Exists(Path.Combine(dir, "version_1.0_level_1_save.json")));
	}

	[Fact]
	public void TapWhileADroppedPieceSettlesLeavesItWhereItIsSaved()
	{
		Enter(3, "1", "level_0_01.json");
		// A tap lands while the dropped piece settles; it must neither fail nor move the piece off
		// its cell.
		Run("down 540 1200", "move 540 960", "move 540 720", "up", "down 540 960", "up", "wait 1");
		Assert.DoesNotContain("Sound: FailPlop", log);
		Assert.All(Pieces(Grids()[0]), p => Assert.True(p.transform.position == Grids()[0].cellArray[p.locationRow, p.locationColumn].cellPosition));
		Assert.Equal(6, Occupied(Grids()[0]));
	}

	[Fact]
	public void PairIsFinishedWhenNothingOverlapsAndTheShadowIsUncovered()
	{
		// This is a size 3 level with no pieces and one inner cell, so the X pair is finished from
		// the start.
		File.WriteAllText(Path.Combine(dir, "version_1.0_level_generated.json"), "{\"size\":3,\"points\":8,\"inners\":[{\"x\":0,\"y\":1,\"z\":1}],\"puzzles\":[]}");
		Host.LoadScene(5);
		Run("wait 1");
		GridController[] grids = Grids();
		Func<bool> finished = () =>
		{
			Object.FindObjectOfType<LevelSystem>().SendMessage("CheckWinConditionsToDestroyPuzzleScene");
			return JSON.Parse(PlayerPrefs.GetString("SceneDataFromLevel"))["FinishedLevelFace0"].AsBool;
		};
		Assert.True(finished());

		// The shadow of inner cell (0, 1, 1) on the X pair is row 1, column 1 of both faces
		grids[1].cellArray[1, 1].isOccupied = 1;
		Assert.False(finished());
		grids[1].cellArray[1, 1].isOccupied = 0;
		// Columns mirror between the X faces at size 3: column 2 of one face lines up with column
		// 0 of the other, so these two cells overlap.
		grids[0].cellArray[0, 2].isOccupied = 1;
		grids[1].cellArray[0, 0].isOccupied = 1;
		Assert.False(finished());
		grids[1].cellArray[0, 0].isOccupied = 0;
		// Column 1 lines up with column 1, which is empty on the other face, and row 0 is outside
		// the shadow.
		grids[1].cellArray[0, 1].isOccupied = 1;
		Assert.True(finished());
	}
}

/*
 * Generates a random puzzle level of a given size, with or without an inner piece, and stores its
 * JSON in persistent data.
 */
using System.IO;
using UnityEngine;

public class LevelGenerationSystem : MonoBehaviour
{
	private void Generate(int size)
	{
		lvl_puzzle_generator.Level newLevel = new lvl_puzzle_generator.Level(size);
		newLevel.Generate();
		SaveGeneratedLevel(newLevel);
	}

	private void GenerateWithInnerPiece(int size)
	{
		lvl_puzzle_generator.Level newLevel = new lvl_puzzle_generator.Level(size);
		newLevel.GenerateWithInnerPiece();
		SaveGeneratedLevel(newLevel);
	}

	// Written where the generated level scene reads it, its old save and score gone
	private void SaveGeneratedLevel(lvl_puzzle_generator.Level newLevel)
	{
		string path = Application.persistentDataPath + "/version_" + IntroSystem.VERSION + "_level_generated";
		// File.Delete does not throw when the file is missing, so the first generation also works.
		File.Delete(path + "_save.json");
		File.Delete(path + "_score.json");
		File.WriteAllText(path + ".json", newLevel.ToJson());
	}
}

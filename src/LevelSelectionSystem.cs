/*
 * Keeps each level's state on the level-select cube in sync with a JSON file keyed by face name,
 * then level name. Start can load the file, or create it if missing. If the level scene left a
 * SceneDataFromLevel preference, Start marks that level completed, unlocks its neighbours and
 * saves. It then gives each level with a state above zero a difficulty material and a
 * face-dependent scale. Selecting a level that is not locked writes its face, id and file to
 * SceneDataFromLevelSelection and sends LoadWithFade to this GameObject.
 */
using UnityEngine;


using IO = System.IO;
using System.Text;

using SimpleJSON;

public class LevelSelectionSystem : MonoBehaviour
{

	public bool loadSavedFile = false;
	public Transform levelsTransform;
	public Material[] difficultyMetarials;
	private string saveFilePath;
	private JSONNode levels;

	void Start()
	{
		saveFilePath = Application.persistentDataPath + "/level_selection.json";
		if (loadSavedFile)
		{
			// On the first run, the states set in the scene are written out as the initial file.
			if (IO.File.Exists(saveFilePath)) 
			{
				Load();
			}
			else
				Save();
		}

		if (PlayerPrefs.HasKey("SceneDataFromLevel"))
		{
			string sceneDataFromLevel = PlayerPrefs.GetString("SceneDataFromLevel");
			// The key is deleted before processing, so a finished level is applied only once.
			PlayerPrefs.DeleteKey("SceneDataFromLevel");

			JSONNode sceneDataFromLevelNode = JSON.Parse(sceneDataFromLevel);


			// Both lookups are by name, so face and level object names must match the values that
			// OnSelectLevel wrote.
			Transform finishedLevel = levelsTransform.FindChild(sceneDataFromLevelNode["FinishedLevelFace"].Value).FindChild(sceneDataFromLevelNode["FinishedLevelId"].Value);
			LevelComponent levelComponent = finishedLevel.GetComponent<LevelComponent>();
			TweenComponent tweenComponent = finishedLevel.GetComponent<TweenComponent>();

			// Runs before UnlockAdjacentLevels and before the material and scale loop below, so
			// newly unlocked neighbours are also repainted and rescaled.
			FinishLevel(levelComponent, tweenComponent);
			UnlockAdjacentLevels(levelComponent);

			Save();
		}
		foreach (Transform face in levelsTransform)
		{
			foreach (Transform level in face)
			{
				LevelComponent levelComponent = level.GetComponent<LevelComponent>();
				ChangeCubeMaterialByDifficulty(levelComponent);
				SetModelScale(level);
			}
		}

	}

	void OnSelectLevel(LevelComponent levelComponent)
	{
		if (levelComponent.state != LevelComponent.LevelState.LOCKED)
		{
			// Builds the hand-off JSON that the level scene reads.
			JSONNode activeLevelNode = JSON.Parse("{ }");
			activeLevelNode["ActiveLevelFace"] = levelComponent.transform.parent.name;
			activeLevelNode["ActiveLevelId"] = levelComponent.transform.name;
			activeLevelNode["ActiveLevelFile"] = levelComponent.levelFile;

			PlayerPrefs.SetString("SceneDataFromLevelSelection", activeLevelNode.ToJSON(0));

			// This one level file passes 3 to LoadWithFade; every other file passes 1.
			if(levelComponent.levelFile.Equals("level_0_01.json")){
				this.SendMessage("LoadWithFade", 3);
			}else{
				this.SendMessage("LoadWithFade", 1);
			}
		}

	}

	void Load()
	{
		string json = IO.File.ReadAllText(saveFilePath);
		JSONNode levels = JSON.Parse(json);

		foreach (Transform face in levelsTransform)
		{
			foreach (Transform level in face)
			{
				LevelComponent levelComponent = level.GetComponent<LevelComponent>();
				// The stored integer is cast directly to the LevelState enum, so the enum's
				// numeric values must stay the same as in saved files.
				levelComponent.state = (LevelComponent.LevelState) levels[face.name][level.name]["state"].AsInt;
			}
		}
	}

	void Save()
	{
		JSONNode levels = JSON.Parse("{ }");
		foreach (Transform face in levelsTransform)
		{
			foreach (Transform level in face)
			{
				LevelComponent levelComponent = level.GetComponent<LevelComponent>();
				// Assigning through the nested SimpleJSON indexers creates the face and level
				// objects as they are needed.
				levels[face.name][level.name]["state"].AsInt = (int)levelComponent.state;
			}
		}
		IO.File.WriteAllText(saveFilePath, levels.ToJSON(0));
	}

	void ChangeCubeMaterialByDifficulty(LevelComponent levelComponent)
	{
		// Level completed OR level unlocked
		if (levelComponent.state > 0)
		{
			MeshRenderer meshRenderer = levelComponent.GetComponent<MeshRenderer>();
			// The difficulty enum value is used as the index into difficultyMetarials.
			meshRenderer.material = difficultyMetarials[(int)levelComponent.difficulty];
		}
	}

	void FinishLevel(LevelComponent levelComponent, TweenComponent tweenComponent)
	{
		// OnLevelUnlock is sent only the first time a level is completed, not when it is replayed.
		if (levelComponent.state != LevelComponent.LevelState.COMPLETED)
		{
			this.SendMessage("OnLevelUnlock", levelComponent.adjacentLevels);
		}
		
		levelComponent.state = LevelComponent.LevelState.COMPLETED;
	}

	void SetModelScale(Transform levelTransform)
	{

		LevelComponent levelComponent = levelTransform.GetComponent<LevelComponent>();
		// Locked levels keep their scene scale. Other levels are flattened along their face's
		// axis: 0.45 on x for the X faces, on y for the Y faces, and on z for the Z faces.
		if (levelComponent.state > 0)
		{
			switch(levelComponent.levelCubemapFace)
			{
			case CubemapFace.NegativeX:
				levelTransform.localScale = new Vector3(0.450f, 1.4f, 1.40f);
				break;
			case CubemapFace.PositiveX:
				levelTransform.localScale = new Vector3(0.450f, 1.4f, 1.40f);
				break;
			case CubemapFace.NegativeY:
				levelTransform.localScale = new Vector3(0.850f, 0.45f, 0.85f);
				break;
			case CubemapFace.PositiveY:
				levelTransform.localScale = new Vector3(0.850f, 0.45f, 0.85f);
				break;
			case CubemapFace.NegativeZ:
				levelTransform.localScale = new Vector3(1.050f, 1.05f, 0.45f);
				break;
			case CubemapFace.PositiveZ:
				levelTransform.localScale = new Vector3(1.050f, 1.05f, 0.45f);
				break;			
			}
		}
	}

	void SetBorderColor(Transform borderTransform)
	{
		// The border color comes from the fourth difficulty material.
		borderTransform.GetComponent<MeshRenderer>().material.SetColor("_BorderColor", difficultyMetarials[3].color);
	}

	void UnlockAdjacentLevels(LevelComponent levelComponent)
	{
		foreach (Transform level in levelComponent.adjacentLevels)
		{
			LevelComponent nextLevelComponent = level.GetComponent<LevelComponent>();
			// Completed neighbours keep their state; any other neighbour becomes UNCOMPLETED,
			// which is unlocked but not finished.
			if (nextLevelComponent.state != LevelComponent.LevelState.COMPLETED)
			{
				nextLevelComponent.state = LevelComponent.LevelState.UNCOMPLETED;
			}

			ChangeCubeMaterialByDifficulty(nextLevelComponent);
		}
	}
}

/*
 * Loads one puzzle level from JSON and builds its pieces, then judges and reports the win. Awake
 * picks the source: in build index 5 the generated level file in persistent data, otherwise a
 * Resources text asset named by the level selection's PlayerPrefs data. A save file, when present,
 * gives each piece's row and column instead of the level's own location. Pieces become cube
 * children of DragDropSystem's parent, and each filled cell of a face grid is marked occupied.
 * Inner cell indices go to Level3DSystem, and win and reset results go out as SendMessage calls to
 * components on the same GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;

public class LevelSystem : MonoBehaviour
{
	[Header ("Level Settings")]
	public int numberOfCells;
	// Cube of a piece, with a collider and a CubeComponent
	public GameObject cubePrefab;
	// Thickness of a piece, in cells
	public float pieceDepth = 0.2f;

	private GridSystem gridSystem;
	private DragDropSystem dragDropSystem;
	private GridController[] grids;
	private List<SelectableComponent>[] facePieces;
	private Vector3[] inners;
	private JSONNode sceneData;
	private bool isGenerated;
	private bool isCompletedBefore;
	private string savePath;
	private int points;
	/// <summary>
	/// One flag per face pair, in the order x, y, z.
	/// </summary>
	private bool[] finishedFaces = new bool[3];
	private bool isLevelOver;

	// The level is set before the other systems cache its pieces
	private void Awake()
	{
		gridSystem = GetComponent<GridSystem>();
		dragDropSystem = GetComponent<DragDropSystem>();
		// Even slots hold the positive face and odd slots the negative one, so f / 2 is both the
		// pair and the axis index (0 x, 1 y, 2 z). LoadLevel, CreatePiece and IsFaceFinished all
		// rely on this order.
		grids = new GridController[] { gridSystem.positiveX, gridSystem.negativeX, gridSystem.positiveY, gridSystem.negativeY, gridSystem.positiveZ, gridSystem.negativeZ };

		// The generated level and its save share this prefix, giving "..._level_generated.json"
		// and "..._level_generated_save.json".
		string levelPath = Application.persistentDataPath + "/version_" + IntroSystem.VERSION + "_level_generated";
		// With no selection data stored, "{ }" parses to an empty object, so every key read below
		// gives an empty node: AsBool is false and Value is empty.
		sceneData = JSON.Parse(PlayerPrefs.GetString("SceneDataFromLevelSelection", "{ }"));
		isGenerated = SceneManager.GetActiveScene().buildIndex == 5;
		isCompletedBefore = sceneData["ActiveLevelIsCompletedBefore"].AsBool;

		string levelJson;
		if(isGenerated)
		{
			levelJson = File.ReadAllText(levelPath + ".json");
			savePath = levelPath + "_save.json";
		}
		else
		{
			// Resources.Load takes a path without an extension, so only the file name is kept from
			// the stored level file.
			levelJson = Resources.Load<TextAsset>("Levels/" + Path.GetFileNameWithoutExtension(sceneData["ActiveLevelFile"].Value)).text;
			// Each level id has its own save file, so progress on one level never overwrites
			// another.
			savePath = Application.persistentDataPath + "/version_" + IntroSystem.VERSION + "_level_" + sceneData["ActiveLevelId"].Value + "_save.json";
		}

		LoadLevel(JSON.Parse(levelJson));
	}

	// Inner cubes, once the 3D grid is set; a frame later, a level restored solved shows its win
	private IEnumerator Start()
	{
		SendMessage("LoadObject");
		yield return null;
		OnWinConditionCheck();
	}

	private void LoadLevel(JSONNode level)
	{
		// The level's own size replaces the inspector value. SetGrids must run before any piece is
		// built, because CreatePiece reads cellArray.
		numberOfCells = level["size"].AsInt;
		points = level["points"].AsInt;
		gridSystem.SetGrids(numberOfCells);

		// The save is an array per face of {row, column} entries, written by SaveLevel in the same
		// piece order. A missing entry reads as row 0, column 0.
		JSONNode save = File.Exists(savePath) ? JSON.Parse(File.ReadAllText(savePath)) : null;
		facePieces = new List<SelectableComponent>[grids.Length];

		for(int f = 0; f < grids.Length; f++)
		{
			facePieces[f] = new List<SelectableComponent>();
			// Face f reads puzzle f / 2 and face f % 2. For example, f = 3 is puzzles[1].faces[1],
			// the negative Y face.
			JSONNode pieces = level["puzzles"][f / 2]["faces"][f % 2]["pieces"];

			for(int i = 0; i < pieces.Count; i++)
			{
				JSONNode location = save != null ? save[f][i] : pieces[i]["location"];
				facePieces[f].Add(CreatePiece(f, pieces[i], location["row"].AsInt, location["column"].AsInt));
			}
		}

		JSONNode innerNodes = level["inners"];
		inners = new Vector3[innerNodes.Count];
		for(int i = 0; i < inners.Length; i++)
		{
			// These are integer indices into the 3D grid. IsFaceFinished casts them back to index
			// cell3DArray.
			inners[i] = new Vector3(innerNodes[i]["x"].AsInt, innerNodes[i]["y"].AsInt, innerNodes[i]["z"].AsInt);
		}
		GetComponent<Level3DSystem>().loadObject = inners;
	}

	// Builds a piece at its cells and marks them occupied
	private SelectableComponent CreatePiece(int face, JSONNode piece, int row, int column)
	{
		GridController grid = grids[face];
		GameObject pieceObject = new GameObject("Piece");
		pieceObject.transform.SetParent(dragDropSystem.parentPieces);
		pieceObject.transform.position = grid.cellArray[row, column].cellPosition;

		SelectableComponent selectableComponent = pieceObject.AddComponent<SelectableComponent>();
		selectableComponent.numberOfRows = piece["size"]["row"].AsInt;
		selectableComponent.numberOfColumns = piece["size"]["column"].AsInt;
		// One cell's world size; for example, a grid of size 6 split into 3 cells gives 2.
		selectableComponent.modelScale = grid.gridSize / numberOfCells;
		selectableComponent.collisionCheckData = new int[selectableComponent.numberOfRows, selectableComponent.numberOfColumns];
		selectableComponent.locationRow = row;
		selectableComponent.locationColumn = column;

		Vector3 scale = Vector3.one * selectableComponent.modelScale;
		// A piece is thin only along its face's normal. On face 2 or 3 (Y), each cube's y scale
		// becomes 0.2 of a cell.
		scale[face / 2] *= pieceDepth;

		for(int i = 0; i < selectableComponent.numberOfRows; i++)
		{
			for(int j = 0; j < selectableComponent.numberOfColumns; j++)
			{
				// The shape array is flat and row-major. For a piece of 2 rows and 3 columns, cell
				// (1, 2) is entry 1 * 3 + 2 = 5.
				if(piece["array"][i * selectableComponent.numberOfColumns + j].AsInt == 1)
				{
					selectableComponent.collisionCheckData[i, j] = 1;
					// The level data must keep every filled cell inside the grid, because row + i
					// and column + j index cellArray directly.
					grid.cellArray[row + i, column + j].isOccupied = 1;

					GameObject cube = Instantiate(cubePrefab, pieceObject.transform);
					cube.transform.position = grid.cellArray[row + i, column + j].cellPosition;
					cube.transform.localScale = scale;
					cube.GetComponent<Renderer>().material.color = ColorSystem.instance.gameColors[face / 2].color;
					// Pointing each cube at this transform lets CubeComponent's OnPieceDrag and
					// OnPieceDrop messages reach these systems.
					cube.GetComponent<CubeComponent>().allSystems = transform;
				}
			}
		}
		return selectableComponent;
	}

	private void OnWinConditionCheck()
	{
		// All three pairs are recomputed on every check, so a pair that is broken again reads
		// false.
		for(int i = 0; i < finishedFaces.Length; i++)
		{
			finishedFaces[i] = IsFaceFinished(i);
		}

		// isLevelOver keeps the completion messages to the first time all three pairs are
		// finished.
		if(!isLevelOver && finishedFaces[0] && finishedFaces[1] && finishedFaces[2])
		{
			isLevelOver = true;
			SendMessage("OnLevelCompleted");
			SendMessage("OnLevelOver");
			SendMessage("PlayWinAnimation");

			if(isGenerated)
			{
				// Only a generated level sends its points, to both the score display and the
				// endless leaderboard.
				SendMessage("SetPoints", points);
				SendMessage("SendEndlessScore", points);
			}
			// A level completed before is only played again
			if(isGenerated || isCompletedBefore)
			{
				SendMessage("SetRestartText");
			}
		}
	}

	// Seen through the cube, the two faces overlap nowhere and leave the inner shadow uncovered
	private bool IsFaceFinished(int pair)
	{
		GridController positive = grids[pair * 2];
		GridController negative = grids[pair * 2 + 1];
		Cell3DComponent[,,] cells3D = gridSystem.grid3D.cell3DArray;

		// A cell on the positive face and one on the negative face that line up along the pair's
		// axis must not both be occupied.
		foreach(CellComponent cell in positive.cellArray)
		{
			foreach(CellComponent otherCell in negative.cellArray)
			{
				if(IsSeenThrough(cell.cellPosition, otherCell.cellPosition, pair) && cell.isOccupied == 1 && otherCell.isOccupied == 1)
				{
					return false;
				}
			}
		}

		// The projection of each inner cube onto either face of the pair must stay empty.
		foreach(Vector3 inner in inners)
		{
			Vector3 innerPosition = cells3D[(int)inner.x, (int)inner.y, (int)inner.z].cellPosition;
			foreach(GridController grid in new GridController[] { positive, negative })
			{
				foreach(CellComponent cell in grid.cellArray)
				{
					if(IsSeenThrough(cell.cellPosition, innerPosition, pair) && cell.isOccupied == 1)
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	private bool IsSeenThrough(Vector3 a, Vector3 b, int axis)
	{
		Vector3 difference = a - b;
		// Dropping the pair's axis compares the other two coordinates. For example, (1, 2, 3) and
		// (-1, 2, 3) on axis 0 leave a difference of zero, so the two points line up; 0.01 absorbs
		// float error.
		difference[axis] = 0;
		return difference.magnitude < 0.01f;
	}

	private void SaveLevel()
	{
		// Writing root[f][i][...] on missing nodes creates the arrays and objects on the way.
		// Filling f and i upward from 0 appends each entry in order.
		JSONNode root = JSON.Parse("[ ]");
		for(int f = 0; f < facePieces.Length; f++)
		{
			for(int i = 0; i < facePieces[f].Count; i++)
			{
				root[f][i]["row"].AsInt = facePieces[f][i].locationRow;
				root[f][i]["column"].AsInt = facePieces[f][i].locationColumn;
			}
		}
		File.WriteAllText(savePath, root.ToJSON(0));
	}

	// Starts the level again from its unsolved layout
	public void ResetLevel()
	{
		// Without the save file, the next LoadLevel places every piece at its location from the
		// level data.
		File.Delete(savePath);
		// Reloads the current scene, so Awake builds the level afresh.
		SendMessage("LoadWithFade", SceneManager.GetActiveScene().buildIndex);
	}

	// Tells the level selection which face pairs are finished; a level completed before has nothing new to tell
	private void CheckWinConditionsToDestroyPuzzleScene()
	{
		if(isCompletedBefore)
		{
			return;
		}
		// Fresh pairs are computed here instead of reading finishedFaces. Each flag is stored as
		// the string "True" or "False".
		JSONNode root = JSON.Parse("{ }");
		root["FinishedLevelId"] = sceneData["ActiveLevelId"].Value;
		root["FinishedLevelFace"] = sceneData["ActiveLevelFace"].Value;

		for(int i = 0; i < finishedFaces.Length; i++)
		{
			root["FinishedLevelFace" + i] = string.Empty + IsFaceFinished(i);
		}
		// The level selection reads this key.
		PlayerPrefs.SetString("SceneDataFromLevel", root.ToJSON(0));
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

// Plays a level scene through the example as a player would: turns the cube and drags pieces with typed touches
public static class Player
{
	public static void Run(params string[] lines)
	{
		foreach(string line in lines)
		{
			Program.Run(line);
		}
	}

	public static GridController[] Grids()
	{
		GridSystem g = Object.FindObjectOfType<GridSystem>();
		return new[] { g.positiveX, g.negativeX, g.positiveY, g.negativeY, g.positiveZ, g.negativeZ };
	}

	public static SelectableComponent[] Pieces(GridController grid)
	{
		// Keeps pieces lying in the face's plane. The grid's position also serves as the face
		// normal, which holds only while the cube is centred at the origin.
		return Object.FindObjectOfType<DragDropSystem>().parentPieces.Cast<Transform>().Select(t => t.GetComponent<SelectableComponent>())
			.Where(p => Mathf.Abs(Vector3.Dot(p.transform.position - grid.transform.position, grid.transform.position)) < 0.01f).ToArray();
	}

	// Centre of cell (row, column) of a grid, also past its edge
	public static Vector3 Cell(GridController grid, int row, int column)
	{
		CellComponent[,] cells = grid.cellArray;
		// Steps out from cell [0,0] by the row and column spacing, so the grid needs at least 2×2
		// cells. On a 4-wide grid, row 5 lands one cell past the edge.
		return cells[0, 0].cellPosition + (cells[1, 0].cellPosition - cells[0, 0].cellPosition) * row + (cells[0, 1].cellPosition - cells[0, 0].cellPosition) * column;
	}

	static string At(Vector3 world)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(world);
		return Mathf.RoundToInt(s.x) + " " + Mathf.RoundToInt(s.y);
	}

	// Turns the cube with drags off the cube until the grid's face looks at the camera
	public static void TurnTo(GridController grid)
	{
		CameraSystem cameraSystem = Object.FindObjectOfType<CameraSystem>();
		for(int i = 0; i < 12 && cameraSystem.currentGridController != grid; i++)
		{
			// Drags start at (100, 200), off the cube. Every fourth drag is upward so the faces
			// above and below come round too. After 12 drags it stops without checking.
			Run("down 100 200", i % 4 == 3 ? "move 100 560" : "move 460 200", "up", "wait 1");
		}
	}

	// Drags a piece by one of its cubes so that its corner lands on (row, column) of the face in front
	public static void Move(SelectableComponent piece, int row, int column)
	{
		GridController grid = Object.FindObjectOfType<CameraSystem>().currentGridController;
		int i = 0, j = 0;
		// Takes the first covered cell in row-major order, since the corner itself may be empty. A
		// piece with no covered cell runs i past its rows.
		while(piece.collisionCheckData[i, j] == 0)
		{
			j = (j + 1) % piece.numberOfColumns;
			i += j == 0 ? 1 : 0;
		}
		// The same (i, j) offset at both ends puts the corner, not the grabbed cube, on (row,
		// column).
		Vector3 from = Cell(grid, piece.locationRow + i, piece.locationColumn + j), to = Cell(grid, row + i, column + j);
		Run("down " + At(from), "move " + At(Vector3.Lerp(from, to, 0.5f)), "move " + At(to), "up", "wait 0.5");
	}

	// Finds where every piece of a face pair goes and moves them there, face by face
	public static void SolvePair(int pair)
	{
		GridController[] grids = Grids();
		// Grids come as positive then negative per axis, so pair 0, 1, 2 is X, Y, Z. The pair
		// number also serves as the axis index for Index.
		GridController[] faces = { grids[pair * 2], grids[pair * 2 + 1] };
		int n = faces[0].numberOfCells;
		// Cells seen through the cube: a cell of the positive face and its twin on the negative face share an index
		List<int>[] twin = faces.Select(f => f.cellArray.Cast<CellComponent>().Select(c => Index(faces[0], c.cellPosition, pair)).ToList()).ToArray();
		Cell3DComponent[,,] inner = Object.FindObjectOfType<Grid3DController>().cell3DArray;
		// These are the cells under the level's 3D objects, seen along the axis. No piece may
		// cover them.
		HashSet<int> shadow = new HashSet<int>(Object.FindObjectOfType<Level3DSystem>().loadObject.Select(v => Index(faces[0], inner[(int)v.x, (int)v.y, (int)v.z].cellPosition, pair)));
		List<(int face, SelectableComponent piece)> pieces = new List<(int, SelectableComponent)>();
		for(int f = 0; f < 2; f++)
		{
			pieces.AddRange(Pieces(faces[f]).Select(p => (f, p)));
		}
		int[] targets = new int[pieces.Count];
		// own[f] maps a face's piece numbers, as Steps uses them, back to indices in pieces.
		List<int>[] own = Enumerable.Range(0, 2).Select(f => Enumerable.Range(0, pieces.Count).Where(i => pieces[i].face == f).ToList()).ToArray();
		// The search's callback fills this in. A full placement counts only when both faces can
		// reach it.
		List<(int piece, int place)>[] plans = new List<(int, int)>[2];
		// A solution whose places both faces can reach
		Search(0, pieces, targets, new bool[n * n], twin, shadow, n, () => (plans = own.Select(o => Steps(o.Select(i => pieces[i].piece).ToList(), o.Select(i => targets[i]).ToArray(), n)).ToArray()).All(p => p != null));

		for(int f = 0; f < 2; f++)
		{
			TurnTo(faces[f]);
			foreach((int piece, int place) step in plans[f])
			{
				Move(pieces[own[f][step.piece]].piece, step.place / n, step.place % n);
			}
		}
	}

	// The fewest drops that bring a face's pieces to their places, each drop into free room
	static List<(int piece, int place)> Steps(List<SelectableComponent> pieces, int[] goal, int n)
	{
		int[] start = pieces.Select(p => Location(p, n)).ToArray();
		// Keyed by the joined text because arrays compare by reference. Each entry keeps its
		// predecessor and the drop that led to it.
		Dictionary<string, (int[] from, int piece, int place)> seen = new Dictionary<string, (int[], int, int)> { { string.Join(",", start), (null, 0, 0) } };
		Queue<int[]> queue = new Queue<int[]>(new[] { start });
		// The goal is checked at the front of the queue, so the first goal reached in
		// breadth-first order takes the fewest drops.
		while(queue.Count > 0 && !queue.Peek().SequenceEqual(goal))
		{
			int[] state = queue.Dequeue();
			for(int i = 0; i < pieces.Count; i++)
			{
				HashSet<int> others = new HashSet<int>(Enumerable.Range(0, pieces.Count).Where(k => k != i).SelectMany(k => Cells(pieces[k], state[k], n)));
				for(int place = 0; place < n * n; place++)
				{
					int[] next = (int[])state.Clone();
					next[i] = place;
					// A drop may go anywhere, not only next to the piece, as long as every cell
					// stays on the face and is free.
					if(Cells(pieces[i], place, n).All(c => c >= 0 && !others.Contains(c)) && seen.TryAdd(string.Join(",", next), (state, i, place)))
					{
						queue.Enqueue(next);
					}
				}
			}
		}
		if(queue.Count == 0)
		{
			return null;
		}
		List<(int, int)> steps = new List<(int, int)>();
		// Walks back to the start, inserting at the front so the drops come out in order. A start
		// equal to the goal gives an empty list.
		for(int[] state = queue.Peek(); seen[string.Join(",", state)].from != null; state = seen[string.Join(",", state)].from)
		{
			steps.Insert(0, (seen[string.Join(",", state)].piece, seen[string.Join(",", state)].place));
		}
		return steps;
	}

	static int Location(SelectableComponent p, int n) => p.locationRow * n + p.locationColumn;

	// Cells a piece covers with its corner at a place; -1 past the edge
	static HashSet<int> Cells(SelectableComponent p, int place, int n)
	{
		HashSet<int> cells = new HashSet<int>();
		for(int i = 0; i < p.numberOfRows; i++)
		{
			for(int j = 0; j < p.numberOfColumns; j++)
			{
				if(p.collisionCheckData[i, j] == 1)
				{
					// With n = 4 and place 3 (row 0, column 3), a cube at j = 1 falls in column 4
					// and gives -1.
					cells.Add(place / n + i < n && place % n + j < n ? (place / n + i) * n + place % n + j : -1);
				}
			}
		}
		return cells;
	}


	static int Index(GridController grid, Vector3 position, int axis)
	{
		foreach(CellComponent c in grid.cellArray)
		{
			Vector3 d = c.cellPosition - position;
			// Ignoring the axis coordinate matches cells that line up through the cube.
			d[axis] = 0;
			if(d.magnitude < 0.01f)
			{
				return c.row * grid.numberOfCells + c.column;
			}
		}
		return -1;
	}

	// Each piece in turn at a place where, seen through, nothing overlaps and the shadow stays uncovered
	static bool Search(int k, List<(int face, SelectableComponent piece)> pieces, int[] targets, bool[] taken, List<int>[] twin, HashSet<int> shadow, int n, Func<bool> done)
	{
		if(k == pieces.Count)
		{
			return done();
		}
		SelectableComponent p = pieces[k].piece;
		for(int target = 0; target < n * n; target++)
		{
			List<int> cells = Cells(p, target, n).Select(c => c < 0 ? -1 : twin[pieces[k].face][c]).ToList();
			// taken is shared by both faces, so pieces on opposite faces may not overlap when seen
			// through.
			if(cells.Any(c => c < 0 || taken[c] || shadow.Contains(c)))
			{
				continue;
			}
			cells.ForEach(c => taken[c] = true);
			targets[k] = target;
			if(Search(k + 1, pieces, targets, taken, twin, shadow, n, done))
			{
				return true;
			}
			// Unmarks the cells on backtrack so later targets see the board as it was before this
			// piece.
			cells.ForEach(c => taken[c] = false);
		}
		return false;
	}
}

/*
 * Checks the puzzle generator for levels of size 3 to 6, with and without inner pieces. Pieces
 * moved back to their original locations must cover every cell of each face pair exactly once,
 * except the inner cubes' shadow. The generated layout must not already be finished, and points
 * must add up. Other tests cover refusing an empty piece and mirroring a piece. The last test
 * reads the level's JSON back and checks that each face stores its cells in its own numbering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Xunit;
using lvl_puzzle_generator;
using lvl_puzzle_generator.PuzzleGenerator;

public class GeneratorTests
{
	static Level Make(int size, bool inner)
	{
		var level = new Level(size);
		if (inner) level.GenerateWithInnerPiece();
		else level.Generate();
		return level;
	}

	// the inner cells seen through a pair, in its base frame: Orange (y, z), Green (z, x), Red (y, x)
	static HashSet<string> Shadow(Level level, Puzzle puzzle)
	{
		// Cells are keyed "r,c" so they compare with Coverage indices. For example, an Orange pair
		// with inner x=1, y=2, z=0 shades "2,0".
		return new HashSet<string>(level.Inners.Values.Select(c => puzzle.Color == Puzzle.Type.Orange ? c.y + "," + c.z
			: puzzle.Color == Puzzle.Type.Green ? c.z + "," + c.x : c.y + "," + c.x));
	}

	// number of pieces covering each cell of a face pair, pieces put back (or left) where they are
	static int[,] Coverage(int n, IEnumerable<Piece> pieces, bool putBack)
	{
		var count = new int[n, n];
		foreach (var p in pieces)
		{
			// Working on a clone means moving to the original location leaves the level's own
			// pieces where they are.
			var piece = (Piece)p.Clone();
			if (putBack) piece.MoveTo(piece.OriginalLocation);
			foreach (var c in piece.Coordinates.Values) count[c.r, c.c]++;
		}
		return count;
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PiecesPutBackCoverEachPairOnceOutsideTheShadow(bool inner)
	{
		for (int n = 3; n <= 6; n++)
		{
			var level = Make(n, inner);
			Assert.Equal(level.Puzzles.Sum(p => p.Point), level.Points);
			// An inner level holds between 2 and n inner cubes, inclusive.
			if (inner) Assert.InRange(level.Inners.Count, 2, n);
			else Assert.Empty(level.Inners);
			foreach (var puzzle in level.Puzzles)
			{
				var shadow = Shadow(level, puzzle);
				var count = Coverage(n, puzzle.SeparatedFaces.SelectMany(f => f.Pieces), true);
				for (int r = 0; r < n; r++)
					for (int c = 0; c < n; c++)
						Assert.Equal(shadow.Contains(r + "," + c) ? 0 : 1, count[r, c]);
			}
		}
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void MixedPairIsNotFinished(bool inner)
	{
		var level = Make(4, inner);
		foreach (var puzzle in level.Puzzles)
		{
			var shadow = Shadow(level, puzzle);
			var faces = puzzle.SeparatedFaces.Select(f => Coverage(4, f.Pieces, false)).ToArray();
			bool finished = true;
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
				{
					// Neither face alone may stack two pieces on one cell.
					Assert.True(faces[0][r, c] <= 1 && faces[1][r, c] <= 1);
					if (faces[0][r, c] + faces[1][r, c] > (shadow.Contains(r + "," + c) ? 0 : 1)) finished = false;
				}
			// At least one cell must be over- or under-covered, so no pair starts solved.
			Assert.False(finished);
		}
	}

	[Fact]
	public void PieceOfNoCellIsRefused()
	{
		// A piece of zero cells must be refused.
		Assert.Throws<ArgumentException>(() => PieceFactory.Generate(0));
	}

	[Fact]
	public void ReflectionMirrorsWithinItsBounds()
	{
		var piece = new Piece();
		piece.AddCoordinate(new Coordinate(1, 1));
		piece.AddCoordinate(new Coordinate(1, 2));
		piece.ReflectX(1, 4);
		piece.ReflectY(1, 4);
		// The expected cells match the map v to 4 - v on both axes: (1,1) ends at (3,3) and (1,2)
		// at (3,2).
		Assert.Equal("3,2 3,3", Cells(piece.Coordinates.Values));
	}

	[Fact]
	public void JsonHoldsEachFaceInItsOwnNumbering()
	{
		var level = Make(5, true);
		var root = JsonDocument.Parse(level.ToJson()).RootElement;
		Assert.Equal(5, root.GetProperty("size").GetInt32());
		Assert.Equal(level.Points, root.GetProperty("points").GetInt32());
		Assert.Equal(level.Inners.Keys.OrderBy(k => k), root.GetProperty("inners").EnumerateArray()
			.Select(c => c.GetProperty("x").GetInt32() + "," + c.GetProperty("y").GetInt32() + "," + c.GetProperty("z").GetInt32()).OrderBy(k => k));
		// base frame -> face: Orange (as is, X), Green (X+Y, X), Red (as is, X)
		var reflect = new[,] { { 0, 1 }, { 3, 1 }, { 0, 1 } };
		var puzzles = root.GetProperty("puzzles").EnumerateArray().ToArray();
		Assert.Equal(3, puzzles.Length);
		for (int i = 0; i < 3; i++)
		{
			var puzzle = level.Puzzles[i];
			Assert.Equal((int)puzzle.Color, puzzles[i].GetProperty("color").GetInt32());
			// The three pairs come in colour order 1, 2, 3.
			Assert.Equal(i + 1, (int)puzzle.Color);
			for (int f = 0; f < 2; f++)
			{
				var read = puzzles[i].GetProperty("faces")[f].GetProperty("pieces").EnumerateArray().Select(p =>
				{
					int row = p.GetProperty("location").GetProperty("row").GetInt32(), col = p.GetProperty("location").GetProperty("column").GetInt32();
					int columns = p.GetProperty("size").GetProperty("column").GetInt32();
					var array = p.GetProperty("array").EnumerateArray().Select(a => a.GetInt32()).ToArray();
					// The shape array must hold exactly rows times columns entries.
					Assert.Equal(p.GetProperty("size").GetProperty("row").GetInt32() * columns, array.Length);
					return Cells(Enumerable.Range(0, array.Length).Where(k => array[k] == 1).Select(k =>
					{
						// A flat index becomes a cell offset from the location. With 3 columns, k
						// = 4 gives row + 1, column + 1.
						int r = row + k / columns, c = col + k % columns;
						return new Coordinate((reflect[i, f] & 2) != 0 ? 4 - r : r, (reflect[i, f] & 1) != 0 ? 4 - c : c);
					}));
				}).OrderBy(s => s);
				var expected = puzzle.SeparatedFaces[f].Pieces.Select(p => Cells(p.Coordinates.Values)).OrderBy(s => s);
				// Each piece is compared as a sorted cell string, so the order of pieces and cells
				// does not matter.
				Assert.Equal(expected, read);
			}
		}
	}

	static string Cells(IEnumerable<Coordinate> cells)
	{
		// Sorting makes the string independent of the order the cells were stored in.
		return string.Join(" ", cells.Select(c => c.ToString()).OrderBy(s => s));
	}
}

/*
 * Models one N by N face: which cells are taken, the pieces on it, the count of taken cells, and
 * the cells covered by the inner piece's shadow in this colour. AddPiece and MovePieceTo both go
 * through Mark, so Grid and Count follow the pieces. NextCoordinate finds the next cell to fill,
 * and Draw prints the face.
 */
using System;
using System.Collections.Generic;
using lvl_puzzle_generator.PuzzleGenerator;

namespace lvl_puzzle_generator
{
  public class Face
  {
    /// <summary>
    /// NextCoordinate skips shadow cells, but they are never set in Grid, so CheckOverlap treats
    /// them as free.
    /// </summary>
    private HashSet<string> _shadow = new HashSet<string>();

    public Face(int n) : this(n, Puzzle.Type.None, null) {}
    public Face(int n, Puzzle.Type color, Dictionary<string, Coordinate3> inners)
    {
      N = n;
      Grid = new bool[n, n];
      Pieces = new List<Piece>();
      if(inners != null)
      {
        foreach(var c in inners)
          _shadow.Add(c.Value.ToCoordinate(color).ToString());
      }
    }

    public int N { get; private set; }
    public bool[,] Grid { get; private set; }
    public List<Piece> Pieces { get; private set; }
    public int Count { get; private set; }

    public void AddPiece(Piece piece)
    {
      Pieces.Add(piece);
      Mark(piece, true);
    }

    // Next empty cell (row by row) out of the inner piece's shadow
    public Coordinate NextCoordinate()
    {
      for(var r=0; r<N; r++)
      {
        for(var c=0; c<N; c++)
        {
          var coordinate = new Coordinate(r, c);
          if(!Grid[r,c] && !_shadow.Contains(coordinate.ToString())) return coordinate;
        }
      }
      // Null when every cell is taken or shadowed.
      return null;
    }

    public bool CheckOverlap(Coordinate c)
    {
      // Off-grid cells count as overlapping, so one test covers both bounds and taken cells.
      return c.r < 0 || c.c < 0 || c.r >= N || c.c >= N || Grid[c.r,c.c];
    }

    // Moves the piece only when all its cells land inside the face on free cells (or its own)
    public bool MovePieceTo(Piece piece, Coordinate coordinate)
    {
      var location = piece.GetLocation();
      foreach(var c in piece.Coordinates)
      {
        // For example, location 1,1, target 2,0 and cell 1,2 give 2,1.
        var moved = new Coordinate(c.Value.r + coordinate.r - location.r, c.Value.c + coordinate.c - location.c);
        if(CheckOverlap(moved) && !piece.Coordinates.ContainsKey(moved.ToString())) return false;
      }
      // Unmarking first keeps the cells shared by the old and new place taken afterwards.
      Mark(piece, false);
      piece.MoveTo(coordinate);
      Mark(piece, true);
      return true;
    }

    public void Draw()
    {
      for(var r=0; r<N; r++)
      {
        var line = "";
        for(var c=0; c<N; c++)
          line += Grid[r,c] ? "#" : (_shadow.Contains(r + "," + c) ? "o" : ".");
        Console.WriteLine(line);
      }
    }

    private void Mark(Piece piece, bool taken)
    {
      foreach(var c in piece.Coordinates)
        Grid[c.Value.r,c.Value.c] = taken;
      Count += taken ? piece.Count : -piece.Count;
    }
  }
}

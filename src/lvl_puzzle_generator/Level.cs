/*
 * Generates a level of three coloured puzzles of one size, optionally built around a
 * face-connected inner piece in the Size-cubed core, and writes it as JSON. Generate or
 * GenerateWithInnerPiece sets Inners. Build then fills, separates and mixes one Puzzle per colour
 * and sums their points. ToJson writes two faces of each puzzle and needs one of the generate
 * methods to have run first, since Puzzles is null before Build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using lvl_puzzle_generator.PuzzleGenerator;

namespace lvl_puzzle_generator
{
  public class Level
  {
    /// <summary>
    /// The order matters: it sets the rows of _reflections and the order of the puzzles in the
    /// JSON.
    /// </summary>
    private static readonly Puzzle.Type[] _types = { Puzzle.Type.Orange, Puzzle.Type.Green, Puzzle.Type.Red };
    // Reflections from a pair's base frame to each face's own numbering: 1 = ReflectX, 2 = ReflectY
    private static readonly int[,] _reflections = { {0, 1}, {3, 1}, {0, 1} };

    public Level(int size)
    {
      Size = size;
      Inners = new Dictionary<string, Coordinate3>();
    }

    public int Size { get; private set; }
    public Puzzle[] Puzzles;
    public int Points;
    public Dictionary<string, Coordinate3> Inners;

    public void Generate()
    {
      Inners = new Dictionary<string, Coordinate3>();
      Build(null);
    }

    public void GenerateWithInnerPiece()
    {
      Inners = new Dictionary<string, Coordinate3>();
      var first = new Coordinate3(SCRandom.random.Next(0, Size), SCRandom.random.Next(0, Size), SCRandom.random.Next(0, Size));
      Inners.Add(first.ToString(), first);
      var targetSize = SCRandom.random.Next(2, Size + 1);
      while(Inners.Count < targetSize)
      {
        // Grow from a random cell of the piece to a face-adjacent one
        var current = Inners.Values.ElementAt(SCRandom.random.Next(0, Inners.Count));
        var d = SCRandom.random.Next(0, 6);
        // d picks one of six neighbours: d/2 is the axis (0 x, 1 y, 2 z) and its parity is the
        // sign, so d = 3 gives y - 1.
        var step = (d % 2 == 0) ? 1 : -1;
        var next = new Coordinate3(current.x + (d/2 == 0 ? step : 0), current.y + (d/2 == 1 ? step : 0), current.z + (d/2 == 2 ? step : 0));
        // Steps that leave the cube or land on a taken cell are retried, so the piece stays inside
        // and face-connected.
        if(next.x < 0 || next.y < 0 || next.z < 0 || next.x >= Size || next.y >= Size || next.z >= Size || Inners.ContainsKey(next.ToString())) continue;
        Inners.Add(next.ToString(), next);
      }
      Build(Inners);
    }

    private void Build(Dictionary<string, Coordinate3> inners)
    {
      Puzzles = new Puzzle[_types.Length];
      // Reset so that generating again does not add to the old points.
      Points = 0;
      for(var i=0; i<_types.Length; i++)
      {
        Puzzles[i] = new Puzzle(Size, _types[i], inners);
        Puzzles[i].Fill();
        Puzzles[i].Seperate();
        Puzzles[i].Mix();
        Points += Puzzles[i].Point;
      }
    }

    public string ToJson()
    {
      JSONNode node = JSON.Parse("{ }");
      node["size"].AsInt = Size;
      node["points"].AsInt = Points;
      node["inners"] = JSON.Parse("[ ]");
      foreach(var c in Inners.Values)
      {
        JSONNode inner = JSON.Parse("{ }");
        inner["x"].AsInt = c.x;
        inner["y"].AsInt = c.y;
        inner["z"].AsInt = c.z;
        // An index of -1 appends to a SimpleJSON array.
        node["inners"][-1] = inner;
      }
      node["puzzles"] = JSON.Parse("[ ]");
      for(var i=0; i<Puzzles.Length; i++)
      {
        JSONNode puzzle = JSON.Parse("{ }");
        puzzle["color"].AsInt = (int)Puzzles[i].Color;
        puzzle["faces"] = JSON.Parse("[ { \"pieces\": [ ] }, { \"pieces\": [ ] } ]");
        for(var f=0; f<2; f++)
        {
          foreach(var p in Puzzles[i].SeparatedFaces[f].Pieces)
          {
            // Each face in its own rows and columns, on a copy of the piece
            var piece = (Piece)p.Clone();
            // Row i is the colour and column f is the face: Green's first face has 3, so it is
            // reflected in both X and Y.
            if((_reflections[i,f] & 1) != 0) piece.ReflectX(0, Size);
            if((_reflections[i,f] & 2) != 0) piece.ReflectY(0, Size);
            puzzle["faces"][f]["pieces"][-1] = JSON.Parse(piece.ToJson());
          }
        }
        node["puzzles"][-1] = puzzle;
      }
      return node.ToJSON(0);
    }
  }
}

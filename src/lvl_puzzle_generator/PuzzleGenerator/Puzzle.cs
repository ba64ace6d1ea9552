/*
 * Builds an N×N tiling puzzle: Fill covers the free cells of CombinedFace with random pieces while
 * leaving the inner cells empty, Seperate deals those pieces onto two faces, and Mix scatters them
 * and scores the scramble. The calls must run in that order, because Seperate reads
 * CombinedFace.Pieces and Mix reads SeparatedFaces and the _innerList built by Fill. A scramble
 * that already passes IsFinished makes Mix regenerate everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using lvl_puzzle_generator;

namespace lvl_puzzle_generator.PuzzleGenerator
{
  public class Puzzle
  {
    private Dictionary<string, Coordinate> _innerList;

    public Puzzle(int n, Type color, Dictionary<string, Coordinate3> inners)
    {
      N = n;
      CombinedFace = new Face(n, color, inners);
      Color = color;
      Inners = inners;
    }
    public Puzzle(int n)
    {
      N = n;
      CombinedFace = new Face(n);
    }

    public int N { get; private set; }
    public Face CombinedFace { get; private set; }
    public Face[] SeparatedFaces { get; private set; }
    public Type Color { get; private set; }
    public Dictionary<string, Coordinate3> Inners { get; private set; }
    public int Point { get; private set; }

    public void Fill()
    {
      CombinedFace = new Face(N, Color, Inners);
      _innerList = new Dictionary<string, Coordinate>();

      if(Inners != null)
      {
        foreach(var c in Inners)
        {
          // Inner 3D cells are projected to 2D for this color; two that project to the same cell
          // are kept once.
          var coordinate = c.Value.ToCoordinate(Color);
          try {
            _innerList.Add(coordinate.ToString(), coordinate);
          } catch(ArgumentException) {
          }
        }
      }

      // Each pass starts a piece at the face's next cell; the loop ends when NextCoordinate
      // returns null.
      for(var emptyCoordinate = CombinedFace.NextCoordinate(); emptyCoordinate != null; emptyCoordinate = CombinedFace.NextCoordinate())
      {
        // Next(3, 5) yields 3 or 4 cells.
        var targetSize = SCRandom.random.Next(3, 5);
        var shuffleList = new Dictionary<string, Coordinate>() {{emptyCoordinate.ToString(), emptyCoordinate}};
        // Each step collects every free neighbour of the cells chosen so far and picks one at
        // random; with no free neighbour the piece stops early and may hold only one or two cells.
        for(var i=1; i<targetSize; i++)
        {
          var tempList = new Dictionary<string, Coordinate>();
          foreach(var c in shuffleList)
          {
            for(var d=0; d<4; d++)
            {
              var tempCoordinate = c.Value.GetAdjacent((Coordinate.Direction)d);
              if(CombinedFace.CheckOverlap(tempCoordinate) || _innerList.ContainsKey(tempCoordinate.ToString()) || tempList.Keys.Contains(tempCoordinate.ToString()) || shuffleList.Keys.Contains(tempCoordinate.ToString())) continue;
              tempList.Add(tempCoordinate.ToString(), tempCoordinate);
            }
          }
          if(tempList.Count != 0) {
            var array = tempList.Keys.ToArray();
            Coordinate nextCoordinate = null;
            tempList.TryGetValue(array[SCRandom.random.Next(0, array.Count())], out nextCoordinate);
            shuffleList.Add(nextCoordinate.ToString(), nextCoordinate);
          } else break;
        }

        // Add to grid
        var pieceCoordinates = new Piece();
        foreach(var s in shuffleList)
        {
          pieceCoordinates.AddCoordinate(s.Value);
        }
        CombinedFace.AddPiece(pieceCoordinates);
        pieceCoordinates.SetOriginalLocation();
      }
    }

    public void Seperate()
    {
      SeparatedFaces = new Face[] {
        new Face(N),
        new Face(N)
      };
      foreach(var p in CombinedFace.Pieces)
      {
        // Goes to whichever face's Count is not larger, ties going to face 0.
        if(SeparatedFaces[0].Count <= SeparatedFaces[1].Count)
          SeparatedFaces[0].AddPiece(p);
        else
          SeparatedFaces[1].AddPiece(p);
      }
    }

    public void Mix()
    {
      foreach(var face in SeparatedFaces)
      {
        foreach(var p in face.Pieces)
        {
          // N^3 random move attempts per piece, for example 27 when N is 3.
          for(var i=0; i<Math.Pow(N, 3); i++)
            face.MovePieceTo(p, new Coordinate(SCRandom.random.Next(0, N), SCRandom.random.Next(0, N)));
        }
      }
      Point = 0;
      foreach(var face in SeparatedFaces)
      {
        foreach(var p in face.Pieces)
        {
          var startLocation = p.OriginalLocation;
          var targetLocation = p.GetLocation();
          // Manhattan distance: moving from (0, 0) to (2, 1) adds 3.
          Point += Math.Abs(startLocation.r - targetLocation.r) + Math.Abs(startLocation.c - targetLocation.c);
        }
      }
      Point -= _innerList.Count;
      // A scramble that is already solved is rebuilt from Fill; the nested Mix sets Point and the
      // return skips the scaling below.
      while(IsFinished())
      {
        Fill();
        Seperate();
        Mix();
        return;
      }
      // Scales by 2^(N-2): N = 4 multiplies the score by 4.
      Point = Point*(int)Math.Pow(2, N-2);
    }

    /// <summary>
    /// True only when no inner cell is occupied on either face and no cell is occupied on both
    /// faces.
    /// </summary>
    private bool IsFinished()
    {
      // Check inners are empty
      foreach(var c in _innerList)
      {
        foreach(var face in SeparatedFaces)
        {
          if(face.Grid[c.Value.r,c.Value.c] || face.Grid[c.Value.r,c.Value.c]) {
            return false;
          }
        }
      }
      // Check overlaps
      for(var r=0; r<N; r++)
      {
        for(var c=0; c<N; c++)
        {
          if(SeparatedFaces[0].Grid[r,c] && SeparatedFaces[1].Grid[r,c]) {
            return false;
          }
        }
      }
      return true;
    }
    
    public void Draw()
    {
      foreach(var face in SeparatedFaces)
      {
        face.Draw();
        Console.WriteLine();
      }
    }

    /// <summary>
    /// Passed to Face and to Coordinate3.ToCoordinate to choose how inner cells map onto the face.
    /// </summary>
    public enum Type {
      None = 0,
      Orange = 1,
      Green = 2,
      Red = 3
    }
  }
}

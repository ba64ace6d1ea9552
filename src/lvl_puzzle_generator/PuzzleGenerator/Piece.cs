/*
 * Holds a set of grid cells keyed by each Coordinate's ToString text, so a cell can be stored only
 * once and found by position. GetLocation (smallest row and column) and GetSize give the piece's
 * bounding box, and GetArray, GetBorders and ToJson all lay cells out row-major inside that box.
 * MoveTo, ReflectX and ReflectY build a new dictionary because changing a cell changes its key.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using lvl_puzzle_generator;

namespace lvl_puzzle_generator.PuzzleGenerator
{
  public class Piece: ICloneable
  {
    public Piece()
    {
      Coordinates = new Dictionary<string, Coordinate>();
    }

    public Dictionary<string, Coordinate> Coordinates { get; private set; }
    public int Count { get { return Coordinates.Count; } }
    public Coordinate OriginalLocation { get; private set; }

    public bool AddCoordinate(Coordinate coordinate)
    {
      try {
        // Dictionary.Add throws ArgumentException on a duplicate key, so a cell already present is
        // rejected with false instead of being replaced.
        Coordinates.Add(coordinate.ToString(), coordinate);
        return true;
      } catch(ArgumentException) {
        return false;
      }
    }

    public Coordinate GetLocation()
    {
      // Starting at int.MaxValue lets the first cell lower both parts; an empty piece returns
      // (MaxValue, MaxValue).
      var location = new Coordinate(int.MaxValue, int.MaxValue);
      foreach(var c in Coordinates)
      {
        if(c.Value.r < location.r) location.r = c.Value.r;
        if(c.Value.c < location.c) location.c = c.Value.c;
      }
      return location;
    }

    public void SetOriginalLocation()
    {
      // Puzzle.Mix later compares the moved location with this to score how far the piece
      // travelled.
      OriginalLocation = GetLocation();
    }

    public Coordinate GetSize()
    {
      var start = GetLocation();
      var end = new Coordinate(int.MinValue, int.MinValue);
      foreach(var c in Coordinates)
      {
        if(c.Value.r > end.r) end.r = c.Value.r;
        if(c.Value.c > end.c) end.c = c.Value.c;
      }
      // Inclusive span: rows 2..4 and column 5 only give size (3, 1).
      return new Coordinate(end.r-start.r+1, end.c-start.c+1);
    }

    public int[] GetArray()
    {
      var location = GetLocation();
      var size = GetSize();
      int[] array = new int[size.r*size.c];
      foreach(var v in Coordinates)
        array[size.c*(v.Value.r-location.r) + (v.Value.c-location.c)] = 1;
      return array;
    }

    public int[] GetBorders()
    {
      var location = GetLocation();
      var size = GetSize();
      int[] array = new int[size.r*size.c];
      foreach(var v in Coordinates)
      {
        var index = size.c*(v.Value.r-location.r) + (v.Value.c-location.c);
        array[index] = 0;
        // Each direction whose neighbour is outside the piece sets bit 2^d, giving a 4-bit mask of
        // open sides; a lone cell gets 15.
        for(var d=0; d<4; d++) {
          var adjacent = v.Value.GetAdjacent((Coordinate.Direction)d);
          if(Coordinates.ContainsKey(adjacent.ToString())) continue;
          array[index] |= (int)Math.Pow(2, d);
        }
      }
      return array;
    }

    public Piece MoveTo(Coordinate coordinate)
    {
      var location = GetLocation();
      // Offset that puts the top-left corner on the target, applied to every cell.
      var distance = new Coordinate(coordinate.r - location.r, coordinate.c - location.c);
      var newCoordinates = new Dictionary<string, Coordinate>();
      // Copy coordinates
      foreach(var c in Coordinates)
      {
        var newCoordinate = new Coordinate(c.Value.r + distance.r, c.Value.c + distance.c);
        newCoordinates.Add(newCoordinate.ToString(), newCoordinate);
      }
      Coordinates = newCoordinates;
      return this;
    }

    public void ReflectX(int min, int max)
    {
      var reflected = new Dictionary<string, Coordinate>();
      foreach(var c in Coordinates) {
        // Mirrors columns within [min, max): with min 0 and max 5, column 0 becomes 4. The
        // Coordinate is changed in place, so its old key is stale and a new dictionary is built.
        c.Value.c = max + min - 1 - c.Value.c;
        reflected.Add(c.Value.ToString(), c.Value);
      }
      Coordinates = reflected;
    }

    public void ReflectY(int min, int max)
    {
      var reflected = new Dictionary<string, Coordinate>();
      foreach(var c in Coordinates) {
        c.Value.r = max + min - 1 - c.Value.r;
        reflected.Add(c.Value.ToString(), c.Value);
      }
      Coordinates = reflected;
    }

    public object Clone()
    {
      var clone = new Piece();
      foreach(var c in Coordinates)
        clone.AddCoordinate(new Coordinate(c.Value.r, c.Value.c));
      if(OriginalLocation != null)
        clone.OriginalLocation = OriginalLocation;
      return clone;
    }

    public string ToJson()
    {
      var location = GetLocation();
      var size = GetSize();
      var array = GetArray();
      var borders = GetBorders();
      JSONNode node = JSON.Parse("{ }");
      node["location"]["row"].AsInt = location.r;
      node["location"]["column"].AsInt = location.c;
      node["size"]["row"].AsInt = size.r;
      node["size"]["column"].AsInt = size.c;
      // SimpleJSON treats index -1 as append, so array and borders become flat row-major lists.
      foreach(var a in array) node["array"][-1].AsInt = a;
      foreach(var b in borders) node["borders"][-1].AsInt = b;
      return node.ToJSON(0);
    }
  }
}

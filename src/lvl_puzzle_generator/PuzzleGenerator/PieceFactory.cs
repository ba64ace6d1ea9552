/*
 * Builds puzzle pieces as sets of Coordinate entries keyed by their string form. Produce turns a
 * PieceType into one of seven fixed four-cell shapes, or into a random shape from Generate with a
 * size drawn from the shared SCRandom. Generate grows a shape from the origin by adding free
 * neighbours of cells it has already placed, so the cells stay connected.
 */
using System;
using System.Linq;

namespace lvl_puzzle_generator.PuzzleGenerator
{
  public class PieceFactory
  {
    public PieceFactory() {}

    public static Piece Generate(int coordinateSize)
    {
      // Any size of 1 or more is accepted. A size of 1 returns just the default Coordinate.
      if(coordinateSize < 1) {
        throw new System.ArgumentException("Coordinate size should be bigger than 1.");
      }
      var piece = new Piece();
      var current = new Coordinate();
      // The origin is added before the loop, which explains the minus one.
      var remains = coordinateSize - 1;

      piece.Coordinates.Add(current.ToString(), current);
      while(remains > 0)
      {
        // Any cell placed so far can be picked as the base, so the shape can branch rather than
        // only form a line.
        current = piece.Coordinates.ElementAt(SCRandom.random.Next(0, piece.Coordinates.Count)).Value;
        Coordinate next = null;
        // A random start rotates the order of the directions. For example, a start of 2 tries 2,
        // 3, 0 and 1.
        var startDir = SCRandom.random.Next(0, 4);
        for(var i=startDir; i<startDir+4; i++)
        {
          var tempCoord = current.GetAdjacent((Coordinate.Direction)(i%4));
          // A neighbour whose string key is already present is skipped, so no cell is added twice.
          if(piece.Coordinates.ContainsKey(tempCoord.ToString())) continue;
          next = tempCoord;
          break;
        }
        // If all four neighbours are taken, nothing is added and remains stays the same, so the
        // loop picks another base cell.
        if(next != null) {
          piece.Coordinates.Add(next.ToString(), next);
          remains--;
        }
      }

      return piece;
    }

    public static Piece Produce(PieceType type)
    {
      switch(type)
      {
        case PieceType.I: return ProduceI();
        case PieceType.J: return ProduceJ();
        case PieceType.L: return ProduceL();
        case PieceType.O: return ProduceO();
        case PieceType.S: return ProduceS();
        case PieceType.T: return ProduceT();
        case PieceType.Z: return ProduceZ();
        // Random.Next excludes its upper bound, so small pieces have 1 to 3 cells, normal 4 to 6
        // and big 7 to 9.
        case PieceType.RANDOM_SMALL: return Generate(SCRandom.random.Next(1, 4));
        case PieceType.RANDOM_NORMAL: return Generate(SCRandom.random.Next(4, 7));
        case PieceType.RANDOM_BIG: return Generate(SCRandom.random.Next(7, 10));
        // Any other PieceType value falls back to a random four-cell shape.
        default: return Generate(4);
      }
    }

    /// <summary>
    /// Each fixed shape adds exactly four distinct coordinates. Here they run from (0,0) to (3,0)
    /// along the first axis.
    /// </summary>
    private static Piece ProduceI()
    {
      var piece = new Piece();
      Coordinate c = null;
      c = new Coordinate(0, 0);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(1, 0);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(2, 0);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(3, 0);
      piece.Coordinates.Add(c.ToString(), c);
      return piece;
    }

    private static Piece ProduceJ()
    {
      var piece = new Piece();
      Coordinate c = null;
      c = new Coordinate(0, 0);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(0, 1);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(0, 2);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(1, 2);
      piece.Coordinates.Add(c.ToString(), c);
      return piece;
    }

    private static Piece ProduceL()
    {
      var piece = new Piece();
      Coordinate c = null;
      c = new Coordinate(0, 0);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(0, 1);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(0, 2);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(1, 0);
      piece.Coordinates.Add(c.ToString(), c);
      return piece;
    }

    private static Piece ProduceO()
    {
      var piece = new Piece();
      Coordinate c = null;
      c = new Coordinate(0, 0);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(0, 1);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(1, 0);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(1, 1);
      piece.Coordinates.Add(c.ToString(), c);
      return piece;
    }

    private static Piece ProduceS()
    {
      var piece = new Piece();
      Coordinate c = null;
      c = new Coordinate(0, 1);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(0, 2);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(1, 0);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(1, 1);
      piece.Coordinates.Add(c.ToString(), c);
      return piece;
    }

    private static Piece ProduceT()
    {
      var piece = new Piece();
      Coordinate c = null;
      c = new Coordinate(0, 0);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(0, 1);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(0, 2);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(1, 1);
      piece.Coordinates.Add(c.ToString(), c);
      return piece;
    }

    private static Piece ProduceZ()
    {
      var piece = new Piece();
      Coordinate c = null;
      c = new Coordinate(0, 0);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(0, 1);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(1, 1);
      piece.Coordinates.Add(c.ToString(), c);
      c = new Coordinate(1, 2);
      piece.Coordinates.Add(c.ToString(), c);
      return piece;
    }
  }
}

/*
 * A row and column on a face grid, with its neighbour in four directions and an "r,c" text form
 * used as a set and dictionary key.
 */
using System;

namespace lvl_puzzle_generator
{
  public class Coordinate
  {
    public Coordinate() {}
    public Coordinate(int r, int c)
    {
      this.r = r;
      this.c = c;
    }

    public int r;
    public int c;

    public Coordinate GetAdjacent(Direction direction)
    {
      switch(direction)
      {
        // Rows grow downward, so Up lowers r; nothing is bounds-checked, so results can be
        // negative.
        case Direction.Up: return new Coordinate(r-1, c);
        case Direction.Right: return new Coordinate(r, c+1);
        case Direction.Down: return new Coordinate(r+1, c);
        default: return new Coordinate(r, c-1);
      }
    }

    public override string ToString()
    {
      return r + "," + c;
    }

    public enum Direction {
      Up = 0,
      Right = 1,
      Down = 2,
      Left = 3
    }
  }
}

using System;
using lvl_puzzle_generator.PuzzleGenerator;

namespace lvl_puzzle_generator
{
  // A cell of the inner N*N*N grid, in Grid3DController's indices (x along -x, y along -y, z along +z)
  public class Coordinate3
  {
    public Coordinate3(int x, int y, int z)
    {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public int x;
    public int y;
    public int z;

    // Shadow of the cell on a colour's face pair, in the pair's base frame
    public Coordinate ToCoordinate(Puzzle.Type color)
    {
      switch(color)
      {
        case Puzzle.Type.Orange: return new Coordinate(y, z);
        case Puzzle.Type.Green: return new Coordinate(z, x);
        default: return new Coordinate(y, x);
      }
    }

    public override string ToString()
    {
      return x + "," + y + "," + z;
    }
  }
}

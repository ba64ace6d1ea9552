/*
 * One static Random that PieceFactory shares for shapes and sizes.
 */
using System;

namespace lvl_puzzle_generator
{
  public class SCRandom
  {
    public SCRandom() {}

    public static Random random = new Random();
  }
}

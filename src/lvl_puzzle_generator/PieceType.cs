using System;

namespace lvl_puzzle_generator
{
  public enum PieceType {
    I, J, L, O, S, T, Z,
    RANDOM_SMALL,
    RANDOM_NORMAL,
    RANDOM_BIG
  }
}

/*
 * Holds a game's board size, handicap stones and komi; the constructor turns a null handicap list
 * into an empty one.
 */
using System.Collections.Generic;

using ZalveRo.Core.Board;

namespace ZalveRo.Models
{
    internal class MPlayoutProperty
    {
        public MPlayoutProperty(int boardSize, List<Position> handicaps, float komi)
        {
            BoardSize = boardSize;
            if (handicaps == null)
                Handicaps = new List<Position>();
            else
                Handicaps = handicaps;

            Komi = komi;
        }

        public int BoardSize { get; private set; }

        public List<Position> Handicaps { get; set; }

        public float Komi { get; private set; }
    }
}

/*
 * Collects one connected chain of same-colored stones and its liberties while BoardStatus
 * flood-fills the board. Both lists reject duplicates by coordinate, and AddStone's result tells
 * the fill whether to continue. LifeCount, the number of distinct empty neighbours, decides
 * captures and suicide.
 */
namespace ZalveRo.Core.Board
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    class Group
    {
        PointStatus stoneColor;

        public Group(PointStatus stoneColor)
        {
            if (stoneColor != PointStatus.Black && stoneColor != PointStatus.White)
                throw new ArgumentOutOfRangeException("stoneColor");

            this.stoneColor = stoneColor;
            this.Stones = new List<Stone>();
            this.Life = new List<Position>();
        }

        public bool InGroup(Position position)
        {
            return Stones.FirstOrDefault(s => (s.X == position.X && s.Y == position.Y)) != null;
        }

        public bool AddStone(Stone stone)
        {
            // A stone of the wrong color, or at a point already present (matched by X and Y only),
            // is rejected with false.
            if (stone.Color == stoneColor && !InGroup(stone))
            {
                Stones.Add(stone);
                return true;
            }
            return false;
        }

        public bool AddLife(Position position)
        {
            if (Life.FirstOrDefault(l => (l.X == position.X && l.Y == position.Y)) == null)
            {
                Life.Add(position);
                return true;
            }

            return false;
        }

        public List<Stone> Stones { get; private set; }

        public List<Position> Life { get; private set; }

        public int LifeCount
        {
            get
            {
                return Life.Count;
            }
        }
    }
}

/*
 * A grid coordinate whose X and Y are set only by its constructor; ==, != and Equals compare
 * coordinates, so separate instances for the same point are equal.
 */
namespace ZalveRo.Core.Board
{
    using System;

    /// <summary>
    /// 棋盘上的位置。
    /// </summary>
    class Position 
    {
        internal int X { get; private set; }
        internal int Y { get; private set; }

        public Position(int x = 0, int y = 0)
        {
            X = x;
            Y = y;
        }

        public static bool operator ==(Position a, Position b)
        {
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // The casts to object keep these null checks from calling this overloaded operator
            // recursively.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator != (Position a, Position b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            Position pos = obj as Position;

            if (pos == null)
            {
                return false;
            }

            return (pos.X == X && pos.Y == Y);
        }

        public override string ToString()
        {
            return string.Format("X={0},Y={1}", X, Y);
        }

        public override int GetHashCode()
        {
            // For example, (3, 4) hashes from 3004; on-board points stay distinct because Y is
            // below 1000.
            return (X*1000+Y).GetHashCode();
        }
    }
}

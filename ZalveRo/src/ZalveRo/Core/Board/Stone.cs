/*
 * A Position extended with a color and a play order; a pass or a resignation is encoded by putting
 * the sentinel values from Constants into a coordinate. Equality also requires the same Color,
 * while the hash uses only coordinates, which stays consistent because equal stones share
 * coordinates.
 */
namespace ZalveRo.Core.Board
{
    using System;

    using ZalveRo.Common;

    class Stone : Position
    {
        public Stone(PointStatus color, int x = 0, int y = 0, int playOrder = -1)
            : base(x, y)
        {
            Color = color;
            PlayOrder = playOrder;
        }

        public int PlayOrder { get; set; }

        public PointStatus Color { get; set; }

        public bool IsPass
        {
            get
            {
                // Either coordinate set to -1 marks a pass, for example new Stone(color, -1, -1).
                return (X == Constants.POINT_VALUE_PASS || Y == Constants.POINT_VALUE_PASS);
            }
        }

        public bool IsResign
        {
            get
            {
                return (X == Constants.POINT_VALUE_RESIGN || Y == Constants.POINT_VALUE_RESIGN);
            }
        }

        public bool IsOnBoard
        {
            get
            {
                // Checks only the lower bound; BoardStatus.IsOnBoard also checks against Size.
                return (X >= 0 && Y >= 0);
            }
        }

        public static bool operator ==(Stone a, Stone b)
        {
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }

            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(Stone a, Stone b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            Stone s = obj as Stone;
            if (s == null)
            {
                return false;
            }

            // Stone == relies on this method, which is how CanPutStone's recapture check matches a
            // recorded captured stone against a new move by both coordinates and color.
            return (base.Equals(obj) && s.Color == Color);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}

using ZalveRo.Common;
using ZalveRo.Core.Board;

namespace ZalveRo.Engines.GTP
{
    class CoordinationConverter
    {
        internal static string ToGTPPosition(Position position)
        {
            return ToGTPPosition(position.X, position.Y);
        }

        /// <summary>
        /// GTP columns skip the letter I, so index 8 is J.
        /// </summary>
        private const string X_TEXT = "ABCDEFGHJKLMNOPQRSTUVWXYZ";
        internal static string ToGTPPosition(int x, int y)
        {
            // Any negative coordinate is sent as pass. Rows are written 1-based, so (3, 15) gives
            // D16.
            if (x < 0 || y < 0) return "pass";
            if (x >= 0 && x < 25)
            {
                return X_TEXT[x] + (y + 1).ToString();
            }
            return "?";
        }

        internal static Position ToPosition(string gtpCoord)
        {
            if (string.IsNullOrWhiteSpace(gtpCoord))
            {
                return null;
            }

            gtpCoord = gtpCoord.Trim().ToUpper();
            if (gtpCoord == "PASS")
            {
                return new Position(Constants.POINT_VALUE_PASS, Constants.POINT_VALUE_PASS);
            }
            if (gtpCoord == "RESIGN")
            {
                return new Position(Constants.POINT_VALUE_RESIGN, Constants.POINT_VALUE_RESIGN);
            }

            var x = X_TEXT.IndexOf(gtpCoord[0]);
            if (x < 0) return null;

            int y;
            // Rows 1 to 25 are accepted and stored 0-based.
            if (int.TryParse(gtpCoord.Substring(1), out y) && y > 0 && y <= 25)
            {
                return new Position(x, y - 1);
            }

            return null;
        }
    }
}

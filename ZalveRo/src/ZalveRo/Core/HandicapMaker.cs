using ZalveRo.Core.Board;
using System.Collections.Generic;
using System.Linq;

namespace ZalveRo.Core
{
    /// <summary>
    /// Builds handicap stone positions from offsets around a base point. Each offset part is -1, 0
    /// or 1.
    /// </summary>
    class HandicapMaker
    {
        #region Instance level methods and fields

        /// <summary>
        /// The size
        /// </summary>
        int boardSize;

        /// <summary>
        /// The handicap
        /// </summary>
        int handicap;

        /// <summary>
        /// Initializes a new instance of the <see cref="HandicapMaker"/> class.
        /// </summary>
        /// <param name="boardSize">Size of the <see cref="HandicapMaker"/> Board.</param>
        /// <param name="handicap">The handicap.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// boardSize;boardSize must be odd and >= 9 and <= 25
        /// or
        /// handicap;Handicap must be between 2 and 9
        /// </exception>
        internal HandicapMaker(int boardSize, int handicap)
        {
            // Only odd sizes from 9 to 25 are accepted.
            if (boardSize < 9 || boardSize % 2 != 1 || boardSize > 25)
            {
                throw new System.ArgumentOutOfRangeException("boardSize");
            }

            if (handicap < 2 || handicap > 9)
            {
                throw new System.ArgumentOutOfRangeException("handicap");
            }

            this.boardSize = boardSize;
            this.handicap = handicap;

            // 2 to 5 stones use corners and then the centre. 6 adds two side points, 7 adds the
            // centre to 6, 8 adds two more side points to 6, and 9 adds the centre to 8.
            if (handicap < 6)
            {
                this.MakeLess6();
            }
            else if (handicap == 6)
            {
               this.Make6();
            }
            else if (handicap == 7)
            {
                this.Make7();
            }
            else if (handicap == 8)
            {
                this.Make8();
            }
            else
            {
                this.Make9();
            }
        }

        /// <summary>
        /// Makes the less6.
        /// </summary>
        private void MakeLess6()
        {
            // Order matters: 2 stones are opposite corners, 3 adds a third corner, 4 adds the
            // fourth and 5 adds the centre.
            this.AddPoint(-1, -1);
            this.AddPoint(1, 1);
            if (this.handicap == 2)
            {
                return;
            }

            this.AddPoint(-1, 1);
            if (this.handicap == 3)
            {
                return;
            }

            this.AddPoint(1, -1);
            if (handicap == 4)
            {
                return;
            }

            this.AddPoint(0, 0);
        }

        /// <summary>
        /// Makes the 6.
        /// </summary>
        private void Make6()
        {
            this.AddPoint(-1, -1);
            this.AddPoint(-1, 1);
            this.AddPoint(1, -1);
            this.AddPoint(1, 1);
            this.AddPoint(-1, 0);
            this.AddPoint(1, 0);
        }

        /// <summary>
        /// Makes the 7.
        /// </summary>
        private void Make7()
        {
            this.Make6();
            this.AddPoint(0, 0);
        }

        /// <summary>
        /// Makes the 8.
        /// </summary>
        private void Make8()
        {
            this.Make6();
            this.AddPoint(0, -1);
            this.AddPoint(0, 1);
        }

        /// <summary>
        /// Makes the 9.
        /// </summary>
        private void Make9()
        {
            this.Make8();
            this.AddPoint(0, 0);
        }

        /// <summary>
        /// Gets the handicaps.
        /// </summary>
        /// <returns></returns>
        internal List<Position> GetHandicaps()
        {
            // Returns a copy, so callers cannot change the stored list.
            return handicapList.ToList();
        }

        private List<Position> handicapList = new List<Position>();

        /// <summary>
        /// Adds the point.
        /// </summary>
        /// <param name="offsetX">The x offset.</param>
        /// <param name="offsetY">The y offset.</param>
        private void AddPoint(int offsetX, int offsetY)
        {
            // Coordinates are 0-based. For boardSize 19, x = y = 9 and the interval is 6, so offset
            // (-1, -1) gives (3, 3) and (1, 1) gives (15, 15).
            int x = boardSize / 2;
            int y = x;

            // The corner points stand on the third line below 13 and on the fourth line from 13 up:
            // 2 for size 9, 3 for 11 and 13, 4 for 15, 5 for 17 and 6 for 19.
            int interval = boardSize / 2 - ((boardSize < 13) ? 2 : 3);

            // Only the sign of an offset counts, and any magnitude moves exactly one interval.
            if (offsetX < 0)
            {
                x -= interval;
            }
            else if (offsetX > 0)
            {
                x += interval;
            }

            if (offsetY < 0)
            {
                y -= interval;
            }
            else if (offsetY > 0)
            {
                y += interval;
            }

            handicapList.Add(new Position(x, y));
        }


        #endregion
    }
}

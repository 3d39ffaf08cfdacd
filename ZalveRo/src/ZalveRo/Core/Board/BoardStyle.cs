/*
 * Drawing settings that BoardPainter reads: color elements for the background, the board area,
 * each stone color and the last-stone mark; plain colors for grid lines and the cursor; and
 * switches for the cursor, the mark and coordinates.
 */
namespace ZalveRo.Core.Board
{
    using System.Windows.Media;

    class BoardStyle
    {
        public ColorElement Background { get; set; }
        public ColorElement Board { get; set; }
        public ColorElement BlackStone { get; set; }
        public ColorElement WhiteStone { get; set; }
        public Color GridLine { get; set; }

        public bool ShowCoordinate { get; set; }
        public string CoordinateFontName { get; set; }

        public bool ShowCursor { get; set; }
        public Color Cursor { get; set; }

        public bool ShowLastStoneMark { get; set; }
        public ColorElement LastStoneMark { get; set; }

    }
}

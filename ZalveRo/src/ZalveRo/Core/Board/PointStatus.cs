/*
 * Bit flags for a board point that can be combined: stone colour, territory owner and an invalid
 * marker.
 */
using System;

namespace ZalveRo.Core.Board
{
    [Flags]
    enum PointStatus : short
    {
        Empty = 0,
        Black = 1,
        White = 2,
        BlackTeritory = 0x0010,
        WhiteTeritory = 0x0020,
        Invalid = 0x1000
    }
}

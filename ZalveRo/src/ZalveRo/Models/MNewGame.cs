/*
 * Holds the settings for starting a game: player kind and engine per colour, board size, fixed or
 * free handicap, komi and rule.
 */
using System.Collections.Generic;
using ZalveRo.Core;
using ZalveRo.Core.Board;

namespace ZalveRo.Models
{
    internal class MNewGame
    {
        public string GameName { get; set; }

        public PlayerType BlackPlayer { get; set; }

        public MGoEngine BlackEngine { get; set; }

        public PlayerType WhitePlayer { get; set; }

        public MGoEngine WhiteEngine { get; set; }

        public int BoardSize { get; set; }

        public int FixedHandicap { get; set; }

        public List<Position> FreeHandicaps { get; set; }

        public float Komi { get; set; }

        public RuleType Rule { get; set; }
    }
}

/*
 * Represents a locally controlled player: each user-chosen position is passed straight to the
 * inherited Thinkout as this player's move.
 */
using ZalveRo.Core.Board;

namespace ZalveRo.Core
{
    internal class HumanPlayer : Player
    {
        public HumanPlayer(PointStatus color, Playout ownerPlayout)
            : base(PlayerType.LocalHuman, color, ownerPlayout)
        {
        }

        public void UserInput(Position position)
        {
            Thinkout(position);
        }
    }
}

/*
 * A NullPlayer-typed player, always Black, bound to the given playout.
 */
using ZalveRo.Core.Board;

namespace ZalveRo.Core
{
    class NullPlayer:Player
    {
        public NullPlayer(Playout playout)
            :base(PlayerType.NullPlayer, PointStatus.Black, playout)
        {

        }
    }
}

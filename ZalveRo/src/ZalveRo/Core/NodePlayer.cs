using ZalveRo.Core.Board;

namespace ZalveRo.Core
{
    /// <summary>
    /// NodePlayer play depend on serial of play operation input to it.
    /// </summary>
    /// <seealso cref="ZalveRo.Core.Player" />
    class NodePlayer: Player
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NodePlayer"/> class.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <param name="ownerPlayout">The owner playout.</param>
        public NodePlayer(PointStatus color, Playout ownerPlayout)
            : base(PlayerType.NodePlayer, color, ownerPlayout)
        {
        }
    }
}

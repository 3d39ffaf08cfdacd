using System.Linq;
using ZalveRo.Common;
using ZalveRo.Core.Board;
using ZalveRo.Engines;
using ZalveRo.Models;
using ZalveRo.UI;

namespace ZalveRo.Core
{
    /// <summary>
    /// Each game in zhuluweizi is called Playout. The GameManager manages instances of Playout.
    /// GameManager is the central manager of this program.
    /// </summary>
    class GameManager: System.IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GameManager"/> class.
        /// </summary>
        internal GameManager()
        {
            this.ActivePlayouts = new System.Collections.ObjectModel.ObservableCollection<Playout>();
            // Constructing a manager makes it the static TheGameManager, replacing any earlier
            // instance.
            TheGameManager = this;
        }

        /// <summary>
        /// News the game.
        /// </summary>
        /// <param name="newGameInfo">The new game info.</param>
        /// <returns></returns>
        internal bool NewGame(MNewGame newGameInfo)
        {
            // Locking on this instance keeps two new-game requests from interleaving the dispose,
            // clear and add steps.
            lock (this)
            {
                // Every running playout is disposed before the list is cleared, so exactly one
                // playout is active after this call.
                foreach (var playout in this.ActivePlayouts)
                {
                    playout.Dispose();
                }
                this.ActivePlayouts.Clear();

                var p = new Playout(newGameInfo, true);
                this.ActivePlayouts.Add(p);
                // The window switches only after the new playout is in ActivePlayouts.
                MainWindow.TheMainWindow.SwitchTo(p.PlayoutID);
                return true;
            }
        }

        /// <summary>
        /// Opens the game.
        /// </summary>
        /// <param name="gameId">The game id.</param>
        /// <returns></returns>
        internal bool OpenGame(string gameId)
        {
            lock (this)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the web game.
        /// </summary>
        /// <returns></returns>
        internal bool OpenWebGame(string gameid)
        {
            return false;
        }

        /// <summary>
        /// Gets the game manager.
        /// </summary>
        /// <value>
        /// The game manager.
        /// </value>
        internal static GameManager TheGameManager { get; private set; }

        /// <summary>
        /// Disposes the active playouts and the engine service.
        /// </summary>
        public void Dispose()
        {
            foreach (var p in this.ActivePlayouts)
            {
                p.Dispose();
            }

            if (EngineService.TheEngineService != null)
            {
                EngineService.TheEngineService.Dispose();
            }
        }

        /// <summary>
        /// Gets the playouts.
        /// </summary>
        internal System.Collections.ObjectModel.ObservableCollection<Playout> ActivePlayouts { get; private set; }

        /// <summary>
        /// Users the input.
        /// </summary>
        /// <param name="position">The position.</param>
        internal void UserInput(Position position)
        {
            // Only the first playout receives input, and with no playout the input is dropped.
            var activeGame = ActivePlayouts.FirstOrDefault();
            if (activeGame == null)
            {
                return;
            }

            // Input goes to the side that is active. If that side is not a HumanPlayer, the cast
            // gives null and HumanInput ignores it.
            if (activeGame.BlackPlayer.IsActive)
            {
                HumanInput(activeGame.BlackPlayer as HumanPlayer, position);
            }
            else
            {
                HumanInput(activeGame.WhitePlayer as HumanPlayer, position);
            }
        }

        /// <summary>
        /// Humans the input.
        /// </summary>
        /// <param name="player">The player.</param>
        /// <param name="pos">The pos.</param>
        private void HumanInput(HumanPlayer player, Position pos)
        {
            if (player == null)
            {
                return;
            }
            player.UserInput(pos);
        }

        /// <summary>
        /// Users the pass.
        /// </summary>
        internal void UserPass()
        {
            // (-1, -1) is the pass value, the same one CoordinationConverter gives for "PASS".
            this.UserInput(new Position(Constants.POINT_VALUE_PASS, Constants.POINT_VALUE_PASS));
        }

        /// <summary>
        /// Users the resign.
        /// </summary>
        internal void UserResign()
        {
            // (-2, -2) is the resign value, matching CoordinationConverter's "RESIGN".
            this.UserInput(new Position(Constants.POINT_VALUE_RESIGN, Constants.POINT_VALUE_RESIGN));
        }
    }
}

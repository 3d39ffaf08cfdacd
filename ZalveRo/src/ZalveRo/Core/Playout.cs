/*
 * Holds one game: board, history, the two players and the play status, built from an MNewGame. The
 * constructor creates both players through PlayerFactory, records handicap positions in
 * MPlayoutProperty, and can ask the first mover to play at once. An accepted stone goes to the
 * board, then the history, then the main window, then the end-of-game check. After that the turn
 * passes by calling PlayRequest on the other player.
 */
using System;
using System.Collections.Generic;
using ZalveRo.Core.Board;
using ZalveRo.Models;
using ZalveRo.UI;

namespace ZalveRo.Core
{
	internal class Playout : IDisposable
	{
        /// <summary>
        /// Number of passes in a row. A placed stone or a resign resets it, and reaching two ends
        /// the game.
        /// </summary>
        int continuePass = 0;

		internal Playout(MNewGame newGame, bool startPlay)
		{
			this.Status = PlayStatus.Preparing;
			// The "N" format gives 32 hex digits without hyphens.
			this.PlayoutID = Guid.NewGuid().ToString("N");
			this.BoardStatus = new BoardStatus(newGame.BoardSize);

			this.BlackPlayer = PlayerFactory.Create(this, newGame.BlackPlayer, PointStatus.Black, newGame.BlackEngine);
			this.WhitePlayer = PlayerFactory.Create(this, newGame.WhitePlayer, PointStatus.White, newGame.WhiteEngine);

			List<Position> fixedHandicaps = new List<Position>();
			// A fixed handicap count takes precedence over a free list. With neither, the list
			// stays empty.
			if (newGame.FixedHandicap > 0)
			{
				HandicapMaker handicapBuidler = new HandicapMaker(newGame.BoardSize, newGame.FixedHandicap);
				fixedHandicaps = handicapBuidler.GetHandicaps();				
			}
            else if (newGame.FreeHandicaps != null && newGame.FreeHandicaps.Count > 0)
            {
                fixedHandicaps.AddRange(newGame.FreeHandicaps);
            }

			this.Property = new MPlayoutProperty(newGame.BoardSize, fixedHandicaps, newGame.Komi);
			
			this.History = new PlayHistory(this);	

			// With no handicap stones Black opens; otherwise White does. For example, a 2-stone
			// fixed handicap leads to Play(false).
			if (startPlay)
				this.Play(fixedHandicaps.Count == 0);
		}

        internal Playout(string sgfFile)
        {
            this.Status = PlayStatus.NotPlaying;
        }

		internal void Play(bool playBlack)
		{
			if (playBlack)
				this.BlackPlayer.PlayRequest();
			else
				this.WhitePlayer.PlayRequest();
			this.Status = PlayStatus.Thinking;
		}

		public bool PutStone(Player player, Stone stone)
		{
			if (this.Status != PlayStatus.Thinking  &&
                player != this.BlackPlayer && player != this.WhitePlayer)
				return false;

			// A stone the board refuses is not recorded, the method returns false, and no other
			// player is asked to move.
			if (this.BoardStatus.CanPutStone(stone))
			{
				this.BoardStatus.PutStone(stone);
				History.Add(stone);

				// Update board
				MainWindow.TheMainWindow.UpdateBoard(this, stone);

                if (stone.IsPass)
                {
                    continuePass++;
                    // For example, Black passes (count 1) and White passes (count 2), so the
                    // status becomes Ended.
                    if (continuePass >= 2)
                    {
                        this.Status = PlayStatus.Ended;
                    }
                }
                else
                {
                    continuePass = 0;
                    // A resign ends the game at once.
                    if (stone.IsResign)
                        this.Status = PlayStatus.Ended;
                }

				// An ended game asks neither side for another move.
				if (this.Status == PlayStatus.Ended)
					return true;

				// Shift player
				if (player == this.BlackPlayer)
					this.WhitePlayer.PlayRequest();
				else
					this.BlackPlayer.PlayRequest();

				// Thinking is set again after the next player has been asked for a move.
				this.Status = PlayStatus.Thinking;
				return true;
			}

			return false;
		}

		internal void EngineScore(float score, bool isEstimated)
		{
			// Forwards an engine score to the main window, together with this playout.
			MainWindow.TheMainWindow.NewScore(this, score);
		}

		internal string PlayoutID { get; private set;}
        /// <summary>
        /// Set by Solver to the server's task ID. NodeEnginePlayer reads it when posting a result.
        /// </summary>
        internal long GlobalTaskID { get; set; }
        internal MPlayoutProperty Property { get; private set; }

		internal PlayStatus Status { get; private set; }
		internal Player BlackPlayer { get; private set; }
		internal Player WhitePlayer { get; private set; }


		internal BoardStatus BoardStatus { get; private set; }
		internal PlayHistory History { get; private set; }

        public void Dispose()
		{

		}
	}
}

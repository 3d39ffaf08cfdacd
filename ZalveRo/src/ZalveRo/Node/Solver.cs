/*
 * Turns a server MGoTask into a local Playout. The grid's side is a NodePlayer running the task's
 * engine, and the other side is a NullPlayer. Play then starts for the side the task names.
 */
using NLog;
using System;
using ZalveRo.Core;
using ZalveRo.Engines;
using ZalveRo.Models;
using ZalveRo.Shared.Mobi.FentalioService;

namespace ZalveRo.Node
{
	public class Solver
	{
		private static Logger log = LogManager.GetLogger(String.Empty);

		public Solver()
		{

		}

		public void AddTask(MGoTask goTask)
		{
			MGoEngine engine = EngineManager.TheEngineManager.GetEngineAnyway(goTask.EngineID);

			// FixedHandicap is 0, so handicaps can come only from the task's free list, which
			// Playout uses whenever it is non-empty.
			MNewGame newGame = new MNewGame()
			{
				GameName = goTask.TaskName,
				BoardSize = goTask.BoardSize,
				FixedHandicap = 0,
				Komi = goTask.Komi,
				Rule = goTask.ChineseRule ? RuleType.ChineseRule : RuleType.Japanese,
			};

			// A null or empty handicap array leaves FreeHandicaps unset, and Playout treats that
			// as no handicap.
			if (goTask.Handicaps != null && goTask.Handicaps.Length > 0)
			{
				log.Debug("Found handicap: {0}", goTask.Handicaps.Length);

				newGame.FreeHandicaps = new System.Collections.Generic.List<Core.Board.Position>();
				foreach (MPlayPoint point in goTask.Handicaps)
				{
					newGame.FreeHandicaps.Add(new Core.Board.Position(point.X, point.Y));
					log.Trace("      Add handicap: {0}-{1}", point.X, point.Y);
				}
			}

			// Any colour other than Black gives the grid White.
			if (goTask.PlayColor == EPlayColor.Black) // Grid black
			{
				newGame.BlackPlayer = PlayerType.NodePlayer;
				newGame.BlackEngine = engine;
				newGame.WhitePlayer = PlayerType.NullPlayer;
			}
			else // Grid white
			{
				newGame.BlackPlayer = PlayerType.NullPlayer;
				newGame.WhitePlayer = PlayerType.NodePlayer;
				newGame.WhiteEngine = engine;
			}

			// Passing false defers play until GlobalTaskID is set, so every result the NodePlayer
			// posts carries the server's task ID.
			Playout p = new Playout(newGame, false);
			p.GlobalTaskID = goTask.TaskID;
			// The first mover follows the task's colour, not the handicap rule in the Playout
			// constructor.
			p.Play(goTask.PlayColor == EPlayColor.Black);
		}
	}
}

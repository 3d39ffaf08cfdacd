/*
 * Maps a PlayerType to a Player bound to its owning Playout. The engine-backed kinds pass on only
 * the engine's ID, so for them a null engine is rejected with ArgumentNullException.
 */
using System;
using ZalveRo.Core.Board;
using ZalveRo.Models;
using ZalveRo.Node;
namespace ZalveRo.Core
{
	internal class PlayerFactory
	{
		internal static Player Create(Playout ownerPlayout, PlayerType pType, PointStatus color, MGoEngine goEngine)
		{
			if (pType == PlayerType.NullPlayer)
			{
				return new NullPlayer(ownerPlayout);
			}
			else if (pType == PlayerType.LocalHuman)
			{
				return new HumanPlayer(color, ownerPlayout);
			}
			else if (pType == PlayerType.ComputerEngine)
			{
				if (goEngine == null)
					throw new ArgumentNullException("goEngine");

                return new EnginePlayer(color, goEngine.EngineID, ownerPlayout, PlayerType.ComputerEngine);
			}
			else if (pType == PlayerType.NodePlayer)
			{
				if (goEngine == null)
					throw new ArgumentNullException("goEngine");

				return new NodeEnginePlayer(color, goEngine.EngineID, ownerPlayout);
			}

			// Reached for Unknow, RemotePlayer or any value not listed above.
			throw new ApplicationException("Unable Create player");
		}
	}
}

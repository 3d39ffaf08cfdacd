/*
 * Callbacks an engine raises: a chosen move, a score with its estimated flag, and internal errors.
 * Each callback carries a sender and a tag.
 */
using System;
using ZalveRo.Core.Board;

namespace ZalveRo.Engines
{
	interface IGoEngine
	{
		void Thinkout(object sender, object tag, Position position);
		void Score(object sender, object tag, float score, bool estimated);
		void EngineInternalError(object sender, object tag, Exception exception);
	}
}

/*
 * Callbacks for an observer to switch playouts, receive move requests and take board updates.
 */
namespace ZalveRo.Core
{
	interface IIPlayoutObserver
	{
		bool SwitchTo(string playoutID);
		void RequestPlay(Playout playout, Board.PointStatus playerColor);
		void UpdateBoard(Playout playout);
	}
}

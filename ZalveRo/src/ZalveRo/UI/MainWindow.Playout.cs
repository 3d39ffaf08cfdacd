/*
 * Forwards playout events to the UI. SwitchTo looks up an active playout by ID and shows it
 * through the navigator, returning false when none matches; UpdateBoard and NewScore queue their
 * work on the window's dispatcher.
 */
using System;
using System.Linq;
using ZalveRo.Core;
using ZalveRo.Core.Board;
using ZalveRo.UI.Controls;

namespace ZalveRo.UI
{
    /// <summary>
    /// 对局通知：切换对局、刷新棋盘、显示分数。引擎的结果来自后台线程，所以界面的更新交给Dispatcher。
    /// </summary>
    public sealed partial class MainWindow
    {
        internal bool SwitchTo(string playoutID)
        {
            Playout playout = GameManager.TheGameManager.ActivePlayouts.FirstOrDefault(p => p.PlayoutID == playoutID);
            if (playout == null)
                return false;

            navigator.ShowPlayout(playout);
            return true;
        }

        internal void UpdateBoard(Playout playout, Stone stone)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Instance is read when the queued action runs, and nothing happens if no play
                // view exists yet.
                if (PlayGameCtrl.Instance != null)
                    PlayGameCtrl.Instance.UpdateBoard(playout, stone);
            }));
        }

        internal void NewScore(Playout playout, float score)
        {
            Dispatcher.BeginInvoke(new Action(() => topBar.NewScore(playout, score)));
        }
    }
}

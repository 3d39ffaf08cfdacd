/*
 * Shows one Playout at a time. Attach binds the playout and its BoardStatus to the board control,
 * and UpdateBoard redraws only for the attached playout, reporting passes or resigns in the status
 * text. The buttons forward to GameManager, and the constructor publishes the newest instance
 * through Instance.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveRo.Core;
using ZalveRo.Core.Board;

namespace ZalveRo.UI.Controls
{
    /// <summary>
    /// 对局界面：棋盘、停着和认输按钮。
    /// </summary>
    public partial class PlayGameCtrl : UserControl
    {
        private Playout playout;

        public PlayGameCtrl()
        {
            this.InitializeComponent();
            Instance = this;
        }

        internal static PlayGameCtrl Instance { get; private set; }

        /// <summary>
        /// 有对局正在进行
        /// </summary>
        internal bool IsBusy
        {
            get { return playout != null && playout.Status != PlayStatus.Ended; }
        }

        internal void Attach(Playout playout)
        {
            this.playout = playout;
            statusText.Text = string.Empty;
            Board2.Attach(playout.BoardStatus);
        }

        internal void UpdateBoard(Playout playout, Stone stone)
        {
            // Updates for a playout that is not the attached one are ignored, so a late
            // notification from an earlier game cannot touch the current board.
            if (playout != this.playout)
                return;

            if (stone.IsPass || stone.IsResign)
                statusText.Text = string.Format("{0} {1}", stone.Color, stone.IsPass ? "passes" : "resigns");
            else
                statusText.Text = string.Empty;
            Board2.Redraw();
        }

        private void PassButton_Click(object sender, RoutedEventArgs e)
        {
            GameManager.TheGameManager.UserPass();
        }

        private void ResignButton_Click(object sender, RoutedEventArgs e)
        {
            GameManager.TheGameManager.UserResign();
        }
    }
}

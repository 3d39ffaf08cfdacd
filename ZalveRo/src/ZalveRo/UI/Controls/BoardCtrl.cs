/*
 * Hosts the board image and routes input to the game. Attach sets the BoardStatus and drops the
 * painter, and Redraw lazily builds a BoardPainter for the current size and puts its image in the
 * Image child. Mouse and key events become grid positions that either move the painter's cursor or
 * go to GameManager.UserInput; a cursor-only change refreshes the image without a full Draw.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZalveRo.Core;
using ZalveRo.Core.Board;

namespace ZalveRo.UI.Controls
{
    /// <summary>
    /// 棋盘：BoardPainter按当前风格画出对局的棋盘；鼠标点击落子，方向键移动光标，回车在光标处落子。
    /// </summary>
    internal class BoardCtrl : Border
    {
        /// <summary>
        /// Stretch.None keeps the bitmap at the painter's own pixel size, since the painter is
        /// rebuilt for each control size.
        /// </summary>
        private readonly Image image = new Image { Stretch = Stretch.None };
        private BoardStatus status;
        private BoardPainter painter;
        private Size painterSize;

        public BoardCtrl()
        {
            // 透明背景让整个区域都能接收鼠标
            Background = Brushes.Transparent;
            Child = image;
            SizeChanged += (s, e) => Redraw();
            MouseMove += (s, e) => MoveCursor(Grid(e));
            MouseLeftButtonUp += (s, e) =>
            {
                Position pos = Grid(e);
                if (pos != null)
                    GameManager.TheGameManager.UserInput(pos);
            };
        }

        internal void Attach(BoardStatus boardStatus)
        {
            status = boardStatus;
            // Clearing the painter forces Redraw to build one for the new status, because the old
            // painter was made for the previous board.
            painter = null;
            Redraw();
        }

        /// <summary>
        /// 重画棋盘；大小变了就按新的大小重建BoardPainter，保留光标。
        /// </summary>
        internal void Redraw()
        {
            // Before layout the actual size is zero, so nothing is drawn until SizeChanged fires.
            if (status == null || ActualWidth < 1 || ActualHeight < 1)
                return;

            if (painter == null || painterSize != RenderSize)
            {
                // The cursor is carried over from the old painter so a resize does not lose it; on
                // first creation it is null.
                Position cursor = painter == null ? null : painter.CursorPosition;
                painterSize = RenderSize;
                painter = new BoardPainter(status, BoardStyleManager.TheBoardStyleManager.GetCurrentStyle(), ActualWidth, ActualHeight);
                painter.UpdateCursor(cursor);
            }
            painter.Draw();
            image.Source = painter.GetImage();
        }

        internal void HandleKey(Key key)
        {
            if (painter == null)
                return;

            // With no cursor yet, keys start from the centre; for example (4,4) on a 9-line board,
            // and Left then gives (3,4).
            Position cursor = painter.CursorPosition ?? new Position(status.Size / 2, status.Size / 2);
            int x = cursor.X, y = cursor.Y;
            switch (key)
            {
                case Key.Left: x--; break;
                case Key.Right: x++; break;
                // 第0行在棋盘最下方
                case Key.Up: y++; break;
                case Key.Down: y--; break;
                case Key.Enter:
                    if (painter.CursorPosition != null)
                        GameManager.TheGameManager.UserInput(painter.CursorPosition);
                    return;
                default:
                    return;
            }
            // Clamps both coordinates to 0..Size-1, so Left at x=0 keeps x at 0.
            MoveCursor(new Position(Math.Max(0, Math.Min(status.Size - 1, x)), Math.Max(0, Math.Min(status.Size - 1, y))));
        }

        private Position Grid(MouseEventArgs e)
        {
            return painter == null ? null : painter.BoardCoordinateToGrid(e.GetPosition(this));
        }

        private void MoveCursor(Position pos)
        {
            if (painter != null && painter.UpdateCursor(pos))
                image.Source = painter.GetImage();
        }
    }
}

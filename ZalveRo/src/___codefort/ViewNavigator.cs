/*
 * Switches the single view in the root grid between a home menu and the play screen. ShowHome
 * builds one button per entry of the static newGameMenu, and each click starts a game through
 * GameManager. ShowPlayout reuses or creates the PlayGameCtrl, binds the playout and clears the
 * score bar, and Show replaces whatever was on screen.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ZalveRo.Common;
using ZalveRo.Core;
using ZalveRo.Engines;
using ZalveRo.Models;
using ZalveRo.UI.Controls;

namespace ___codefort
{
    /// <summary>
    /// 根网格中的视图：首页（新对局菜单）和对局界面。
    /// </summary>
    internal sealed partial class ViewNavigator
    {
        private static readonly List<MNewGameMenuItem> newGameMenu = new List<MNewGameMenuItem>
        {
            new MNewGameMenuItem { Title = "9 x 9", Information = "New game on a 9 lines board", BoardSize = 9 },
            new MNewGameMenuItem { Title = "13 x 13", Information = "New game on a 13 lines board", BoardSize = 13 },
            new MNewGameMenuItem { Title = "19 x 19", Information = "New game on a 19 lines board", BoardSize = 19 },
        };

        /// <summary>
        /// 显示首页：每个新对局菜单项一个按钮
        /// </summary>
        internal void ShowHome()
        {
            StackPanel menu = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            foreach (MNewGameMenuItem item in newGameMenu)
            {
                Button button = new Button { Content = item.Title, ToolTip = item.Information, Margin = new Thickness(8), Padding = new Thickness(24, 8, 24, 8) };
                // Since C# 5 each foreach iteration has its own item variable, so each button
                // starts the game of its own board size.
                button.Click += (s, e) => NewGame(item);
                menu.Children.Add(button);
            }
            Show(new UserControl { Content = menu });
        }

        /// <summary>
        /// 本机棋手执黑，默认引擎执白
        /// </summary>
        private void NewGame(MNewGameMenuItem item)
        {
            try
            {
                // Any failure, including one from GetEngine, is logged and shown in a message box
                // instead of escaping the click handler.
                GameManager.TheGameManager.NewGame(new MNewGame
                {
                    GameName = item.Title,
                    BoardSize = item.BoardSize,
                    BlackPlayer = PlayerType.LocalHuman,
                    WhitePlayer = PlayerType.ComputerEngine,
                    WhiteEngine = EngineManager.TheEngineManager.GetEngine(),
                    Komi = 7.5f,
                    Rule = RuleType.ChineseRule,
                });
            }
            catch (Exception e)
            {
                LocalLogger.Log(e);
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 显示对局界面
        /// </summary>
        internal void ShowPlayout(Playout playout)
        {
            // PlayGameCtrl's constructor sets Instance, so after the first creation the same
            // control is reused for every game.
            PlayGameCtrl ctrl = PlayGameCtrl.Instance ?? new PlayGameCtrl();
            ctrl.Attach(playout);
            topbar.Clear();
            Show(ctrl);
        }

        private void Show(UserControl view)
        {
            // Clearing both the stack and the grid children leaves exactly one view on screen.
            viewStack.Clear();
            viewStack.Push(view);
            rootGrid.Children.Clear();
            rootGrid.Children.Add(view);
        }
    }
}

/*
 * Runs the WPF application with MainWindow and holds the game manager and node in static fields,
 * so the static starter can create them and OnExit can release them.
 */
using System;
using System.Windows;
using ZalveRo.Core;
using ZalveRo.Node;
using ZalveRo.UI;

namespace ZalveRo
{
    /// <summary>
    /// 程序入口：打开主窗口。主窗口首次激活时调用StartGameManagerAndNode()启动游戏管理器和本机节点，程序退出时释放它们。
    /// </summary>
    public class App : Application
    {
        private static GameManager gameManager;
        private static LorvotraNode node;

        [STAThread]
        public static void Main()
        {
            App app = new App();
            // 关于窗口可能还开着，主窗口关闭即退出
            app.ShutdownMode = ShutdownMode.OnMainWindowClose;
            app.Run(new MainWindow());
        }

        internal static void StartGameManagerAndNode()
        {
            gameManager = new GameManager();
            node = new LorvotraNode();
            node.Launch(false);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Both fields stay null if the program exits before StartGameManagerAndNode runs, so
            // each is checked before it is released.
            if (node != null)
                node.Terminate();
            if (gameManager != null)
                gameManager.Dispose();
            base.OnExit(e);
        }
    }
}

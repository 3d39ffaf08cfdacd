/*
 * Runs the application's main window. The constructor builds a ViewNavigator over rootGrid and
 * topBar, shows the home view and publishes the instance through TheMainWindow. The first
 * Activated event starts the game manager and node and runs a one-time check on AppInfo.si that
 * can close the window. Key presses reach the game board only while PlayGameCtrl reports busy.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

using MahApps.Metro.Controls;
using ZalveRo.UI.Controls;
using System.Diagnostics;
using ___codefort;


namespace ZalveRo.UI
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>    
    public sealed partial class MainWindow : MetroWindow
    {
        ViewNavigator navigator;
        /// <summary>
        /// Set in the constructor and cleared on the first Activated event, so the start-up work
        /// runs once even though Activated fires each time the window regains focus.
        /// </summary>
        bool firstActivation;
        public MainWindow()
        {
            firstActivation = true;
            this.InitializeComponent();
            navigator = new ViewNavigator(rootGrid, topBar);
            navigator.ShowHome();            
            MainWindow.TheMainWindow = this;
            // The handler lives in a static field and is built once, so every MainWindow
            // subscribes the same delegate.
            if (anyKeyHandler == null)
                anyKeyHandler = new KeyEventHandler(AnyKeyDown);
            this.KeyDown += anyKeyHandler;            
        }

        static MainWindow()
        {
        }

        private void ForwardKey(object sender, KeyEventArgs e)
        {
            try
            {
                PlayGameCtrl.Instance.Board2.HandleKey(e.Key);
            }
            catch { }
        }
        
        private void Window_Activated(object sender, EventArgs e)
        {
            if (firstActivation) 
            {
                firstActivation = false;
                App.StartGameManagerAndNode();

                Title = My.Resources.Application.ProductName;
                // Below 20170101 the user gets a Yes/No box. Yes opens the named file under
                // AppInfo.pF if it exists and closes the window, while No leaves it open.
                if (AppInfo.si < 20170101)
                {
                    string welcomeInfo = My.Resources.Application.I + "\nYour License is : ";
                    MessageBoxResult mr = MessageBox.Show(welcomeInfo, My.Resources.Application.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                    if (mr == MessageBoxResult.Yes)
                    {
                        string notePath = Path.Combine(AppInfo.pF, StringDecoder.aef("eWJSJhVQ\u000C\r\u0011ZGZ"));
                        if (File.Exists(notePath))
                            Process.Start(notePath);
                        Close();
                    }
                }
                else
                {
                    // Any other value shows the message, calls AppInfo.jz with an empty string and
                    // closes without asking.
                    MessageBox.Show(My.Resources.Application.I);
                    AppInfo.jz("");
                    Close();
                }                
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AboutWindow.SetVisible(false);
        }

        private void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            navigator.ShowHome();
        }
        
        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow.SetVisible(true);
        }


        internal static MainWindow TheMainWindow { get; private set; }

        static KeyEventHandler anyKeyHandler;

        private static void AnyKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Keys pass on only while a busy PlayGameCtrl exists, and any exception from the
                // board is swallowed inside the handler.
                if (PlayGameCtrl.Instance!=null && PlayGameCtrl.Instance.IsBusy)
                {
                    PlayGameCtrl.Instance.Board2.HandleKey(e.Key);
                }
            }
            catch { }
        }
    }

    
}

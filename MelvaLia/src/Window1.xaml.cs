/*
 * Window whose constructor only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelvaLia
{
    /// <summary>
    /// Window1.xaml 的交互逻辑
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
        }
    }
}

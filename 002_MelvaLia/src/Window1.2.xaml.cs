using System.Windows;
using System.Windows.Controls;


using MelvaLia.GifMaker;

namespace MelvaLia
{
    /// <summary>
    /// Window1.xaml 的交互逻辑
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// This window has no content and is not the startup window.
        /// </summary>
        public Window1()
        {
            InitializeComponent();
        }
    }
}

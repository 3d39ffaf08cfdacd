// Stand-in for MahApps.Metro's MetroWindow and WindowCommands: the window shows its right-hand
// window commands above its content, where the real title bar shows them.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A window whose RightWindowCommands are docked at the top right, above the window's content.
    /// </summary>
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty RightWindowCommandsProperty =
            DependencyProperty.Register("RightWindowCommands", typeof(WindowCommands), typeof(MetroWindow),
                new PropertyMetadata(null, (d, e) => ((MetroWindow)d).commandsHost.Content = e.NewValue));

        private readonly DockPanel frame = new DockPanel();
        private readonly ContentControl commandsHost = new ContentControl { HorizontalAlignment = HorizontalAlignment.Right };
        private readonly ContentPresenter body = new ContentPresenter();

        public MetroWindow()
        {
            DockPanel.SetDock(commandsHost, Dock.Top);
            frame.Children.Add(commandsHost);
            frame.Children.Add(body);
        }

        public WindowCommands RightWindowCommands
        {
            get { return (WindowCommands)GetValue(RightWindowCommandsProperty); }
            set { SetValue(RightWindowCommandsProperty, value); }
        }

        // The window's own content goes below the commands; the frame itself becomes the content.
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (newContent != frame)
            {
                body.Content = newContent;
                Content = frame;
            }
        }
    }

    /// <summary>
    /// The buttons shown in the window's title area, side by side.
    /// </summary>
    public class WindowCommands : ItemsControl
    {
        public WindowCommands()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(panel);
        }
    }
}

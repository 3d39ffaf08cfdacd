using System;
using System.Windows;

namespace MelvaLia {
	/// <summary>
	/// App
	/// </summary>
	public partial class App : Application {
		private bool _contentLoaded;

		[System.Diagnostics.DebuggerNonUserCode()]
		[System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent() {
			if (_contentLoaded) return;
			_contentLoaded = true;
			this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
		}
		
		
		[System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode()]
		[STAThread()]
		public static void Main() {
            SplashScreen scrn = new SplashScreen("images/gifmakersplash.png");
            scrn.Show(true);
        
            App app = new App();
            app.InitializeComponent();
		    app.Run();
		}
	}
}

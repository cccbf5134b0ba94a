/*
 * Starts the WPF application: Main runs on a single-threaded apartment thread, creates the App,
 * sets MainWindow.xaml as the startup window, then runs the message loop until shutdown.
 */
using System;
using System.Windows;

namespace StartTimer
{
    public class App : System.Windows.Application
    {
        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            base.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
        }
        [System.STAThread, System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            var application = new App();
            application.InitializeComponent();
            application.Run();
        }
    }
}

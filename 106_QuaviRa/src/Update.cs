/*
 * Main starts a WPF application whose only window is borderless, transparent, topmost and centred,
 * and sizes itself to an UpdateWidget built from the command-line arguments. Unhandled exceptions
 * from both the dispatcher and the AppDomain are passed to Helps.OutPut as text. Holding the left
 * mouse button on the window lets the user drag it.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Input;

namespace QuaviRa
{
    internal class Update
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var app = new Application();
            app.DispatcherUnhandledException += FinalHandler;
            // With PrimaryWindow set as MainWindow below, closing that window ends app.Run.
            app.ShutdownMode = ShutdownMode.OnMainWindowClose;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Helps.DeleteLoggerFile();

            Window PrimaryWindow = new Window()
            {
                Topmost = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true
            };
            app.MainWindow = PrimaryWindow;

            UpdateWidget widget = new UpdateWidget(args);
            PrimaryWindow.Content = widget;

            PrimaryWindow.Loaded += PrimaryWindow_Loaded;
            PrimaryWindow.MouseLeftButtonDown += PrimaryWindow_MouseLeftButtonDown;
            // Info is read only after the widget has been built from args, and when ForceUpdate is
            // true the window gets no taskbar button.
            if (widget.Info.ForceUpdate)
                PrimaryWindow.ShowInTaskbar = false;
            PrimaryWindow.Show();
            app.Run(PrimaryWindow);
        }

        private static void PrimaryWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws if the left button is no longer pressed, so errors are swallowed
            // here rather than reaching FinalHandler.
            try
            {
                Window window = sender as Window;
                window.DragMove();
            }
            catch
            { }
        }

        private static void FinalHandler(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // e.Handled is left false, so after logging the exception still ends the application.
            Helps.OutPut(e.Exception.ToString());
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception, and such objects are not logged.
            Exception ex = e.ExceptionObject as Exception;
            if (ex != null)
            {
                Helps.OutPut(ex.ToString());
            }
        }

        private static void PrimaryWindow_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}

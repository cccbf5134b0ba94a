/*
 * Builds a WPF app with one borderless, topmost, centered window, picks a screen from the command
 * line and runs the dispatcher loop. ChooseLayout turns the RunMode and SilentUpdate keys into a
 * Layout, Main puts the matching screen into the window, and HidesWindow decides whether the
 * window is shown. Plugin updates skip the window entirely and run the app with it hidden.
 * Exceptions from other threads and from the UI dispatcher are written through Helps.OutPut.
 */
using System;
using System.Windows;

namespace CynoLix
{
    class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var app = new Application()
            {
                ShutdownMode = ShutdownMode.OnMainWindowClose
            };
            
            // Both handlers below attach to the same event, and each logs the exception text.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(FinalHandlerFromUnUIThread);
            // Application.Current is the instance created above, so this must come after its
            // construction.
            Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(FinalHandler);
            

            //主窗口支持无边框拖动
            var mainWindow = new Window
            {
                Topmost = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true
            };
            app.MainWindow = mainWindow;
            // WindowStyle.None removes the title bar, so a left press anywhere on the window
            // starts a drag.
            mainWindow.MouseLeftButtonDown += PrimaryWindow_MouseLeftButtonDown;

            //命令行参数解析
            CommandLineArgs cmd = new CommandLineArgs(args);
            // Example: RunMode=RunUpdate plus SilentUpdate gives AutoUpdate, and HidesWindow then
            // returns true.
            var layout = ChooseLayout(cmd);
            if (layout == Layout.PluginUpdate)
            {
                //隐藏主程序窗口
                mainWindow.Hide();

                // The instance is not kept here, and Run is called without a window argument.
                new PluginUpdateLayout(args);

                app.Run();
                return;
            }
            // ArgumentError falls to the default arm, which shows the error text as the window
            // content.
            mainWindow.Content = layout switch
            {
                Layout.Update => new UpdateLayout(args),
                Layout.AutoUpdate => new WeldalioAutoUpdateLayout(args),
                Layout.Install => new InstallWidget(args),
                _ => "命令行参数错误！"
            };
            // The silent keys hide the window for any layout, including an argument error.
            if (HidesWindow(cmd))
            {
                //隐藏主窗口
                Helps.OutPut("Hide PrimaryWindow when SilentUpdate");
                mainWindow.Hide();
                app.Run();
            }
            else
            {
                //需要界面，显示主窗口
                Helps.OutPut("Show PrimaryWindow");
                mainWindow.Show();
                app.Run(mainWindow);
            }

            // Reached only after Run returns; the plugin-update path returns earlier and never
            // logs this.
            Helps.OutPut("CynoLix运行结束");
        }


        /// <summary>
        /// 命令行选出的页面
        /// </summary>
        internal enum Layout
        {
            ArgumentError,
            Update,
            AutoUpdate,
            PluginUpdate,
            Install
        }

        /// <summary>
        /// Any RunMode value other than RunUpdate or RunPluginUpdate falls through to the install
        /// screen; without RunMode only the error text is shown.
        /// </summary>
        internal static Layout ChooseLayout(CommandLineArgs cmd)
        {
            // A missing RunMode gives an error even if silent keys are present.
            if (!cmd.ContainsKey(CommandLineKeys.RunMode))
            {
                return Layout.ArgumentError;
            }
            switch (cmd[CommandLineKeys.RunMode])
            {
                case CommandLineValues.RunUpdate:
                    //运行更新
                    return cmd.ContainsKey(CommandLineKeys.SilentUpdate) ? Layout.AutoUpdate : Layout.Update;
                case CommandLineValues.RunPluginUpdate:
                    return Layout.PluginUpdate;
                default:
                    //运行安装逻辑:安装软件
                    return Layout.Install;
            }
        }

        internal static bool HidesWindow(CommandLineArgs cmd)
        {
            return cmd.ContainsKey(CommandLineKeys.SilentUpdate) || cmd.ContainsKey(CommandLineKeys.SilentInstall) || cmd.ContainsKey(CommandLineKeys.AddonOnly);
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception exception)
            {
                Helps.OutPut(exception.ToString());
            }
        }

        private static void FinalHandlerFromUnUIThread(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception exception)
            {
                Helps.OutPut(exception.ToString());
            }
        }

        //UI线程未捕获异常处理事件（UI主线程）
        public async static void FinalHandler(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF from terminating the app after a UI-thread
            // exception.
            e.Handled = true;
            if (e.Exception != null)
            {
                Helps.OutPut(e.Exception.ToString());
            }
        }

        private static void PrimaryWindow_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws if the left button is not pressed when it runs; the exception is
            // swallowed so dragging never crashes the app.
            try
            {
                (sender as Window)!.DragMove();
            }
            catch
            {
                // ignored
            }
        }

    }
}

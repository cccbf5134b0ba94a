using System;
using System.Windows;
using Weldalio.Core.Protocols;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The mini-app window (the small assistant window the watch assistant and the mini-app tabs
    /// are cast into), created on first use.
    /// </summary>
    public static class MiniApp
    {
        private static WeldalioFullWindow appWindow;

        public static WeldalioFullWindow AppWindow => appWindow ?? (appWindow = new WeldalioFullWindow());

        /// <summary>Whether the watch assistant has been cast into the mini window (015's mini-helper button sets it).</summary>
        public static bool is_cast_watchassist { get; set; }

        public static void AppWindowShow(MinAppType type)
        {
            AppWindowShow(typeof(MiniApp), type, string.Empty, null);
        }

        public static void AppWindowShow(MinAppType type, string data)
        {
            AppWindowShow(typeof(MiniApp), type, data, null);
        }

        /// <summary>
        /// Shows the mini-app window with the app of this type brought forward on its board (the
        /// window's content, made on first show), handing it the data and, when given, the address
        /// to open. A minimised window is restored.
        /// </summary>
        public static void AppWindowShow(Type owner, MinAppType type, string data, string url)
        {
            Logger.Info($"{owner.Name} shows the mini app {type}");
            var window = AppWindow;
            if (!(window.Content is MiniAppBoard board))
            {
                board = new MiniAppBoard();
                window.Content = board;
            }
            board.ShowApp(type, data, url);
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Show();
            window.Activate();
        }
    }
}

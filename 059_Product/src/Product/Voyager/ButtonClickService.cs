using System;
using System.Runtime.InteropServices;
using System.Windows;
using Weldalio.Sdk;

namespace Product.Voyager
{
    /// <summary>
    /// Clicks for the MCP tools: a left click at a point of the main window (the window-relative
    /// points that <see cref="LayoutAnalyzer.GetScreenCenter"/> and the navigation features give),
    /// sent as the user's mouse would, so whatever covers the point receives it.
    /// </summary>
    public static class ButtonClickService
    {
        private const uint MOUSEEVENTF_LEFTDOWN = 0x0002;
        private const uint MOUSEEVENTF_LEFTUP = 0x0004;

        [DllImport("user32.dll")]
        private static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll")]
        private static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint dwData, UIntPtr dwExtraInfo);

        /// <summary>
        /// Clicks the centre of the element; isClose says whether the click closes what the element
        /// shows (an indicator), and is logged with it.
        /// </summary>
        public static void TriggerElementClick(FrameworkElement element, bool isClose)
        {
            ClickButton(LayoutAnalyzer.GetScreenCenter(element), isClose);
        }

        /// <summary>
        /// Left click at a point of the main window's client area.
        /// </summary>
        public static void ClickButton(Point windowPoint, bool isClose)
        {
            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow == null)
            {
                LoggerAi.Error("ClickButton 主窗口为空");
                return;
            }
            var screen = mainWindow.PointToScreen(windowPoint);
            LoggerAi.Info($"ClickButton x={screen.X}, y={screen.Y}, isClose={isClose}");
            SetCursorPos((int)Math.Round(screen.X), (int)Math.Round(screen.Y));
            mouse_event(MOUSEEVENTF_LEFTDOWN, 0, 0, 0, UIntPtr.Zero);
            mouse_event(MOUSEEVENTF_LEFTUP, 0, 0, 0, UIntPtr.Zero);
        }
    }
}

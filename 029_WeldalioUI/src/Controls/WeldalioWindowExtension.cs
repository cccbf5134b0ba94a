using System.Windows;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// Helpers the dialogs call on their windows.
    /// </summary>
    public static class WeldalioWindowExtension
    {
        /// <summary>
        /// Keeps the window no larger than the screen's work area, so a fixed-size dialog stays
        /// whole on a small screen.
        /// </summary>
        public static void LimitWindowSize(Window window)
        {
            window.MaxWidth = SystemParameters.WorkArea.Width;
            window.MaxHeight = SystemParameters.WorkArea.Height;
        }

        /// <summary>
        /// The static form 041's NewsWindowClass calls: lets Escape close the window, as
        /// WeldalioWindow.EnableEscapeQuit does.
        /// </summary>
        public static void EnableEscapeQuit(WeldalioWindow window)
        {
            window.EnableEscapeQuit();
        }
    }
}

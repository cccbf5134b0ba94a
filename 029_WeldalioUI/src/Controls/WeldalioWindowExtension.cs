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

        /// <summary>
        /// The status bars' search button: opens the window's keyboard elf (a full window's code
        /// search pop-up) and runs the keyboard_elf_popup command, which the elf widget answers by
        /// focusing its input box and listing its history. A window without one shows nothing.
        /// </summary>
        public static void PopupKeyboardElf(Window window)
        {
            if (!(window is WeldalioFullWindow full_window) || full_window.keyboard_elf_popup == null)
                return;
            full_window.keyboard_elf_popup.IsOpen = true;
            Weldalio.Sdk.ConsoleCommands.keyboard_elf_popup.command.Execute(null, full_window);
        }
    }
}

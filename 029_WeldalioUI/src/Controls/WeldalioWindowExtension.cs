using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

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

        /// <summary>
        /// Text typed in a floating window that starts a code search (letters and digits, while no input box of the
        /// window has the focus) goes to the main window's keyboard elf: find_elf tells whether that elf is there;
        /// if so the input is taken and show_elf opens it with the text. Returns whether the text was taken.
        /// </summary>
        public static bool TryHandleKeyboardElfTextInput(Window window, TextCompositionEventArgs e, Func<bool> find_elf, Action<string> show_elf)
        {
            if (e.Handled || string.IsNullOrEmpty(e.Text) || !e.Text.All(char.IsLetterOrDigit)
                || FocusManager.GetFocusedElement(window) is TextBoxBase || !find_elf())
                return false;
            e.Handled = true;
            show_elf(e.Text);
            return true;
        }
    }
}

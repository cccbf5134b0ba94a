using System;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The plain web window and warning box that the live show opens (register page, follow refused).
    /// </summary>
    public static partial class Helpers
    {
        /// <summary>
        /// Shows the page in the shared web window of the given title and size (WebWindowControl's
        /// <see cref="WebKeys.Common"/> window: asked again while open, it loads the new page).
        /// </summary>
        public static void open_web_window(string url, string title, int width, int height)
        {
            WebWindowControl.OpenWebWindow(WebKeys.Common, url, title, width, height)?.Show();
        }

        /// <summary>The message under the given title, over the main window, with one OK button.</summary>
        public static void ShowWaringMessageBox(string MessageString, string MessageTitle)
        {
            IndexCombinationNotify.ShowMsg(MessageString, MessageTitle, string.Empty, "Common.Ok");
        }
    }
}

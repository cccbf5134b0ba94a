using System;
using Weldalio.UI;

namespace Weldalio.Util
{
    /// <summary>
    /// The operating system's display scaling, as the popups and browser windows read it to turn
    /// screen pixels into device-independent units (1.0 at 96 DPI, 1.5 at 144 DPI).
    /// </summary>
    public static class OS
    {
        private static readonly Lazy<double> scale = new Lazy<double>(WeldalioOSHelpers.GetDpiScale);

        public static double dpi_scale => scale.Value;

        /// <summary>Sends a key event to the focused window (user32's keybd_event).</summary>
        public static void SendKeyboardEvent(byte virtualKey, byte scanCode, uint flags, uint extraInfo)
            => Weldalio.UI.Theming.WinApi.keybd_event(virtualKey, scanCode, flags, extraInfo);
    }
}

using System;
using System.Linq;

namespace Weldalio.Sdk.Misc
{
    /// <summary>
    /// Facts of the running session that charts and formulas read without an instance: the
    /// display scaling (as Weldalio.Util.OS gives it) and how far the trading day has gone, in
    /// minutes of the 241-minute A-share day (9:30 to 11:30 and 13:00 to 15:00, 9:30 being minute
    /// 1), at the quote server's time. A day's volume is estimated from the part traded as
    /// volume * 241 / minutes.
    /// </summary>
    public static class OS
    {
        public static double dpi_scale => Weldalio.Util.OS.dpi_scale;

        /// <summary>
        /// 1 before the open (callers divide by it), 241 from the close on; the lunch break stays
        /// at minute 121.
        /// </summary>
        public static int minutes
        {
            get
            {
                bool overRange = false;
                var minute = TradeMinute(NewProtocol.DataCenter.ServerTimeV2, ref overRange);
                return Math.Max(1, Math.Min(TradeDayMinutes, minute));
            }
        }

        private const int TradeDayMinutes = 241;

        /// <summary>
        /// The minute of the trading day that the time falls in (unclamped); a time before 9:30 or
        /// after 15:00 is over the range.
        /// </summary>
        internal static int TradeMinute(DateTime time, ref bool isTimeOverRange)
        {
            var minute = (int)time.TimeOfDay.TotalMinutes;
            const int open = 9 * 60 + 30, noon = 11 * 60 + 30, afternoon = 13 * 60, close = 15 * 60;
            isTimeOverRange = minute < open || minute > close;
            if (minute <= noon)
            {
                return minute - open + 1;
            }
            return minute < afternoon ? noon - open + 1 : noon - open + 1 + minute - afternoon;
        }

        /// <summary>
        /// A chart label's text, in the theme's font (normal style) at the given size and brush, as the
        /// charts draw and measure it.
        /// </summary>
        public static System.Windows.Media.FormattedText make_formatted_text(string text, System.Windows.Media.Brush brush, double size)
        {
            var typeface = new System.Windows.Media.Typeface(Weldalio.UI.Theme.DefaultFontFamily, System.Windows.FontStyles.Normal,
                System.Windows.FontWeights.Normal, System.Windows.FontStretches.Normal);
            return new System.Windows.Media.FormattedText(text, System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight, typeface, size, brush);
        }

        /// <summary>Presses a key for the program as the keyboard would (Win32 keybd_event).</summary>
        public static void SendKeyboardEvent(byte key, byte scan, int flags, int extra_info)
        {
            Weldalio.UI.Theming.WinApi.keybd_event(key, scan, (uint)flags, (uint)extra_info);
        }

        /// <summary>Whether the text typed is digits only (none typed is not a number).</summary>
        public static bool IsNumberic(string text)
        {
            return !string.IsNullOrEmpty(text) && text.All(char.IsDigit);
        }
    }
}

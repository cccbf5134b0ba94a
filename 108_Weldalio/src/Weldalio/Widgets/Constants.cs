using Weldalio.UI;

namespace Weldalio.Widgets
{
    public static class Constants
    {
        /// <summary>
        /// Read once from the theme when the class is first used, so a later font change does not
        /// update it.
        /// </summary>
        public static double LabelFontSize = Theme.Fonts.Smaller;
        public const int local_time_zone = -28800;
        /// <summary>
        /// The local strategy server's cache folder beside the program, where the A-share page's strategy backtest
        /// tab leaves the current script (Scheme\Platform\id) before it opens.
        /// </summary>
        public static string CoreServerCachePath => System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Cache");
    }
}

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
    }
}

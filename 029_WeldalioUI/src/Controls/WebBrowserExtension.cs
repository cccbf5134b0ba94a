namespace Weldalio.UI.Controls
{
    /// <summary>
    /// A web page's title shortened for a window's caption: titles longer than
    /// <see cref="MaxTitleLength"/> characters keep that many, followed by "...".
    /// </summary>
    public static class WebBrowserExtension
    {
        public const int MaxTitleLength = 30;

        public static string GetLimitedTitle(this string title)
        {
            if (title == null || title.Length <= MaxTitleLength)
            {
                return title;
            }
            return title.Substring(0, MaxTitleLength) + "...";
        }

        public static string get_limited_title(this string title)
        {
            return GetLimitedTitle(title);
        }
    }
}

namespace Weldalio.UI
{
    /// <summary>
    ///  Key of definition of font-style
    /// </summary>
    public static class FontKeys
    {
        /// <summary>
        /// Key of font-size admitting font has the smallest size
        /// </summary>
        public static string Smallest { get; } = "FontSize.Smallest";
        /// <summary>
        /// Key of font-size admitting font has the smaller size
        /// </summary>
        public static string Smaller { get; } = "FontSize.Smaller";

        /// <summary>
        /// Key of font-size admitting font has the small size
        /// </summary>
        public static string Small { get; } = "FontSize.Small";

        /// <summary>
        /// Key of font-size admitting font has the normal size
        /// </summary>
        public static string Normal { get; } = "FontSize.Normal";

        /// <summary>
        /// Key of font-size admitting font has the big size
        /// Big &gt; Normal
        /// Big &lt; Bigger
        /// </summary>
        public static string Big { get; } = "FontSize.Big";

        /// <summary>
        /// Key of font-size admitting font has the Bigger size
        /// Bigger &gt; Big
        /// Bigger &lt; Biggest
        /// </summary>
        public static string Bigger { get; } = "FontSize.Bigger";

        /// <summary>
        /// Key of font-size admitting font has the Biggest size
        /// </summary>
        public static string Biggest { get; } = "FontSize.Biggest";

        /// <summary>
        /// Key of font-size admitting font has the 36 size
        /// </summary>
        public static string FontSize36 { get; } = "FontSize.36";

        /// <summary>
        /// Like FontSize36, this is named after a size rather than a rank. Its resource must be
        /// defined under "FontSize.28".
        /// </summary>
        public static string FontSize28 { get; } = "FontSize.28";

        /// <summary>
        /// Key of font-weight admitting font has the Default weight
        /// </summary>
        public static string FontWeight { get; } = "FontWeight.Default";

        /// <summary>
        /// Key of font-family admitting font has the Default family
        /// </summary>
        public static string Family { get; } = "FontFamily.Default";
    }
}

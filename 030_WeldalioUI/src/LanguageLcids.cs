namespace Weldalio.UI
{
    /// <summary>
    /// Windows LCID values. Both constants are treated here as Traditional Chinese variants.
    /// </summary>
    public static class LanguageLcids
    {
        /// <summary>
        /// 繁体中文(港)
        /// </summary>
        public const int zh_HK = 3076;

        /// <summary>
        /// 繁体中文
        /// </summary>
        public const int zh_TW = 1028;
    }
}

namespace Weldalio.UI
{
    /// <summary>
    /// Language IDs passed to LanguageChangedEventHandler. The values use lowercase with an
    /// underscore, so compare them exactly.
    /// </summary>
    public static class LanguageIds
    {
        /// <summary>
        /// 中文简体
        /// </summary>
        public const string zh_cn = "zh_cn";

        /// <summary>
        /// 中文繁体
        /// </summary>
        public const string zh_tw = "zh_tw";

        /// <summary>
        /// 英文
        /// </summary>
        public const string en_us = "en_us";
    }
}

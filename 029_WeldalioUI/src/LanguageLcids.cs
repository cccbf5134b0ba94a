namespace Weldalio.UI
{
    /// <summary>
    /// 语言LCID配置
    /// </summary>
    public class LanguageLcids
    {
        /// <summary>
        /// 繁体中文--中国香港
        /// </summary>
        public const int zh_HK = 0X0C04;

        /// <summary>
        /// 繁体中文--中国台湾
        /// </summary>
        public const int zh_TW = 0x0404;

        /// <summary>
        /// Private so the class cannot be instantiated; it only holds const values.
        /// </summary>
        private LanguageLcids()
        {
        }
    }
}

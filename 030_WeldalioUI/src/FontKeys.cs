namespace Weldalio.UI
{
    /// <summary>
    /// UI层字体键值的集中定义
    /// </summary>
    public static class FontKeys
    {
        /// <summary>
        /// 超小号字体。资源尚未生成。
        /// </summary>
        public const string Smallest = "FontSize.Smallest"; //超小号字体。资源尚未生成。

        /// <summary>
        /// 小号字体
        /// </summary>
        public const string Smaller = "FontSize.Smaller";

        /// <summary>
        /// 标准字体
        /// </summary>
        public const string Small = "FontSize.Small";

        /// <summary>
        /// 大号字体
        /// </summary>
        public const string Normal = "FontSize.Normal";

        /// <summary>
        /// 超大号字体
        /// </summary>
        public const string Big = "FontSize.Big";

        /// <summary>
        /// 巨号字体
        /// </summary>
        public const string Bigger = "FontSize.Bigger";

        /// <summary>
        /// 超巨号字体
        /// </summary>
        public const string Biggest = "FontSize.Biggest";

        /// <summary>
        /// 36号字体
        /// </summary>
        public const string FontSize36 = "FontSize.36";

        /// <summary>
        /// 28号字体
        /// </summary>
        public const string FontSize28 = "FontSize.28";

        /// <summary>
        /// 固定为12px的字体，不随全局字体大小调整
        /// </summary>
        public const string SmallFixed = "FontSize.Small.Fixed";

        /// <summary>
        /// 标准字重
        /// </summary>
        public const string FontWeight = "FontWeight.Default";

        /// <summary>
        /// 标准字族
        /// </summary>
        public const string Family = "FontFamily.Default";
    }
}

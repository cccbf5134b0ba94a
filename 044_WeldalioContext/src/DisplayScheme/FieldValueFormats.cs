namespace Weldalio.Context.DisplayScheme
{
    /// <summary>
    /// String keys for field display formats; Precise and Percentage take a trailing digit count,
    /// as in Precise5 or Percentage4, so the value is a prefix rather than an exact match. Number
    /// maps to "Numbers", not "Number", so match on the string value, not the member name.
    /// </summary>
    public sealed class FieldValueFormats
    {
        /// <summary>
        /// 文本，原始文本
        /// </summary>
        public const string Text = "Text";

        /// <summary>
        /// 整数，格式"Numbers"，根据指定的格式
        /// </summary>
        public const string Number = "Numbers";

        /// <summary>
        /// 精确数值，例如5位小数Precise5
        /// </summary>
        public const string Precise = "Precise";

        /// <summary>
        /// 百分比，例如4位小数的百分比Percentage4
        /// </summary>
        public const string Percentage = "Percentage";

        /// <summary>
        /// 比较百分比，正值携带+号
        /// </summary>
        public const string ComparePrecise = "ComparePrecise";
        /// <summary>
        /// 价格类型的数值，固定两位小数
        /// </summary>
        public const string Price = "Price";

        /// <summary>
        /// 列表值类型的数值，单位转换到万、亿或无
        /// </summary>
        public const string Volumn = "Volumn";

        /// <summary>
        /// 钱类型的数值，单位转换到万、亿、万亿
        /// </summary>
        public const string Money = "Money";

        /// <summary>
        /// 日期
        /// </summary>
        public const string Date = "Date";

        /// <summary>
        /// 时间
        /// </summary>
        public const string Time = "Time";

        /// <summary>
        /// 日期时间
        /// </summary>
        public const string DateTime = "DateTime";

        /// <summary>
        /// 自定义的string
        /// </summary>
        public const string DefinedText = "DefinedText";

        /// <summary>
        /// 默认的显示方案
        /// </summary>
        public const string DefaultSechemeByField = "DefaultSechemeByField";
    }
}

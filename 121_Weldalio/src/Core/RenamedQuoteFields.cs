/*
 * Exposes a fixed set of QuoteField instances, each built once at type initialization from a
 * numeric id and a display label, so every caller shares one object per name.
 */
namespace Weldalio.Core
{
    public static class RenamedQuoteFields
    {
        // 详情数据
        public static QuoteField YJLX { get; } = new QuoteField((uint)80, "实时估值");
        public static QuoteField HQSYL { get; } = new QuoteField((uint)91, "昨收净值");
        /// <summary>
        /// Carries the same label as YJLX but a different id, 81 instead of 80.
        /// </summary>
        public static QuoteField HQSYL2 { get; } = new QuoteField((uint)81, "实时估值");
        public static QuoteField ETFJZZDF { get; } = new QuoteField((uint)3303, "净值涨幅");
        public static QuoteField rise_percentage { get; } = new QuoteField((uint)199112, "涨幅");
        public static QuoteField transaction_volume { get; } = new QuoteField((uint)13, "总手");
        public static QuoteField transaction_amount { get; } = new QuoteField((uint)19, "金额");
        // 中证转债
        public static QuoteField GM { get; } = new QuoteField((uint)1024, "规模");
        public static QuoteField SYGM { get; } = new QuoteField((uint)2025, "剩余规模");
        public static QuoteField CZJZ { get; } = new QuoteField((uint)2039, "纯债价值");
        public static QuoteField QQJZ { get; } = new QuoteField((uint)2041, "期权价值");
        public static QuoteField ZGJG { get; } = new QuoteField((uint)592503, "正股价格");
        public static QuoteField ZGZF { get; } = new QuoteField((uint)592504, "正股涨幅");
        public static QuoteField ZGJZ { get; } = new QuoteField((uint)592505, "转股价值");
        public static QuoteField ZGYJ { get; } = new QuoteField((uint)592506, "转股溢价");
    }
}

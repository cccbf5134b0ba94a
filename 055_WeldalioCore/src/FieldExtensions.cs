namespace Weldalio.Core
{
    /// <summary>
    /// 字段 Id 扩展方法
    /// </summary>
    public static class FieldExtensions
    {
        /// <summary>
        /// The quote field as the Field key of a field-value table (the candle handlers read their
        /// cached bars so).
        /// </summary>
        public static Field AsField(this QuoteField field) => field;

        /// <summary>
        /// 问财
        /// </summary>
        private static readonly uint WenCaiMin = 0x02010000;
        /// <summary>
        /// Each source owns an inclusive range of field ids, and the checks below assume the ranges
        /// do not overlap.
        /// </summary>
        private static readonly uint WenCaiMax = 0x7FFF0000;

        /// <summary>
        /// 扶摇
        /// </summary>
        private static readonly uint TelsaTixMin = 0x040AC4;
        /// <summary>
        /// Inclusive, so this range holds 12 ids.
        /// </summary>
        private static readonly uint TelsaTixMax = TelsaTixMin + 0x0B;

        /// <summary>
        /// 本地
        /// </summary>
        private static readonly uint LocalMin = 0x0DBBA0;
        /// <summary>
        /// Inclusive, so this range holds 1001 ids.
        /// </summary>
        private static readonly uint LocalMax = LocalMin + 0x3E8;

        /// <summary>
        /// 行情
        /// </summary>
        private static uint s_DataApiMin => 0;
        /// <summary>
        /// The lower bound is excluded in IsBelongsToHQ, so quote ids run from 1 to 300 and id 0
        /// belongs to no source.
        /// </summary>
        private static uint s_DataApiMax => s_DataApiMin + 300;

        /// <summary>
        /// 财务
        /// </summary>
        private static readonly uint FinanceMin = s_DataApiMax + 1;
        /// <summary>
        /// Starts right after the quote range: 301 to 2101 inclusive.
        /// </summary>
        private static readonly uint FinanceMax = FinanceMin + 1800;

        /// <summary>
        /// 问财
        /// </summary>
        public static bool IsBelongsToWenCai(this Field field)
        {
            return field.FieldID >= WenCaiMin && field.FieldID <= WenCaiMax;
        }

        /// <summary>
        /// 扶摇
        /// </summary>
        public static bool IsBelongsToTelsaTix(this Field field)
        {
            return field.FieldID >= TelsaTixMin && field.FieldID <= TelsaTixMax;
        }

        /// <summary>
        /// 本地
        /// </summary>
        public static bool IsBelongsToLocal(this Field field)
        {
            var fid = field.FieldID;
            bool isl = fid >= LocalMin && fid <= LocalMax;
            return isl;
        }

        /// <summary>
        /// 行情
        /// </summary>
        public static bool IsBelongsToHQ(this Field field)
        {
            var fid = field.FieldID;
            bool isHq = fid > s_DataApiMin && fid <= s_DataApiMax;
            return isHq;
        }

        /// <summary>
        /// 财务
        /// </summary>
        public static bool IsBelongsToHQFinance(this Field field)
        {
            var fid = field.FieldID;
            // The mask clears bits 12 to 15 and everything above bit 15, keeping only the low 12
            // bits before the range test. For example, 0x0000912D and 0x0000012D both become 301,
            // the first finance id.
            var value = (fid & 0xFFFF8FFF) & 0xFFFF & ~(1 << 15);
            return value >= FinanceMin && value <= FinanceMax;
        }
    }
}

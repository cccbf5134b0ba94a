/*
 * Holds one row of trade history: a time string, numeric trade figures stored as doubles, and an
 * IsBad flag.
 */
namespace Weldalio.Widgets
{
    // clr数据结构
    public class TradeHistoryRowData
    {
        public string time { get; set; }
        public double latest { get; set; }
        public double volclass { get; set; }
        public double latest_transaction_volume { get; set; }
        public double position_increase { get; set; }
        public double transaction_count { get; set; }
        public bool IsBad { get; set; }
    }
}

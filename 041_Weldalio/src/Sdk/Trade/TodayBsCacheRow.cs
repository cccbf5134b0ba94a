/*
 * A plain row of one cached trade, holding code, market, date and time, deal number, contract,
 * price, amount, an operate value and a raw payload string. It has no behaviour.
 */
using System;

namespace Weldalio.Sdk.Trade
{
    public sealed class TodayBsCacheRow
    {
        public string Code { get; set; }
        public int Market { get; set; }
        public long TradeDate { get; set; }
        public DateTime TradeTime { get; set; }
        public string DealNumber { get; set; }
        public string Contract { get; set; }
        public double Price { get; set; }
        public double Amount { get; set; }
        public long Operate { get; set; }
        public string Payload { get; set; }
    }
}

using System;
using System.Linq;

namespace Weldalio.MarketData.Models
{
    /// <summary>
    /// One trading-time table of a market (keys Time&lt;n&gt;_... of its section): the trade date and
    /// the sessions on it. The day opens with its earliest session and closes with its latest.
    /// </summary>
    public class MarketTime
    {
        public DateTime Date { get; set; }

        public StockTimeSection[] TradingPeriods { get; set; } = new StockTimeSection[0];

        public StockTimeSection[] CallAuctionPeriods { get; set; } = new StockTimeSection[0];

        public StockTimeSection[] ClosingCallAuctionPeriods { get; set; } = new StockTimeSection[0];

        public StockTimeSection[] AfterHoursPeriods { get; set; } = new StockTimeSection[0];

        private StockTimeSection[] AllPeriods => CallAuctionPeriods.Concat(TradingPeriods).Concat(ClosingCallAuctionPeriods).Concat(AfterHoursPeriods).ToArray();

        public DateTime? OpenTime => AllPeriods.Length == 0 ? (DateTime?)null : AllPeriods.Min(p => p.Start);

        public DateTime? CloseTime => AllPeriods.Length == 0 ? (DateTime?)null : AllPeriods.Max(p => p.End);
    }
}

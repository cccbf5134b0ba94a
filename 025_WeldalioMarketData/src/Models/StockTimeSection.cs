using System;

namespace Weldalio.MarketData.Models
{
    /// <summary>
    /// A session of a trading day, both ends included.
    /// </summary>
    public class StockTimeSection
    {
        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public bool Contains(DateTime time) => time >= Start && time <= End;
    }
}

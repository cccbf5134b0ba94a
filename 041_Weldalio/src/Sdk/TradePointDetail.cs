namespace Weldalio.Sdk
{
    /// <summary>
    /// One order of a buy/sell point as its tip and its history card show it: time, direction ("买…" for a buy),
    /// the order's price and volume, what filled at which price, the fill and contract numbers and the status.
    /// </summary>
    public class TradePointDetail
    {
        public string Time;
        public string buy_direction = string.Empty;
        public double price;
        public double volume;
        public double deal_price;
        public double deal_volume;
        public long deal_number;
        public string contract_number;
        public string Status;
    }
}

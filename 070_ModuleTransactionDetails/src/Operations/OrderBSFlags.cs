namespace Module.TransactionDetails.Operations
{
    /// <summary>
    /// Whether a trade of the minute data was a buy or a sell.
    /// </summary>
    public enum OrderBSFlags
    {
        None,
        Buy,
        Sell,
    }

    /// <summary>
    /// One point of a merged minute line: its time, price, amount and buy/sell flag, as MinuteData
    /// keeps them in its lists.
    /// </summary>
    public struct MinuteLineDataStruct
    {
        public int Time;
        public double Price;
        public double Amount;
        public OrderBSFlags BS;
    }
}

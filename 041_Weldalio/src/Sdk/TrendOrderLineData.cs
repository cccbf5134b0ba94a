namespace Weldalio.Sdk
{
    /// <summary>
    /// An entrust the order client shows as a line on the trend chart: the security's code, the
    /// price, the direction and whether it is an entrust or its withdrawal
    /// (059's CopyHqDataHandler makes it, 063's trend order line reads it).
    /// </summary>
    public class TrendOrderLineData
    {
        public TrendOrderLineData(string code)
        {
            Code = code;
        }

        public string Code { get; }

        public double Price { get; set; } = double.NaN;

        public OrderDirection Direction { get; set; }

        public OrderType OrderType { get; set; }
    }
}

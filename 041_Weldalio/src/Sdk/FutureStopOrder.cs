namespace Weldalio.Sdk
{
    /// <summary>
    /// One futures stop order (take profit or stop loss) that the chart group draws as a price line
    /// and box.
    /// </summary>
    public class FutureStopOrder
    {
        public string Code { get; set; }
        public string Volumn { get; set; }
        /// <summary>"P" take profit, else stop loss.</summary>
        public string StopType { get; set; }
        public double Price { get; set; }
        public bool IsMoNi { get; set; }
    }
}

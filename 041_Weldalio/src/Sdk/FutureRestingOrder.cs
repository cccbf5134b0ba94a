namespace Weldalio.Sdk
{
    /// <summary>
    /// One pending futures order as the order program reports it (FutureOrderHelper parses
    /// "code|volume|direction|side|price"); the chart group draws its price line and box.
    /// </summary>
    public class FutureRestingOrder
    {
        public string Code { get; set; }
        public string Volumn { get; set; }
        /// <summary>"K" opens, else closes.</summary>
        public string Direction { get; set; }
        /// <summary>"B" buy, else sell.</summary>
        public string PosSide { get; set; }
        public double Price { get; set; }
        public bool IsMoNi { get; set; }
    }
}

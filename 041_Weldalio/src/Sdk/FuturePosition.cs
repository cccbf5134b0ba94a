namespace Weldalio.Sdk
{
    /// <summary>
    /// One futures position as the order program reports it (FutureOrderHelper parses
    /// "code|volume|side|cost|floating profit"); the chart group draws its cost line and box.
    /// </summary>
    public class FuturePosition
    {
        public string Code { get; set; }
        public string Volumn { get; set; }
        /// <summary>"L" long, else short.</summary>
        public string PosSide { get; set; }
        public double Cost { get; set; }
        public double ProfitFloat { get; set; }
        /// <summary>A simulated-trading account's position.</summary>
        public bool IsMoNi { get; set; }
    }
}

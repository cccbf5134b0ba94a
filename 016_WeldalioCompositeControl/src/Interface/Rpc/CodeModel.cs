namespace Weldalio.Interface.Rpc
{
    /// <summary>
    /// One entry of the local code database: the code, its quotes market, its name and the code
    /// the trading side uses for it.
    /// </summary>
    public class CodeModel
    {
        public string Code { get; set; }

        public string MarketCode { get; set; }

        public string Name { get; set; }

        public string TradeCode { get; set; }
    }
}

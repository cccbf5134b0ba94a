namespace Jalsavan.Sdk
{
    /// <summary>
    /// A futures contract code in the trading symbol's form "EXCHANGE.instrument" (for example
    /// "SHFE.au1910"); a symbol without a dot is the instrument alone, with no exchange.
    /// </summary>
    public class Code_F
    {
        public Code_F(string symbol)
        {
            symbol = symbol?.Trim() ?? string.Empty;
            int dot = symbol.IndexOf('.');
            Exchange = dot < 0 ? string.Empty : symbol.Substring(0, dot);
            InstrumentId = dot < 0 ? symbol : symbol.Substring(dot + 1);
        }

        public string Exchange { get; }

        public string InstrumentId { get; }

        /// <summary>The variety of the contract: the letters its instrument id begins with ("au" for au1910).</summary>
        public string GetVarietyCode()
        {
            int end = 0;
            while (end < InstrumentId.Length && char.IsLetter(InstrumentId[end])) end++;
            return InstrumentId.Substring(0, end);
        }
    }
}

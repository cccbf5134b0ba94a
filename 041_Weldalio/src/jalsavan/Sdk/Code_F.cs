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

        /// <summary>The code of no contract (an empty symbol).</summary>
        public static Code_F BadValue => new Code_F(string.Empty);

        public bool IsBad => string.IsNullOrEmpty(InstrumentId);

        /// <summary>The code as lists show it: the instrument id, without the exchange.</summary>
        public string DisplayCode => InstrumentId;

        /// <summary>
        /// The contract's name from the quotes (the security its symbol stands for); the display
        /// code while no name is held.
        /// </summary>
        public string GetChineseName()
        {
            var security = QuerySupport.ConvertSymbolToSecurity(ToString());
            return Weldalio.Sdk.StockNameQuery.StockNameCache.instance.GetStockNameByType(security, Weldalio.Sdk.StockNameType.SecurityName) ?? DisplayCode;
        }

        /// <summary>
        /// The kind of product the contract trades as: an option when the security its symbol stands
        /// for is of an option market, else a future (the classes the trade panels are set to).
        /// </summary>
        public Flight.Base.ProductClass ProductClass
        {
            get
            {
                var security = QuerySupport.ConvertSymbolToSecurity(ToString());
                return !Weldalio.Core.Security.IsNullOrBad(security) && Weldalio.DataModel.Business.MarketTypeExtension.IsOption(security.Market)
                    ? Flight.Base.ProductClass.Option
                    : Flight.Base.ProductClass.Futures;
            }
        }

        /// <summary>The symbol: "EXCHANGE.instrument", or the instrument alone when no exchange is given.</summary>
        public override string ToString()
        {
            return Exchange.Length == 0 ? InstrumentId : Exchange + "." + InstrumentId;
        }

        /// <summary>The variety of the contract: the letters its instrument id begins with ("au" for au1910).</summary>
        public string GetVarietyCode()
        {
            int end = 0;
            while (end < InstrumentId.Length && char.IsLetter(InstrumentId[end])) end++;
            return InstrumentId.Substring(0, end);
        }

        /// <summary>
        /// The variety's name from the variety list (VarietyManager, which the callers load first); the
        /// variety code while the list holds no such variety.
        /// </summary>
        public string GetVarietyChineseName()
        {
            var code = GetVarietyCode();
            return VarietyManager.VarietyInfos.TryGetValue(code, out var info) && !string.IsNullOrEmpty(info.Name) ? info.Name : code;
        }
    }
}

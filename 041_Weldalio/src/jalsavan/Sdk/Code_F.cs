using System;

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
            _exchangeText = dot < 0 ? string.Empty : symbol.Substring(0, dot);
            Exchange = Enum.TryParse(_exchangeText, true, out Flight.Base.Exchange_F exchange) ? exchange : Flight.Base.Exchange_F.None;
            InstrumentId = dot < 0 ? symbol : symbol.Substring(dot + 1);
        }

        private readonly string _exchangeText;

        /// <summary>
        /// The exchange the symbol names before its dot (the member of that name, as the trade
        /// records take it); None when it names none or an unknown one.
        /// </summary>
        public Flight.Base.Exchange_F Exchange { get; }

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
            return _exchangeText.Length == 0 ? InstrumentId : _exchangeText + "." + InstrumentId;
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

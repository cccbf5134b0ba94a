using System.Collections.Generic;
using System.Linq;
using Flight.Base;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.StockNameQuery;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The trading side's view of the quotes: a security's exchange, trading symbol and contract,
    /// and a trading symbol's security. The symbols are the exchange codes of the stock name cache
    /// (an option's contract code, else the security's own code); the exchanges are those of the
    /// futures and option markets below.
    /// </summary>
    public static class QuerySupport
    {
        /// <summary>
        /// The exchange of each futures and option market, futures first (the market a symbol
        /// without an exchange is looked for in, in this order).
        /// </summary>
        private static readonly List<KeyValuePair<Market, Exchange_F>> MarketExchanges = new List<KeyValuePair<Market, Exchange_F>>
        {
            new KeyValuePair<Market, Exchange_F>(Markets.ShangHaiFutures, Exchange_F.SHFE),
            new KeyValuePair<Market, Exchange_F>(Markets.DaLianFutures, Exchange_F.DCE),
            new KeyValuePair<Market, Exchange_F>(Markets.ZhengZhouFutures, Exchange_F.CZCE),
            new KeyValuePair<Market, Exchange_F>(Markets.IndexFuture, Exchange_F.CFFEX),
            new KeyValuePair<Market, Exchange_F>(Markets.ShangHaiGold, Exchange_F.SHGold),
            new KeyValuePair<Market, Exchange_F>(Markets.SHOption, Exchange_F.SHFE),
            new KeyValuePair<Market, Exchange_F>(Markets.DLOption, Exchange_F.DCE),
            new KeyValuePair<Market, Exchange_F>(Markets.DLSOption, Exchange_F.DCE),
            new KeyValuePair<Market, Exchange_F>(Markets.ZZOption, Exchange_F.CZCE),
            new KeyValuePair<Market, Exchange_F>(Markets.ZZSOption, Exchange_F.CZCE),
            new KeyValuePair<Market, Exchange_F>(Markets.IndexOption, Exchange_F.CFFEX),
        };

        /// <summary>
        /// The code the security trades under (the stock name cache's exchange code).
        /// </summary>
        public static string GetExchangeCode(Security security)
        {
            return StockNameCache.instance.QuickGetSecurityExchangeCode(security);
        }

        /// <summary>
        /// The variety an option symbol belongs to: the letters it begins with ("m" for
        /// "m2405-C-3000").
        /// </summary>
        public static string GetTypeByOptionSymbol(string symbol)
        {
            return new Code_F(symbol).GetVarietyCode();
        }

        /// <summary>
        /// The security's contract: its market's exchange (None for a market of no exchange), its
        /// trading symbol, its name from the quotes (the symbol while none is held) and the given
        /// class; null for no security.
        /// </summary>
        public static ContractInfo ConvertSecurityToContractInfo(Security security, ProductClass productClass)
        {
            if (Security.IsNullOrBad(security))
            {
                return null;
            }

            string symbol = GetExchangeCode(security);
            var exchange = MarketExchanges.FirstOrDefault(pair => pair.Key.Equals(security.Market));
            return new ContractInfo
            {
                Exchange = exchange.Key == null ? Exchange_F.None : exchange.Value,
                Symbol = symbol,
                ContractName = StockNameCache.instance.GetStockNameByType(security, StockNameType.SecurityName) ?? symbol,
                ProductClass = productClass
            };
        }

        /// <summary>
        /// The security a trading symbol ("rb2501", or "SHFE.rb2501" with its exchange) stands
        /// for: in the markets of its exchange (all of them when it names none), the first whose
        /// quotes hold a name for it; BadSecurity when none does.
        /// </summary>
        public static Security ConvertSymbolToSecurity(string symbol)
        {
            var codeF = new Code_F(symbol);
            if (string.IsNullOrEmpty(codeF.InstrumentId))
            {
                return Security.BadSecurity;
            }

            foreach (var pair in MarketExchanges)
            {
                if (codeF.Exchange.Length > 0 && pair.Value.ToString() != codeF.Exchange.ToUpperInvariant())
                {
                    continue;
                }

                string code = StockNameCache.instance.QuickGetSecurityRealCode(codeF.InstrumentId, pair.Key);
                var security = new Security(pair.Key, code);
                if (StockNameCache.instance.GetStockNameByType(security, StockNameType.SecurityName) != null)
                {
                    return security;
                }
            }
            return Security.BadSecurity;
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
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
        /// The contracts known from the quotes: the futures and option contracts of the markets
        /// above, as the quote server lists those markets (null until the first
        /// InitTradeContractInfos that finds any).
        /// </summary>
        public static List<ContractInfo> ContractInfosFromQuotes { get; private set; }

        /// <summary>
        /// Loads ContractInfosFromQuotes from the quote server's security list of the futures
        /// markets, and of the option markets too with initAll, with each security's name.
        /// cacheFirst keeps a list that already holds contracts of those classes; isUpdateQuotes
        /// also merges the names into the quote pool (which the lookups above read). Contracts of
        /// a class not asked for are kept. True when the list holds contracts of the asked classes
        /// afterwards.
        /// </summary>
        public static async Task<bool> InitTradeContractInfos(bool initAll, bool cacheFirst, bool isUpdateQuotes)
        {
            var markets = MarketExchanges.Select(pair => pair.Key).Where(market => initAll || !market.IsOption()).ToList();
            var classes = markets.Select(ContractClassOf).Distinct().ToList();
            var held = ContractInfosFromQuotes;
            if (cacheFirst && held != null && classes.All(c => held.Any(contract => contract.ProductClass == c)))
            {
                return true;
            }

            var list = new MarketListReplyData(await NewProtocol.DataCenter.RequestMarketsSecurityListV2Async(markets, 0, 0, QuoteFields.security_name, SortOrder.Ascend));
            if (list.securities == null || list.securities.Count == 0)
            {
                return false;
            }

            var fields = new List<QuoteField> { QuoteFields.security_name };
            var reply = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(list.securities, fields), list.securities, fields);
            var names = list.securities.Select(security =>
            {
                string name = reply.data.TryGetValue(security, out var values) && values.TryGetValue(QuoteFields.security_name, out var value) ? value?.ValueAsString() : null;
                return new KeyValuePair<Security, string>(security, name);
            }).ToList();
            if (isUpdateQuotes)
            {
                foreach (var pair in names.Where(pair => !string.IsNullOrEmpty(pair.Value)))
                {
                    DataPool.MergeDataTable(pair.Key, new Dictionary<QuoteField, object> { { QuoteFields.security_name, pair.Value } });
                }
            }

            var contracts = ContractInfosFromNames(names);
            if (contracts.Count == 0)
            {
                return false;
            }

            var kept = held?.Where(contract => !classes.Contains(contract.ProductClass)) ?? Enumerable.Empty<ContractInfo>();
            ContractInfosFromQuotes = kept.Concat(contracts).ToList();
            return true;
        }

        /// <summary>
        /// The contracts of listed securities with their names: those of the futures and option
        /// markets above, an option under its name (its contract code, as the name cache gives it),
        /// a future under its code; futures are of the Home class, options of the Option class.
        /// </summary>
        public static List<ContractInfo> ContractInfosFromNames(IEnumerable<KeyValuePair<Security, string>> names)
        {
            var contracts = new List<ContractInfo>();
            foreach (var pair in names)
            {
                var security = pair.Key;
                var exchange = MarketExchanges.FirstOrDefault(e => e.Key.Equals(security?.Market));
                if (Security.IsNullOrBad(security) || exchange.Key == null)
                {
                    continue;
                }

                string name = pair.Value == "--" ? null : pair.Value;
                string symbol = security.Market.IsOption() && !string.IsNullOrEmpty(name) ? name : security.Code.ToString();
                contracts.Add(new ContractInfo
                {
                    Exchange = exchange.Value,
                    Symbol = symbol,
                    ContractName = string.IsNullOrEmpty(name) ? symbol : name,
                    ProductClass = ContractClassOf(security.Market)
                });
            }
            return contracts;
        }

        private static ProductClass ContractClassOf(Market market)
        {
            return market.IsOption() ? ProductClass.Option : ProductClass.Home;
        }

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

        /// <summary>Whether the contract is its variety's main contract (as MainContractClass keeps them).</summary>
        public static bool IsMainContract(ContractInfo contract)
        {
            return contract != null && MainContractClass.Getinstance().IsMainContract(ConvertSymbolToSecurity(contract.Symbol));
        }

        /// <summary>
        /// The quotes' market code and security code of a trading symbol (the security
        /// ConvertSymbolToSecurity finds); false, with both empty, when it stands for none.
        /// </summary>
        public static bool GetJALSAVANMarketCode(Code_F code, out string marketCode, out string securityCode)
        {
            var security = ConvertSymbolToSecurity(code?.ToString());
            bool found = !Security.IsNullOrBad(security);
            marketCode = found ? security.Market.ToString() : string.Empty;
            securityCode = found ? security.Code.ToString() : string.Empty;
            return found;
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
                if (codeF.ToString() != codeF.InstrumentId && pair.Value != codeF.Exchange)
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

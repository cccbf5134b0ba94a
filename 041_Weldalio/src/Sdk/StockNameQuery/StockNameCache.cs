using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk.StockNameQuery
{
    /// <summary>
    /// The names and exchange codes of securities, read from the quote data pool that the name
    /// lists (StockNameSqlite) and realtime replies fill. An option trades under its name (the
    /// contract code the list gives, such as "m2405-C-3000"), so its exchange code is that name;
    /// other securities trade under their own code. The codes found are kept, so that the quick
    /// lookups can also map an exchange code back to the security's own code.
    /// </summary>
    public class StockNameCache
    {
        public static StockNameCache instance { get; } = new StockNameCache();

        private readonly ConcurrentDictionary<Security, string> _exchangeCodes = new ConcurrentDictionary<Security, string>();

        /// <summary>
        /// The security's name of the given type, or null when none is held. The pool holds the
        /// security name; the trading code is the exchange code; other name types come from no
        /// reply the program receives, so they are misses that callers fall back from.
        /// </summary>
        public string GetStockNameByType(Security security, StockNameType type)
        {
            if (Security.IsNullOrBad(security))
            {
                return null;
            }

            switch (type)
            {
                case StockNameType.SecurityName:
                case StockNameType.LocalizedChineseAndEnglishName:
                    return GetPoolName(security);
                case StockNameType.TrasactionCode:
                    return GetOptionCodeByKey(security);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The code the security trades under: an option's or OTC fund's name from the pool, else
        /// (and while no name is held) its own code.
        /// </summary>
        public string GetOptionCodeByKey(Security security)
        {
            if (Security.IsNullOrBad(security))
            {
                return string.Empty;
            }

            if (!IsNamedByCode(security))
            {
                return security.Code.ToString();
            }

            var name = GetPoolName(security);
            if (string.IsNullOrEmpty(name))
            {
                return security.Code.ToString();
            }

            _exchangeCodes[security] = name;
            return name;
        }

        /// <summary>
        /// As GetOptionCodeByKey; a name the pool lacks is first asked of the quote server (its
        /// reply fills the pool).
        /// </summary>
        public async Task<string> AsyncGetOptionCodeByKey(Security security)
        {
            if (!Security.IsNullOrBad(security) && IsNamedByCode(security) && string.IsNullOrEmpty(GetPoolName(security)))
            {
                var fields = new List<QuoteField> { QuoteFields.security_name };
                var responses = await NewProtocol.DataCenter.RequestRealtimeV2(security, fields);
                var reply = new RealtimeReplyData(responses, new[] { security }, fields);
                if (reply.data.TryGetValue(security, out var values) && values.TryGetValue(QuoteFields.security_name, out var name) && name != null)
                {
                    DataPool.MergeDataTable(security, new Dictionary<QuoteField, object> { { QuoteFields.security_name, name.ValueAsString() } });
                }
            }

            return GetOptionCodeByKey(security);
        }

        /// <summary>
        /// The exchange code from what is already held, with no request: the pool's name for an
        /// option or OTC fund, else the security's own code.
        /// </summary>
        public string QuickGetSecurityExchangeCode(Security security)
        {
            return GetOptionCodeByKey(security);
        }

        /// <summary>
        /// The security's own code for an exchange code of the market, as found by the lookups so
        /// far; a code not met stands for itself.
        /// </summary>
        public string QuickGetSecurityRealCode(string code, Market market)
        {
            var found = _exchangeCodes.FirstOrDefault(pair => pair.Value == code && pair.Key.Market.Equals(market));
            return found.Key == null ? code : found.Key.Code.ToString();
        }

        /// <summary>
        /// The local search of a key: the securities the pool holds whose code begins with it or whose
        /// name holds it, as a table of MARKET, CODE and NAME rows (the market in its string form).
        /// </summary>
        public Task<DataTable> AsyncQueryByKey(string key)
        {
            return Task.Run(() =>
            {
                var table = new DataTable();
                table.Columns.Add("MARKET", typeof(string));
                table.Columns.Add("CODE", typeof(string));
                table.Columns.Add("NAME", typeof(string));
                foreach (var pair in DataPool.GetDataPool(TradeClass.ExchangeTrade).FindByCodeOrName(key, QuoteFields.security_name))
                {
                    table.Rows.Add(pair.Key.Market.ToString(), pair.Key.Code.ToString(), pair.Value == "--" ? string.Empty : pair.Value);
                }
                return table;
            });
        }

        private static bool IsNamedByCode(Security security)
        {
            return security.Market.IsOption() || security.IsOtcFund();
        }

        private static string GetPoolName(Security security)
        {
            var name = DataPool.GetValue(security, QuoteFields.security_name)?.ValueAsString();
            return string.IsNullOrEmpty(name) || name == "--" ? null : name;
        }
    }
}

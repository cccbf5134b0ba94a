namespace Weldalio.Core.Protocols
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The values of one V1 request, keyed by <see cref="UltiDataFormat"/>, which DataCenterExtension's
    /// V1 requests fill and DataCenter.RequestDataV1Async sends under an <see cref="UltiDataHead"/>.
    /// Its text is the request form LegacyRequestCodec reads: key=value lines.
    /// </summary>
    public class UltiDataSession
    {
        private readonly Dictionary<string, object> _values;

        public UltiDataSession()
            : this(new Dictionary<string, object>())
        {
        }

        public UltiDataSession(Dictionary<string, object> values)
        {
            _values = values ?? new Dictionary<string, object>();
        }

        public IReadOnlyDictionary<string, object> Values => _values;

        /// <summary>
        /// A code list: each market's old id with its codes in brackets, markets joined by ';' (an
        /// empty list of a market asks for the whole market). A start time, when given, goes under
        /// <see cref="UltiDataFormat.DataTag.BEGIN_TIME"/> unless that is set. The list is written
        /// in that one form whatever its format name.
        /// </summary>
        public void AddDate(string key, IEnumerable<Security> securitys, string format = null, long time = 0)
        {
            AddCodeList(key, (securitys ?? Enumerable.Empty<Security>())
                .GroupBy(security => security.Market)
                .Select(group => (group.Key, group.Select(security => security.Code.ToString()))));
            if (time != 0 && !_values.ContainsKey(UltiDataFormat.DataTag.BEGIN_TIME))
            {
                _values[UltiDataFormat.DataTag.BEGIN_TIME] = time.ToString();
            }
        }

        /// <summary>Whole markets, with the codes of each given (none: the whole market).</summary>
        public void AddCodeList(string key, IEnumerable<(Market market, IEnumerable<string> codes)> markets)
        {
            _values[key] = string.Join(";", markets.Select(market =>
                market.market.OldIdOrNewMarket + "(" + string.Join(",", market.codes) + ")"));
        }

        /// <summary>The fields' ids, joined by ','.</summary>
        public void AddDate(string key, IEnumerable<QuoteField> fields)
        {
            _values[key] = string.Join(",", (fields ?? Enumerable.Empty<QuoteField>()).Select(field => field.FieldID));
        }

        /// <summary>A plain value, as its text; the format names no other form.</summary>
        public void AddDate(string key, object value, string format = null)
        {
            _values[key] = value?.ToString() ?? string.Empty;
        }

        /// <summary>The request's text: one key=value line for each value.</summary>
        public string RequestString =>
            string.Join("\n", _values.Select(pair => DataCenterExtension.JoinPair(pair.Key, pair.Value?.ToString())));
    }
}

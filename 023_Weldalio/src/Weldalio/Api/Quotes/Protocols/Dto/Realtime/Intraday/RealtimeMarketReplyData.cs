/*
 * Holds the realtime reply for a request, a map from security to field values, and answers typed
 * lookups on it. IsBad is true while Data is null, and each lookup checks it first, so a reply
 * without data returns NaN, an empty string or false instead of throwing. Merge is how parsers
 * fill the reply. The first non-empty merge adopts the given map, and later merges add securities
 * or overwrite single fields.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.DataModel.Business;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday
{
    class RealtimeMarketReplyData : IRealtimeReplyData
    {
        public IList<IResponseHeader> Headers { get; } = new List<IResponseHeader>();

        public bool IsBad => Data == null;

        public IDictionary<Security, IDictionary<QuoteField, object>> Data { get; set; }

        /// <summary>
        /// The request this reply answers. The realtime parser reads its Fields to decide which
        /// calculated values to add.
        /// </summary>
        public IRealtimeQuoteParameters RequestModel { get; set; }

        public double GetDoubleValue(Security security, Core.Field field)
        {
            if (!IsBad && field is QuoteField qfw
                && Data.TryGetValue(security, out var fdic)
                && fdic.TryGetValue(qfw, out var objValue))
            {
                return objValue.ValueAsDouble();
            }
            return double.NaN;
        }

        /// <summary>
        /// Entries that are not QuoteField are skipped. Missing values become NaN through
        /// GetDoubleValue, which also covers a bad reply.
        /// </summary>
        public Dictionary<T, double> GetDoubleValues<T>(Security security, IReadOnlyCollection<T> fields) where T : Core.Field
        {
            var dValues = new Dictionary<T, double>();
            foreach (var field in fields)
            {
                if (field is QuoteField qfw)
                {
                    dValues[field] = GetDoubleValue(security, qfw);
                }
            }
            return dValues;
        }

        public string GetStringValue(Security security, Core.Field field)
        {
            if (!IsBad && field is QuoteField qfw
                && Data.TryGetValue(security, out var fdic)
                && fdic.TryGetValue(qfw, out var objValue))
            {
                return objValue.ValueAsString();
            }
            return string.Empty;
        }

        public bool IsExists(Security security)
        {
            if (!IsBad)
            {
                return Data.ContainsKey(security);
            }
            return false;
        }

        /// <summary>
        /// Null or empty input leaves Data untouched, so a merge with nothing to add cannot make a
        /// bad reply look good.
        /// </summary>
        public void Merge(IDictionary<Security, IDictionary<QuoteField, object>> mergedData)
        {
            if (mergedData == null || mergedData.Count == 0)
            {
                return;
            }
            if (Data == null)
            {
                // The caller's map itself becomes Data, so later merges write into that same
                // object.
                Data = mergedData;
                return;
            }

            foreach (var one in mergedData)
            {
                // Example: Data {A: {price: 1}} merged with {A: {vol: 5}, B: {price: 2}} keeps A's
                // price and adds A's vol. It stores B's dictionary as given.
                if (!Data.TryGetValue(one.Key, out var orgDict))
                {
                    Data[one.Key] = one.Value;
                }
                else
                {
                    foreach (var valueInfo in one.Value)
                    {
                        orgDict[valueInfo.Key] = valueInfo.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Fails on a bad reply and whenever the stored object is not boxed as exactly T.
        /// </summary>
        public bool TryGetValue<T>(Security security, Core.Field field, out T value) where T : struct
        {
            if (!IsBad && field is QuoteField qfw
                && Data.TryGetValue(security, out var fdic)
                && fdic.TryGetValue(qfw, out var objValue) && objValue is T)
            {
                {
                    value = (T)objValue;
                    return true;
                }
            }
            value = default;
            return false;
        }
    }
}

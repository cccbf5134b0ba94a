/*
 * Holds realtime quote values keyed by security and then by quote field, and answers typed lookups
 * over them. Every reader checks IsBad first, which is true only while Data is null. Each reader
 * then falls back to NaN, an empty string, false or default when the security, field or value is
 * missing. Merge folds later batches into the same instance, so one reply can be built up from
 * several responses before it is read.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Dto;
using System.Linq;
using Weldalio.Core.Interfaces.Reponse;

namespace Api.Quotes.OrdersLevel
{
    internal class RealtimeReplyData : IRealtimeReplyData
    {
        /// <summary>
        /// 是否坏数据
        /// </summary>
        public bool IsBad => Data == null;

        /// <summary>
        /// 市场实时行情
        /// </summary>
        public IDictionary<Security, IDictionary<QuoteField, object>> Data { get; set; }

        #region IResponseData

        private readonly IList<IResponseHeader> _headers = new List<IResponseHeader>();
        public IList<IResponseHeader> Headers => _headers;

        #endregion

        public IRealtimeQuoteParameters RequestModel { get; set; }

        #region IQuerySecurityData

        public double GetDoubleValue(Security security, Field field)
        {
            if (!IsBad)
            {
                // Only QuoteField keys are stored, so any other kind of Field misses and falls
                // through to NaN.
                if (field is QuoteField quoteField && Data.TryGetValue(security, out var dic)
                    && dic.TryGetValue(quoteField, out var valueObj))
                {
                    double value = valueObj.ValueAsDouble();
                    return value;
                }
            }

            return double.NaN;
        }

        public Dictionary<T, double> GetDoubleValues<T>(Security security, IReadOnlyCollection<T> fields) where T : Field
        {
            Dictionary<T, double> result = new Dictionary<T, double>();
            foreach (var field in fields)
            {
                // Fields that are not a QuoteField are skipped, so they are absent from the result
                // rather than mapped to NaN.
                if (field is QuoteField quoteField)
                {
                    result[field] = GetDoubleValue(security, quoteField);
                }
            }

            return result;
        }

        public string GetStringValue(Security security, Field field)
        {
            if (!IsBad)
            {
                if (field is QuoteField quoteField && Data.TryGetValue(security, out var dic)
                    && dic.TryGetValue(quoteField, out var valueObj))
                {
                    string value = valueObj.ValueAsString();
                    return value;
                }
            }

            return string.Empty;
        }

        public bool IsExists(Security security)
        {
            if (!IsBad)
            {
                return Data.ContainsKey(security);
            }
            else
            {
                return false;
            }
        }

        public void Merge(IDictionary<Security, IDictionary<QuoteField, object>> mergedData)
        {
            // A null or empty batch leaves Data untouched, so a reply that is still bad stays bad.
            if (mergedData == null || mergedData.Count == 0)
            {
                return;
            }
            if (Data == null)
            {
                // The first non-empty batch becomes Data itself, so later merges write into that
                // same dictionary instance.
                Data = mergedData;
                return;
            }

            var newSecurities = mergedData.ToArray();
            foreach (var securityData in newSecurities)
            {
                // A security not seen before takes the batch's inner dictionary as it is, without
                // a field-by-field merge.
                if (!Data.TryGetValue(securityData.Key, out var dic))
                {
                    Data[securityData.Key] = securityData.Value;
                }
                else
                {
                    var itemRealtimes = securityData.Value.ToArray();
                    foreach (var itemdata in itemRealtimes)
                    {
                        // Fields are overwritten one by one: an existing {f1:1} merged with {f1:2,
                        // f2:3} becomes {f1:2, f2:3}, and fields absent from the batch are kept.
                        dic[itemdata.Key] = itemdata.Value;
                    }
                }
            }
        }

        public bool TryGetValue<T>(Security security, Field field, out T value) where T : struct
        {
            if (!IsBad && field is QuoteField qf && Data.TryGetValue(security, out var dic)
                   && dic.TryGetValue(qf, out var valueObj))
            {
                // Pattern matching does no numeric conversion, so a stored boxed int with T as
                // double returns false.
                if (valueObj is T trueValue)
                {
                    value = trueValue;
                    return true;
                }
            }

            value = default(T);
            return false;
        }

        #endregion
    }
}

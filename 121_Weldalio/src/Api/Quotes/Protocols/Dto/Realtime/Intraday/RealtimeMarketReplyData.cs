/*
 * Holds realtime quote fields keyed by security and merges incremental updates into them. Merge
 * ignores null or empty input. It adopts the first non-empty map as Data. After that it adds
 * unseen securities and overwrites field values for known ones, so the latest push wins per field.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;

namespace Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday
{
    public class RealtimeMarketReplyData : IRealtimeReplyData
    {
        public bool IsBad => Data == null;

        public IDictionary<Security, IDictionary<QuoteField, object>> Data { get; set; }

        public IRealtimeQuoteParameters RequestModel { get; set; }

        public IList<IResponseHeader> Headers { get; } = new List<IResponseHeader>();

        public void Merge(IDictionary<Security, IDictionary<QuoteField, object>> mergedData)
        {
            if (mergedData == null || mergedData.Count == 0)
            {
                return;
            }

            if (Data == null)
            {
                // The passed map itself becomes Data, so later merges write into the caller's
                // dictionary.
                Data = mergedData;
                return;
            }

            foreach (var kv in mergedData)
            {

                // Example: Data {A:{price:1, vol:5}} merged with {A:{price:2}, B:{price:7}} gives
                // A {price:2, vol:5}, and B is added as given.
                if (!Data.TryGetValue(kv.Key, out var dic))
                {
                    Data[kv.Key] = kv.Value;
                }
                else
                {
                    foreach (var field in kv.Value)
                    {
                        dic[field.Key] = field.Value;
                    }
                }
            }
        }
    }
}

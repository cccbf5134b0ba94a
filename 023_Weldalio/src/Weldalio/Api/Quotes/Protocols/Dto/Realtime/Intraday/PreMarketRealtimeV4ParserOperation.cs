/*
 * Parses a pre-market realtime reply and passes its data node, together with the pre-market data
 * pool and the caller's reply object, to RealtimeRules. Parse returns early on a bad response and
 * does nothing for responses that are not a data slot carrying a GMS binary pack. It reports the
 * pack instead of parsing when the body fails to parse or the status is not OK, and it logs when
 * the data node is missing or null. The file also declares the reply container for trend data.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Rules;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Serialization;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday
{
    public class PreMarketRealtimeV4ParserOperation : IMarketRealtimeParser
    {
        public void Parse(IResponse response, IRealtimeMarketReplyData data)
        {
            if (response.IsBad)
                return;

            if (response is DataResponseSlot slot  &&
             slot.Pack is GmsBinaryPack  gmsBinaryPack)
            {
                // Using var disposes the JsonDocument when this block ends, so the rules code must
                // copy what it needs from the elements before Parse returns.
                using var sv = JsonHelper.Parse(gmsBinaryPack.SourcePack.Body);
                if (sv == null || !sv.IsResponseOK())
                {
                    ResponseHelpser.PrintPackErrorMessage(gmsBinaryPack);
                    return;
                }

                if (sv.RootElement.TryGetProperty(ResponseDefinition.Data, out System.Text.Json.JsonElement element)
                    && element.ValueKind != System.Text.Json.JsonValueKind.Null)
                {
                    RealtimeRules.ParseRealtimeData(DataPool.GetDataPool(TradeClass.PreMarket), element, data);
                }
                else
                {
                    Logger.Error("PreMarketRealtimeV4ParserOperation loss the data element:pack is " + gmsBinaryPack.SourcePack.Body, true);
                }
            }
        }
    }

    /// <summary>
    /// Reply container for trend requests. IsBad depends only on Data being null, and Data starts
    /// as an empty list, so a new instance is not bad until Data is set to null.
    /// </summary>
    public class TrendMarketReplyData : ITrendMarketReplyData
    {
        public IList<IResponseHeader> Headers { get; } = new List<IResponseHeader>();

        public bool IsBad => Data == null;

        public ITrendMarketModel RequestModel { get; set; }

        public IList<Dictionary<Field, FieldValue>> Data { get; set; } = new List<Dictionary<Field, FieldValue>>();

        /// <summary>
        /// Get-only and created empty; nothing in this class keeps it in step with Data.
        /// </summary>
        public IDictionary<FieldValue, IDictionary<Field, FieldValue>> TimeToDictionary { get; } = new Dictionary<FieldValue, IDictionary<Field, FieldValue>>();

        public IDictionary<Field, FieldValue> dataEx { get; set; } = new  Dictionary<Field, FieldValue>();

        public Security Security { get; set; }
    }
}

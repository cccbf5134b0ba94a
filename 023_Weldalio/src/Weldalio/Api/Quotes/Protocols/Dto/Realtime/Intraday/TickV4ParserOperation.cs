/*
 * Parses a V4 tick response into a TickMarketReplyData that holds one security's rows. Parse
 * accepts only a DataResponseSlot carrying a GmsBinaryPack. It reads the JSON body and checks the
 * response status and the data node, then walks quote_data and hands each entry to
 * CommonParseHelper with CreateReplyData as the factory. The first entry that yields a reply
 * replaces the caller's data through the ref parameter, and later entries are not read. Each
 * failure path logs and returns with data unchanged.
 */
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday
{
    internal class TickMarketReplyData : ITickMarketReplyData
    {
        public IList<IResponseHeader> Headers { get; } = new List<IResponseHeader>();

        /// <summary>
        /// Pre-sizes the row list and the time map to count. DataEx starts empty.
        /// </summary>
        internal TickMarketReplyData(Security security, int count)
        {
            TimeToDictionary = new Dictionary<DateTime, IDictionary<QuoteField, object>>(count);
            Data = new List<IDictionary<QuoteField, object>>(count);
            DataEx = new Dictionary<QuoteField, object>();
            Headers = new List<IResponseHeader>();
            Security = security;
        }
        /// <summary>
        /// Always false after construction, because the constructor sets Data and the property has
        /// no setter.
        /// </summary>
        public bool IsBad => Data == null;

        public IDictionary<DateTime, IDictionary<QuoteField, object>> TimeToDictionary { get; }

        public IList<IDictionary<QuoteField, object>> Data { get; }

        public IDictionary<QuoteField, object> DataEx { get; } 

        public ITickQuoteParameter RequestModel { get; set; }

        public Security Security { get; set; }
    }
}

namespace Weldalio.Api.Quotes.Protocols.Dto.Tick
{
    internal class TickV4ParserOperation : ITickParser
    {
        public void Parse(ITickQuoteParameter parameter, IResponse response, ref ITickMarketReplyData data)
        {
            if (response is DataResponseSlot dataResponseSlot && dataResponseSlot.Pack is GmsBinaryPack gmsPack)
            {
                // Elements read from doc stay valid only until it is disposed when Parse returns.
                using var doc = JsonHelper.Parse(gmsPack.SourcePack.Body);
                // A null document and a non-OK status share one error path, which prints the pack
                // together with the request parameters.
                if (doc == null || !doc.IsResponseOK())
                {
                    ResponseHelpser.PrintPackErrorMessage(gmsPack, "tick request", parameter);
                    return;
                }

                // An absent data node and an explicit null are both logged.
                if (!doc.RootElement.TryGetProperty(ResponseDefinition.Data, out var datareponse) || datareponse.ValueKind == JsonValueKind.Null)
                {
                    Logger.Error("TickV4ParserOperation.Parse Error! the pack is less the data node!", true);
                    return;
                }
                // A quote_data node that is missing or not an array is logged with the whole body.
                if (datareponse.TryGetProperty(ResponseDefinition.QuoteData, out var quoteData) && quoteData.ValueKind == JsonValueKind.Array)
                {
                    foreach (var info in quoteData.EnumerateArray())
                    {
                        // data is assigned only when an entry parses, so otherwise it keeps its
                        // input.
                        var parsed = CommonParseHelper.ParseTimeTableV4Data(info, CreateReplyData);
                        if (parsed != null)
                        {
                            data = parsed;
                            break;
                        }
                    }
                }
                else
                {
                    Logger.Error($"TickV4ParserOperation loss the 'quote_data' element:pack is {gmsPack.SourcePack.Body}", true);
                }
            }
        }

        /// <summary>
        /// Passed to the parse helper as the way to build a reply for a security and a row count.
        /// </summary>
        public ITickMarketReplyData CreateReplyData(Security security, int count)
        {
            return new TickMarketReplyData(security, count);
        }
    }
}

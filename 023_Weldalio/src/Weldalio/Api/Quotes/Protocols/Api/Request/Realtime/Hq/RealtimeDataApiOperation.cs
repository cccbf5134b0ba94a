/*
 * Parses realtime quote replies into a map from each security to its field values and merges that
 * map into the reply data. RealtimeDataApiOperation reads a successful data-API message whose rows
 * pair a code with values laid out by the index list. RealtimeResponseParser merges quotes already
 * built in a RealtimeQuoteResponse and passes any other response to a V2 intraday parser.
 */
using App.Text;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Hq
{
    public class RealtimeDataApiOperation : IRealtimeDataApiParserOperation
    {
        public void Parse(IResponse response, IRealtimeReplyData data)
        {
            var result = new Dictionary<Security, IDictionary<QuoteField, object>>();
            // Any other response type, a non-successful error code or missing data leaves result
            // empty, and Merge is still called with it.
            if (response is DataApiResponseMessage message && message.DataApiResponse?.Data?.Data != null && message.DataApiResponse.ErrorCode == BussinessResponseCode.Successful)
            {
                var indexIds = message.DataApiResponse.Data.Indexes?.Select((g) => g.IndexId).ToList();
                var datas = message.DataApiResponse.Data.Data;
                foreach (var rowData in datas)
                {
                    // Rows whose code does not split into exactly two parts are skipped, and the
                    // two parts become the Security arguments. A repeated security overwrites the
                    // earlier row.
                    var codes = rowData.Code.Split(new[] { StringTable.Text44() }, StringSplitOptions.None);
                    if (codes.Length == 2)
                    {
                        var security = new Security(codes[0], codes[1]);

                        var dictionary = new Dictionary<QuoteField, object>();
                        // Values are matched to indexes by position, stopping at the shorter of
                        // the two lists. A null index list or null row data adds no fields, and
                        // unknown index ids are skipped.
                        for (int i = 0; indexIds != null && i < indexIds.Count && i < rowData.Data?.Count; i++)
                        {
                            var quoteField = DataModelConstants.GetDataApiFieldByIndexId(indexIds[i]);
                            if (quoteField == null || quoteField.IsBad) continue;
                            dictionary[quoteField] = rowData.Data[i].Value;
                        }
                        result[security] = dictionary;
                    }
                }
            }
            data.Merge(result);
        }
    }
}


namespace App.Parsing
{
    internal class RealtimeResponseParser : IRealtimeParser
    {
        private IRealtimeParser _nextParser = new Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday.RealtimeV2ParserOperation();
        public void Parse(IResponse response, IRealtimeReplyData result)
        {
            if (response is RealtimeQuoteResponse rsp)
            {
                result.Merge(rsp.GetQuotes());
            }
            else _nextParser.Parse(response, result);
        }
    }
}

/*
 * Splits a realtime quote request into the part that can be sent and the parts that cannot, and
 * reads HTTP response bodies with optional gzip decompression. GetRealtimeParams lets
 * caller-supplied delegates divide the securities and fields into supported and other lists. It
 * then fills a ParamsTable, whose RequstModels come from createRequests and whose UnRequstModels
 * hold the leftover combinations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using App.Dispatchers;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
namespace Api.Quotes.OrdersLevel;

internal static class QuoteParamsHelper
{
    internal static IParamsTable<IRealtimeQuoteParameters> GetRealtimeParams(
        IRealtimeQuoteParameters parameters,
        Func<IReadOnlyCollection<Security>, SecurityLists> splitSecurities,
        Func<IReadOnlyCollection<QuoteField>, QuoteFieldLists> splitFields,
        Func<IReadOnlyCollection<Security>, IReadOnlyCollection<QuoteField>, List<IRealtimeQuoteParameters>> createRequests)
    {
        var table = new ParamsTable<IRealtimeQuoteParameters>();
        var securityLists = splitSecurities(parameters.Securities);
        var fieldLists = splitFields(parameters.Fields);
        // Something is requested only when both supported lists are non-empty. Otherwise the whole
        // original request goes unrequested.
        if (securityLists.Securities.Any() && fieldLists.QuoteFields.Any())
        {
            if (securityLists.OtherSecurities.Any())
            {
                table.UnRequstModels.Add(new RealtimeQuoteParameters()
                {
                    Securities = securityLists.OtherSecurities,
                    Fields = parameters.Fields
                });
            }
            // Take securities A and B with B unsupported, and fields f1 and f2 with f2
            // unsupported. The unrequested entries are {B; f1,f2} and {A; f2}, and createRequests
            // gets {A; f1}, so each security-field pair lands in exactly one place.
            if (fieldLists.OtherQuoteFields.Any())
            {
                table.UnRequstModels.Add(new RealtimeQuoteParameters()
                {
                    Securities = securityLists.Securities,
                    Fields = fieldLists.OtherQuoteFields
                });
            }
            // A null createRequests, or a null result from it, leaves RequstModels empty.
            var requests = createRequests?.Invoke(securityLists.Securities, fieldLists.QuoteFields);
            requests?.ForEach(model => table.RequstModels.Add(model));
        }
        else
        {
            table.UnRequstModels.Add(parameters);
        }
        return table;
    }

    internal static async Task<string> ReadContentAsync(HttpResponseMessage response)
    {
        // Gzip is detected only from the Content-Encoding header. Other bodies go through
        // ReadAsStringAsync, which applies the declared charset.
        if (response.Content.Headers.ContentEncoding.Contains("gzip"))
        {
            using var stream = await response.Content.ReadAsStreamAsync();
            using var gzip = new GZipStream(stream, CompressionMode.Decompress);
            using var streamReader = new StreamReader(gzip);
            return await streamReader.ReadToEndAsync();
        }
        else return await response.Content.ReadAsStringAsync();
    }
}

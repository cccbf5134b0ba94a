/*
 * Helpers shared by protocol dispatchers. One splits a realtime quote request into the part a
 * protocol can serve and the leftovers that must go elsewhere. The other reads an HTTP reply body,
 * decompressing it when it is tagged gzip.
 */
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Common;

internal static class ProtocolCommon
{
    /// <summary>
    /// Example: with securities A, B and C, where C is unsupported, and fields F1 and F2, where F2
    /// is unsupported, the unrequested models become C×{F1,F2} and {A,B}×F2. The request models are
    /// built from {A,B}×F1, so each security and field pair lands in exactly one place.
    /// </summary>
    internal static IParamsTable<IRealtimeQuoteParameters> CreateRealtimeRequestParams(IRealtimeQuoteParameters dataModel, Func<IReadOnlyCollection<Security>, SecuritiesParam> securitiesRules, Func<IReadOnlyCollection<QuoteField>, QuoteFieldsParam> fieldsRules, Func<IReadOnlyCollection<Security>, IReadOnlyCollection<QuoteField>, List<IRealtimeQuoteParameters>> CreateModels)
    {
        var requestParam = new DivideParamsTable<IRealtimeQuoteParameters>();
        var securityParam = securitiesRules(dataModel.Securities);
        var fieldParam = fieldsRules(dataModel.Fields);
        // If either side has nothing supported, the original model is passed on whole and no
        // request model is built.
        if (!securityParam.SupportedSecurities.Any() || !fieldParam.SupportedFields.Any())
        {
            requestParam.UnRequstModels.Add(dataModel);
            return requestParam;
        }
        if (securityParam.UnSupportedSecurities.Any())
        {
            requestParam.UnRequstModels.Add(new RealtimeQuoteParameters { Securities = securityParam.UnSupportedSecurities, Fields = dataModel.Fields });
        }

        if (fieldParam.UnSupportedFields.Any())
        {
            requestParam.UnRequstModels.Add(new RealtimeQuoteParameters { Securities = securityParam.SupportedSecurities, Fields = fieldParam.UnSupportedFields });
        }
        // When CreateModels is null, only the leftovers are returned and RequstModels stays empty.
        var requestModels = CreateModels?.Invoke(securityParam.SupportedSecurities, fieldParam.SupportedFields);
        requestModels?.ForEach(s =>
        {
            requestParam.RequstModels.Add(s);
        });

        return requestParam;
    }
    internal static async Task<string> GetHttpResponseString(HttpResponseMessage reply)
    {
        // Only the Content-Encoding header decides this, so a body that is not tagged gzip is read
        // as a plain string.
        if (reply.Content.Headers.ContentEncoding.Contains("gzip"))
        {
            using System.IO.Stream stream = await reply.Content.ReadAsStreamAsync();
            using GZipStream gzipStream = new GZipStream(stream, CompressionMode.Decompress);
            using StreamReader reader = new StreamReader(gzipStream);
            return await reader.ReadToEndAsync();
        }

        return await reply.Content.ReadAsStringAsync();
    }
}

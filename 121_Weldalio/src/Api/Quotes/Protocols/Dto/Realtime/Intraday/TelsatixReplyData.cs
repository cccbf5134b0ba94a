/*
 * Reply container for a Telsatix query: per-security value maps, the sorted security order, a
 * total count, and metadata keyed by id. StatusCode reads the first trace info of the first header
 * and returns its code only when that info is an HttpStatisticTraceInfo.
 */
using System.Net;
using Weldalio.Core;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;

namespace Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;

public class TelsatixReplyData : ITelsatixReplyData
{
    public bool IsBad => Data == null;

    public IDictionary<Security, IDictionary<string, object>> Data { get; set; }
    public HttpStatusCode StatusCode
    {
        get
        {
            if (Headers is { Count: > 0 })
            {

                if (Headers.FirstOrDefault()?.Infos?.FirstOrDefault() is HttpStatisticTraceInfo traceInfo)
                {
                    return traceInfo.StatusCode;
                }
            }

            // NotFound also covers an empty header list and a first header without a matching
            // trace info.
            return HttpStatusCode.NotFound;
        }
    }


    public int Count { get; set; }
    public IList<Security> SortedSecurities { get; set; }
    public IDictionary<string, ITelsatixMetaData> MetaDataInfos { get; set; }= new Dictionary<string, ITelsatixMetaData>();
    public  IList<IResponseHeader> Headers { get; }= new List<IResponseHeader>();

}

/*
 * Carries a Telsatix realtime reply: values keyed by security and then by string field name,
 * metadata per name, a sorted security list with a count, and the response headers. IsBad is true
 * only while Data is null.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.ELK;
using Weldalio.Core.Interfaces.Interface.Reponse;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday
{
    public class TelsatixReplyData : ITelsatixReplyData
    {
        /// <summary>
        /// 是否坏数据
        /// </summary>
        public bool IsBad => Data == null;

        /// <summary>
        /// 市场实时行情
        /// </summary>
        public IDictionary<Security, IDictionary<string, object>> Data { get; set; }

        public IDictionary<string, ITelsatixMetaData> MetaDataInfos { get; set; } = new Dictionary<string, ITelsatixMetaData>();

        #region IResponseData

        private readonly IList<IResponseHeader> _headers = new List<IResponseHeader>();
        public IList<IResponseHeader> Headers => _headers;

        /// <inheritdoc />
        public System.Net.HttpStatusCode StatusCode
        {
            get
            {
                if (Headers != null && Headers.Count > 0)
                {
                    // Only the first info of the first header is consulted; if there are no
                    // headers, or that info is not an HttpStatisticTraceInfo, the status is
                    // reported as NotFound.
                    var resultInfo = Headers.FirstOrDefault()?.Infos?.FirstOrDefault();
                    if (resultInfo is Core.DataModel.Statistic.HttpStatisticTraceInfo httpTraceInfo
                        && httpTraceInfo != null)
                    {
                        return httpTraceInfo.StatusCode;
                    }
                }

                return HttpStatusCode.NotFound;
            }
        }
        #endregion

        #region IRealtimeDTO

        /// <inheritdoc />
        public int Count { get; set; }

        /// <inheritdoc />
        public IList<Security> SortedSecurities { get; set; }

        #endregion

    }
}

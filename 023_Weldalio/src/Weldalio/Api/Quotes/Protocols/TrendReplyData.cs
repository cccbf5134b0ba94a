/*
 * Reply holder for trend data. It keeps ordered rows of field values, a lookup from time to row,
 * extended data and response headers, along with the request model and the security.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols
{
    internal class TrendReplyData : ITrendReplyData
    {
        public IList<IResponseHeader> Headers { get; } = new List<IResponseHeader>();

        /// <summary>
        /// Count presizes both the time lookup and the row list. Headers is assigned here again,
        /// replacing the list created by its initializer.
        /// </summary>
        internal TrendReplyData(Security security, int count)
        {
            TimeToDictionary = new Dictionary<DateTime, IDictionary<QuoteField, object>>(count);
            Data = new List<IDictionary<QuoteField, object>>(count);
            DataEx = new Dictionary<QuoteField, object>();
            Headers = new List<IResponseHeader>();
            Security = security;
        }

        /// <summary>
        /// This constructor leaves Data, TimeToDictionary, DataEx and Security null. A null Data
        /// makes IsBad true, so an instance built this way is a reply without data.
        /// </summary>
        internal TrendReplyData()
        {
        }

        public bool IsBad => Data == null;

        /// <summary>
        /// 根据时间查询数据结果
        /// </summary>
        public IDictionary<DateTime, IDictionary<QuoteField, object>> TimeToDictionary { get; }

        /// <summary>
        /// 请求返回的数据
        /// </summary>
        public IList<IDictionary<QuoteField, object>> Data { get; }

        /// <summary>
        /// 请求返回的扩展数据
        /// </summary>
        public IDictionary<QuoteField, object> DataEx { get; }

        public ITrendQuotePamameters RequestModel { get; set; }

        public Security Security { get; }
    }

}

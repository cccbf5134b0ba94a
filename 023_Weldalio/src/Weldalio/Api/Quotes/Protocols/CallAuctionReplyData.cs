/*
 * Reply holder for call auction data: rows of field-value dictionaries, extended data keyed by
 * quote field, response headers and error details. IsEmpty depends only on the row list. IsBad is
 * always false, so ErrorMsg and ErrorCode are the only members that describe an error.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Api.Quotes.Protocols
{
    internal class CallAuctionReplyData : ICallAuctionReplyData
    {
        /// <summary>
        /// 请求返回的数据
        /// </summary>
        public List<Dictionary<Field, object>> ListDictionary { get; set; } = new List<Dictionary<Field, object>>();

        /// <summary>
        /// 请求返回的扩展数据
        /// </summary>
        public IDictionary<QuoteField, object> DataEx { get; set; } = new Dictionary<QuoteField, object>();

        public IList<IResponseHeader> Headers { get; } = new List<IResponseHeader>();

        public string ErrorMsg { get; set; } = string.Empty;


        /// <summary>
        /// 是否是空数据
        /// </summary>
        public bool IsEmpty => ListDictionary.Count == 0;
        public bool IsBad => false;

        /// <summary>
        /// 证券
        /// </summary>
        public Security Security { get; }

        public CallAuctionReplyData(Security security)
        {
            Security = security;
        }
        /// <summary>
        /// This constructor leaves Security null.
        /// </summary>
        public CallAuctionReplyData()
        {
        }

        public BussinessResponseCode ErrorCode { get; set; }
    }
}

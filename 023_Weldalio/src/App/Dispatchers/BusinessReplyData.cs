/*
 * Holds one business reply: field-value rows in ListDictionary, a quote-field map in DataEx,
 * response headers, the security the reply belongs to, and an error code and message. Every
 * collection starts empty, and ErrorMsg starts as an empty string. IsEmpty looks only at the rows,
 * and IsBad returns false whatever ErrorCode holds.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Dto;
using System.Collections.Generic;
using System.Diagnostics;

namespace App.Dispatchers
{
    internal class BusinessReplyData : IBusinessResponse, ICallAuctionReplyData
    {
        public BusinessReplyData(Security security)
        {
            this.security = security;
        }

        /// <summary>
        /// Leaves Security null, so a caller that reads it must handle a reply built without a
        /// security.
        /// </summary>
        public BusinessReplyData()
        { }

        /// <summary>
        /// DataEx and Headers are not counted, so a reply that has only DataEx entries still
        /// reports empty.
        /// </summary>
        public bool IsEmpty => ListDictionary.Count == 0;

        public bool IsBad => false;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Dictionary<Field, object>> listDictionary = new List<Dictionary<Field, object>>();

        /// <summary>
        /// IsEmpty reads Count on this list, so the setter must not be given null.
        /// </summary>
        public List<Dictionary<Field, object>> ListDictionary { get => listDictionary; set => listDictionary=value; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IDictionary<QuoteField, object> data = new Dictionary<QuoteField, object>();

        public IDictionary<QuoteField, object> DataEx { get => data; set => data=value; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IList<IResponseHeader> headers = new List<IResponseHeader>();

        public IList<IResponseHeader> Headers => headers;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Security security;

        public Security Security => security;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BussinessResponseCode errorCode;

        /// <summary>
        /// 错误码
        /// </summary>
        public BussinessResponseCode ErrorCode { get => errorCode; set => errorCode=value; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string errorMsg = string.Empty;

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg { get => errorMsg; set => errorMsg=value; }
    }
}

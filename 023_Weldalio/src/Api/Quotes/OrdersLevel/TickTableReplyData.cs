/*
 * Holds the reply to a tick quote request for one security: rows of field-to-value dictionaries,
 * both keyed by time and kept as a list, plus extra fields and response headers. The constructor
 * only creates the empty containers, so callers fill them in place through the getters. The
 * request parameter is kept through the get/set pair.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;

namespace Api.Quotes.OrdersLevel
{
    class TickTableReplyData : ITickMarketReplyData
    {
        #region Fields
        
        private readonly IDictionary<DateTime, IDictionary<QuoteField, object>> _dic2data;
        
        private readonly IList<IDictionary<QuoteField, object>> _data_list;
        
        private readonly IDictionary<QuoteField, object> _outData;
        
        private readonly IList<IResponseHeader> _headers2 = new List<IResponseHeader>();
        
        #endregion

        #region Constructor

        
        internal TickTableReplyData(Security security, int length)
        {

            // Length is only an initial capacity, not a row count; a negative length makes this
            // constructor throw ArgumentOutOfRangeException.
            _dic2data = new Dictionary<DateTime, IDictionary<QuoteField, object>>(length);

            _data_list = new List<IDictionary<QuoteField, object>>(length);
            _outData = new Dictionary<QuoteField, object>();
            _headers2 = new List<IResponseHeader>();
            Security = security;
        }

        #endregion
        #region ITickMarketReplyData Members
        /// <summary>
        /// 是否是坏数据
        /// </summary>
        public bool IsBad => Data == null;

        /// <summary>
        /// 时间 --> 数据
        /// </summary>
        public IDictionary<DateTime, IDictionary<QuoteField, object>> TimeToDictionary => _dic2data;

        /// <summary>
        /// 数据列表
        /// </summary>
        public IList<IDictionary<QuoteField, object>> Data => _data_list;

        /// <summary>
        /// 额外数据返回
        /// </summary>
        public IDictionary<QuoteField, object> DataEx => _outData;

        /// <summary>
        /// 返回头
        /// </summary>
        public IList<IResponseHeader> Headers => _headers2;

        /// <summary>
        /// Stays null until SetTickParameter is called.
        /// </summary>
        ITickQuoteParameter _requestModel2;


        public ITickQuoteParameter GetTickParameter() => _requestModel2;

        public void SetTickParameter(ITickQuoteParameter value) => _requestModel2 = value;

        #endregion

        #region ISupportSecurity Members

        Security _security;

        public Security Security { get => _security; set => _security = value; }

        #endregion
    }
}

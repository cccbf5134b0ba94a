/*
 * Holds a candle reply for one security: a list of per-bar field dictionaries, a time-keyed index
 * of bars, extra fields and response headers.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle
{
    class CandleMarketReplyData : ICandleReplyData
    {
        //客户端查询时请求的证券代码
        internal CandleMarketReplyData(Security security, int count)
        {
            Security = security;

            // count only pre-sizes the list and the time index; it does not limit how many bars
            // can be added.
            Data = new List<IDictionary<QuoteField, object>>(count);
            TimeToDictionary = new Dictionary<DateTime, IDictionary<QuoteField, object>>(count);
            DataEx = new Dictionary<QuoteField, object>();
            Headers = new List<IResponseHeader>();
        }

        public bool IsBad
        {
            // Reports bad only once Data has been set to null, since the constructor always
            // creates it.
            get { return Data == null; }
        }

        public IDictionary<DateTime, IDictionary<QuoteField, object>> TimeToDictionary { get; }


        public IList<IDictionary<QuoteField, object>> Data { get; set; }

        public IDictionary<QuoteField, object> DataEx { get; }

        public IList<IResponseHeader> Headers { get; }

        public ICandleQuoteParameters RequestModel { get; set; }

        public Security Security { get; }
    }
}

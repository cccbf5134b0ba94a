/*
 * Holds the reply to a trend request for one security: headers, rows of field values, a time-keyed
 * lookup and one extra field map. The internal constructor sizes the row list and the time map by
 * the expected count. The parameterless one leaves them null, so IsBad reports true.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using System;
using System.Collections.Generic;


namespace Weldalio.Api.Quotes.Protocols
{
    class TrendReplyData : ITrendReplyData
    {
        public bool IsBad => Data == null;

        public IList<IResponseHeader> Headers { get; } = new List<IResponseHeader>();

        public IDictionary<DateTime, IDictionary<QuoteField, object>> TimeToDictionary { get; private set; }
        public IList<IDictionary<QuoteField, object>> Data { get; private set; }

        public IDictionary<QuoteField, object> DataEx { get; private set; }

        public ITrendQuotePamameters RequestModel { get; set; }
        public Security Security { get; private set; }

        internal TrendReplyData(Security security, int count)
        {
            TimeToDictionary = new Dictionary<DateTime, IDictionary<QuoteField, object>>(count);
            Data = new List<IDictionary<QuoteField, object>>(count);
            DataEx = new Dictionary<QuoteField, object>();
            // Reassigning Headers here is redundant with its initializer; either way both
            // constructors start with an empty header list.
            Headers = new List<IResponseHeader>();
            Security = security;
        }

        internal TrendReplyData()
        {
        }
    }
}

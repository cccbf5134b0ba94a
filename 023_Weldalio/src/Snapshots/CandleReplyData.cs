/*
 * Holds one candle reply: the rows in Data, the same rows indexed by time in TimeToDictionary,
 * extra fields, response headers, and quote parameters that are set after construction. The count
 * argument only presizes Data and the time index.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;

namespace Snapshots
{
    internal class CandleReplyData : ICandleReplyData, ITimeTableReplyData, IReplyData
    {
        private readonly IDictionary<DateTime, IDictionary<QuoteField, object>> _timeToDictionary;
        private readonly IDictionary<QuoteField, object> _dataEx;
        private readonly IList<IResponseHeader> _headers;
        private readonly Security _security;
        /// <summary>
        /// Not readonly, and null until SetQuoteParameters is called.
        /// </summary>
        private ICandleQuoteParameters _quoteParameters;

        internal CandleReplyData(Security security, int count)
        {
            _security = security;
            Data = new List<IDictionary<QuoteField, object>>(count);
            _timeToDictionary = new Dictionary<DateTime, IDictionary<QuoteField, object>>(count);
            _dataEx = new Dictionary<QuoteField, object>();
            _headers = new List<IResponseHeader>();
        }

        /// <summary>
        /// A reply counts as bad only when Data has been set to null through its public setter, so
        /// a new instance is never bad.
        /// </summary>
        public bool IsBad => Data == null;

        public IDictionary<DateTime, IDictionary<QuoteField, object>> TimeToDictionary => _timeToDictionary;

        public IList<IDictionary<QuoteField, object>> Data { get; set; }

        public IDictionary<QuoteField, object> DataEx => _dataEx;

        public IList<IResponseHeader> Headers => _headers;

        public ICandleQuoteParameters GetQuoteParameters() => _quoteParameters;

        public void SetQuoteParameters(ICandleQuoteParameters parameters) => _quoteParameters = parameters;

        public Security Security => _security;
    }
}

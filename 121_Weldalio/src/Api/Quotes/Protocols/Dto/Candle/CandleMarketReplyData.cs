/*
 * Result container for a candle query on one security. The constructor presizes Data and
 * TimeToDictionary to the expected count and creates empty DataEx and Headers. Because Data is
 * get-only and set there, IsBad is false for any constructed instance.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle;

class CandleMarketReplyData : ICandleReplyData
{
    public bool IsBad => Data == null;

    public IDictionary<DateTime, IDictionary<QuoteField, object>> TimeToDictionary { get; }

    public IList<IDictionary<QuoteField, object>> Data { get; }

    public IDictionary<QuoteField, object> DataEx { get; }

    public IList<IResponseHeader> Headers { get; }

    public ICandleQuoteParameters RequestModel { get; set; }

    public Security Security { get; }

    /// <summary>
    /// count is only a capacity hint; the collections start empty. A negative count makes the List
    /// and Dictionary constructors throw ArgumentOutOfRangeException.
    /// </summary>
    internal CandleMarketReplyData(Security security,int count)
    {
        Security = security;
        Data = new List<IDictionary<QuoteField, object>>(count);
        TimeToDictionary = new Dictionary<DateTime, IDictionary<QuoteField, object>>(count);
        DataEx = new Dictionary<QuoteField, object>();
        Headers = new List<IResponseHeader>();
    }
}

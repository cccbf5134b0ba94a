/*
 * Result container for a tick query on one security. It holds rows in Data, a time-keyed lookup,
 * extra values, the request model and headers. Because Data is get-only and set in the
 * constructor, IsBad is false for any constructed instance.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;

class TickMarketReplyData : ITickMarketReplyData
{
    public bool IsBad => Data == null;

    public IDictionary<DateTime, IDictionary<QuoteField, object>> TimeToDictionary { get; }

    public IList<IDictionary<QuoteField, object>> Data { get; }

    public IDictionary<QuoteField, object> DataEx { get; }

    public ITickQuoteParameter RequestModel { get; set; }

    public Security Security { get; set; }

    public IList<IResponseHeader> Headers { get; } = new List<IResponseHeader>();

    /// <summary>
    /// count presizes Data and TimeToDictionary only; a negative count makes those constructors
    /// throw ArgumentOutOfRangeException.
    /// </summary>
    internal TickMarketReplyData(Security security, int count)
    {
        TimeToDictionary = new Dictionary<DateTime, IDictionary<QuoteField, object>>(count);
        Data             = new List<IDictionary<QuoteField, object>>(count);
        DataEx           = new Dictionary<QuoteField, object>();
        Headers          = new List<IResponseHeader>();
        
        Security = security;
    }
}

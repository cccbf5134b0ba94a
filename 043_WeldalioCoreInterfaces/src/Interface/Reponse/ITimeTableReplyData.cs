using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// Reply made of time rows (trend, tick, candle): the rows, their index by time and the summary values.
    /// </summary>
    public interface ITimeTableReplyData : IReplyData
    {
        IDictionary<DateTime, IDictionary<QuoteField, object>> TimeToDictionary { get; }

        IList<IDictionary<QuoteField, object>> Data { get; }

        IDictionary<QuoteField, object> DataEx { get; }

        Security Security { get; }
    }
}

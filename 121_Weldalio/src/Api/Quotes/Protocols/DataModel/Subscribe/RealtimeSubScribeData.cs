/*
 * Maps each security to a field-to-value dictionary of real-time values; the outer dictionary
 * starts empty.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;

internal class RealtimeSubScribeData : IRealtimeSubScribeData
{
    public IDictionary<Security, IDictionary<QuoteField, object>> Data { get; set; } = new Dictionary<Security, IDictionary<QuoteField, object>>();
}

/*
 * Holds tick quote inputs: securities, fields and a time range.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Tick;

internal class TickSubscribeModel : ITickQuoteParameter
{
    /// <summary>
    /// This setter is write-only; setting one security replaces Securities with a new one-element
    /// list.
    /// </summary>
    public Security Security { set => Securities = new List<Security>{ value }; }
    public IReadOnlyCollection<Security> Securities { get; set; }
    public IReadOnlyCollection<QuoteField> Fields { get; set; }
    public IBaseTimeRange TimeRange { get; set; }
}

/*
 * Carries the securities, fields, period, adjustment flag and time range for a candle quote query.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Candle;

internal class CandleQuoteParameters : ICandleQuoteParameters
{
    /// <summary>
    /// This setter is write-only. Assigning one security replaces Securities with a new one-element
    /// list and discards any earlier list.
    /// </summary>
    public Security Security
    {
        set => Securities = new List<Security> { value };
    }


    public IReadOnlyCollection<Security> Securities { get; set; }

    public IReadOnlyCollection<QuoteField> Fields { get; set; }

    public Period TimePeriod { get; set; }

    public RightStatus AdjustTtype { get; set; }

    public IBaseTimeRange TimeRange { get; set; }

    /// <summary>
    /// Only security, fields and range are set here. TimePeriod and AdjustTtype keep their defaults
    /// until they are assigned.
    /// </summary>
    public CandleQuoteParameters(Core.Security security, IReadOnlyCollection<Core.QuoteField> fields, IBaseTimeRange baseTimeRange)
    {
        Security = security;
        Fields = fields;
        TimeRange = baseTimeRange;
    }

    public CandleQuoteParameters() { }
}

/*
 * Holds the request parameters for a candle quote: the securities, fields, bar period, adjustment
 * settings and time range. The three-argument constructor fills securities, fields and range. The
 * parameterless one leaves every property unset for callers to assign.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Candle
{
    class CandleQuoteParameters : ICandleQuoteParameters
    {
        public CandleQuoteParameters(Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange baseTimeRange)
        {
            Security = security;
            Fields = fields;
            TimeRange = baseTimeRange;
        }

        public CandleQuoteParameters()
        {

        }


        /// <summary>
        /// Write-only. Assigning a security replaces Securities with a new one-element list, so the
        /// constructor's security can be read back only through Securities.
        /// </summary>
        public Security Security { set => Securities = new List<Security> { value }; }

        public IReadOnlyCollection<Security> Securities { get; set; }
        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        public Period TimePeriod { get; set; }


        public RightStatus AdjustTtype { get; set; }
        public bool IsExcludeAdjustVolume { get; set; }
        public IBaseTimeRange TimeRange { get; set; }
    }
}

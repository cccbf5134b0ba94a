using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Candle request: securities, fields, period, adjustment and time range.
    /// </summary>
    public interface ICandleQuoteParameters : ISerializer, ISecuritiesHolder, IFieldsHolder, ITimeRangeHolder, IPeriodHolder
    {
        RightStatus AdjustTtype { get; set; }
        bool IsExcludeAdjustVolume { get; set; }
    }
}

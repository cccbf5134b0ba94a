using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Candle request that also asks the server to compute indicator fields.
    /// </summary>
    public interface ICandleIndicatorQuoteParameters : ICandleQuoteParameters
    {
        List<CalcFieldsClass> CalcFields { get; set; }
    }
}

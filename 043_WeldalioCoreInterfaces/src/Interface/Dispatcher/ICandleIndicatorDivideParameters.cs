using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Core.Interfaces.Interface.Dispatcher
{
    /// <summary>
    /// Splits candle indicator parameters into the requests a dispatcher sends.
    /// </summary>
    public interface ICandleIndicatorDivideParameters : IDivideParamters<ICandleIndicatorQuoteParameters>
    {
    }
}

using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Core.Interfaces.Dispatcher
{
    /// <summary>
    /// Splits realtime parameters into the requests a dispatcher sends.
    /// </summary>
    public interface IRealtimeDivideParameters : IDivideParamters<IRealtimeQuoteParameters>
    {
    }
}

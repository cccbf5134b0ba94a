using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Core.Interfaces.Interface.Dispatcher
{
    /// <summary>
    /// Splits tick parameters into the requests a dispatcher sends.
    /// </summary>
    public interface ITickDivideParameters : IDivideParamters<ITickQuoteParameter>
    {
    }
}

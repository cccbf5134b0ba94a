/*
 * Extends IDataDispatcher and the divide interfaces for IRealtimeQuoteParameters into a realtime
 * dispatcher. IsEnable is a settable flag. GetDataAsync receives the IDataCenter to query along
 * with a list of quote parameters, and returns a list of IResponseMessage. ParserOperation exposes
 * the IRealtimeParser tied to this dispatcher.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;

namespace Weldalio.Core.Interfaces.Dispatcher
{
    public interface IRealtimeRequestDispatcher : IDataDispatcher, IRealtimeDivideParameters,
        IDivideParamters<IRealtimeQuoteParameters>
    {
        bool IsEnable { get; set; }

        Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IList<IRealtimeQuoteParameters> dataModelList);

        IRealtimeParser ParserOperation { get; }
    }
}

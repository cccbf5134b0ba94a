/*
 * Dispatcher for trend data: it inherits the divide-parameter interfaces typed to
 * ITrendQuotePamameters and fetches a whole list of them from an IDataCenter in one call. It holds
 * a settable ITrendParser and an IsEnable flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;


#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Dispatcher
{
    public interface ITrendRequestDispatcher : IDataDispatcher, ITrendDivideParameters,
        IDivideParamters<ITrendQuotePamameters>
    {
        /// <summary>
        /// 是否可用
        /// </summary>
        bool IsEnable { get; set; }

        Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IList<ITrendQuotePamameters> dataModelList);

        ITrendParser ParserOperation { get; set; }
    }
}

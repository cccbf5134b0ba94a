/*
 * Dispatcher for sorted market lists: it fetches a list of sort parameters from an IDataCenter in
 * one call and holds a settable ISortParser and an IsEnable flag. It inherits no divide-parameter
 * interfaces and declares its own grouping method instead.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;

#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Dispatcher
{
    public interface ISortMarketRequestDispatcher : IDataDispatcher
    {
        /// <summary>
        /// 是否可用
        /// </summary>
        bool IsEnable { get; set; }

        /// <summary>
        /// Returns ISortRequestParam tables, each holding a RequstModels list and an UnRequstModels
        /// list of the same sort parameter type.
        /// </summary>
        IList<ISortRequestParam> GetRequestParam(IList<ISortQuoteParmeters> dataModelList);

        Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IList<ISortQuoteParmeters> dataModelList);

        ISortParser ParserOperation { get; set; }
    }
}

/*
 * Dispatcher for order-level queries: one IOrdersLevelParameters goes in and a list of response
 * messages comes back from the IDataCenter. It inherits no divide-parameter interfaces, and it
 * holds a settable IOrdersLevelParser and an IsEnable flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Parser;

#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Dispatcher
{
    public interface IOrdersLevelRequestDispatcher : IDataDispatcher
    {
        /// <summary>
        /// 是否可用
        /// </summary>
        bool IsEnable { get; set; }

        Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IOrdersLevelParameters dataModel);

        IOrdersLevelParser ParserOperation { get; set; }
    }
}

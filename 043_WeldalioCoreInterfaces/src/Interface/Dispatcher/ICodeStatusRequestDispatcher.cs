/*
 * Dispatcher for code status: it takes a single ICodeParameters but returns a list of response
 * messages. It inherits no divide-parameter interfaces, and it holds a settable ICodeStatusParser
 * and an IsEnable flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;

#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Dispatcher
{
    public interface ICodeStatusRequestDispatcher : IDataDispatcher
    {
        /// <summary>
        /// 是否可用
        /// </summary>
        bool IsEnable { get; set; }

        Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, ICodeParameters dataModel);

        ICodeStatusParser ParserOperation { get; set; }
    }
}

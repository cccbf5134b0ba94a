/*
 * Dispatcher for call-auction data: it inherits the divide-parameter interfaces typed to
 * ICallAuctionParameters, fetches a whole list of parameters from an IDataCenter in one call, and
 * holds a settable ICallAuctionParser, with IsEnable switching it on or off.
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
    public interface ICallAuctionRequestDispatcher : IDataDispatcher, ICallAuctionDivideParameters,
        IDivideParamters<ICallAuctionParameters>
    {
        /// <summary>
        /// 是否可用
        /// </summary>
        bool IsEnable { get; set; }

        /// <summary>
        /// Batch form: a list of parameters goes in and a list of response messages comes out.
        /// </summary>
        Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IList<ICallAuctionParameters> dataModelList);

        ICallAuctionParser ParserOperation { get; set; }
    }
}

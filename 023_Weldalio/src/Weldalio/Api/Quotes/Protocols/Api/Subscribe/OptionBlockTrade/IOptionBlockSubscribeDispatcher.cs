/*
 * Option block subscription dispatcher. Unlike the list-based dispatchers, DoSubScribe takes one
 * option block parameter set and returns a single push job. It inherits no parameter-dividing
 * base, and IsEnable is settable.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.OptionBlockTrade
{
    public interface IOptionBlockSubscribeDispatcher: IDataDispatcher
    {

        bool IsEnable { get; set; }


        /// <summary>
        /// 订阅分时吧
        /// </summary>
        /// <param name="dataCenter">数据中心</param>
        /// <param name="parameters"></param>
        DataPushJob DoSubScribe(DataCenter dataCenter, IOptionBlockParameters parameters);

    }
}

/*
 * Code status subscription dispatcher. DoSubScribe takes one code parameter set within a data
 * center and returns a list of push jobs, so one call can yield several jobs. It has no
 * parameter-dividing base, and IsEnable is settable.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols
{
    /// <summary>
    ///  代码状态订阅
    /// </summary>
    public interface ICodeStatusSubscribeDispatcher: IDataDispatcher
    {
        bool IsEnable { get; set; }

        /// <summary>
        /// 代码状态订阅
        /// </summary>
        /// <param name="dataCenter">数据中心</param>
        /// <param name="parameters"></param>
        List<DataPushJob> DoSubScribe(DataCenter dataCenter, ICodeParameters parameters);

    }
}

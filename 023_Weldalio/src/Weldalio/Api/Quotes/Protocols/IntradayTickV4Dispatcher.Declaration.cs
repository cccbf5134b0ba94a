using Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols
{
    /// <summary>
    /// 分钟Tick请求处理分发器
    /// </summary>
    internal class IntradayTickV4Dispatcher : TickV4Dispatcher<TickIntradaySingleRequestParmetersV4>
    { }
}

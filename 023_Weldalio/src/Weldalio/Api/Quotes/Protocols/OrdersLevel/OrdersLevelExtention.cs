/*
 * Requests per-level order data from a DataCenter through a sliding-window limiter.
 * RequestOrdersLevelDataAsync hands HandleRequestOrdersLevelAsync to the shared limiter as a
 * callback. The handler walks the API's protocol list, uses the first online service with a
 * matching dispatcher, and parses every reply into one OrdersLevelReplyData. A null from the
 * limiter becomes a reply with StatusCode -1.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Api.Quotes.Protocols.OrdersLevel;

internal static class OrdersLevelExtention
{
    internal static List<Core.Interfaces.Dispatcher.IDataDispatcher> OrdersLevelRequestDispatchers { get; } = new()
    {
        new Api.Request.Realtime.CodeStatus.OrdersLevelRequestDispatcherV3(),
    };


    /// <summary>
    /// Static, so every RequestOrdersLevelDataAsync call in the process draws on this one limiter.
    /// </summary>
    private static SlidingWindowLimiter _callOrdersLevelSlidingWindowLimiter = new("RequestOrdersLevelDataAsync", 30, 30);

    private static async Task<IOrdersLevelReplyData> HandleRequestOrdersLevelAsync(this DataCenter dataCenter, Guid uId, Core.Interfaces.DataAccess.Business.IOrdersLevelParameters requestData)
    {
        var result = new OrdersLevelReplyData();
        var info = DataCenterService.Current.GetApiInfo(uId);
        // Protocols are tried in list order. An offline service, or one without an
        // IOrdersLevelRequestDispatcher, is skipped.
        foreach (var protocol in info.ProtocolList)
        {
            if (DataCenterService.IsServiceOnline(dataCenter, protocol.Service, protocol.Tag))
            {
                if (DataCenterService.Current.GetDispatcher<IOrdersLevelRequestDispatcher>(uId, protocol.Convertor) is
                    { } distrator)
                {
                    var replyDataList = await distrator.GetDataAsync(dataCenter, requestData);
                    foreach (var replyData in replyDataList)
                        replyData.ForEach(data =>
                            distrator.ParserOperation.Parse(data, result));
                    // Stops at the first dispatcher found, so later protocols are not asked even
                    // if this one returned no data.
                    break;
                }
            }
        }
        // If no protocol matched, the empty reply is returned as is.
        return result;
    }

    /// <summary>
    /// 请求逐档委托数据
    /// </summary>
    internal static async Task<IOrdersLevelReplyData> RequestOrdersLevelDataAsync(this DataCenter dataCenter, Core.Interfaces.DataAccess.Business.IOrdersLevelParameters requestData)
    {
        Func<Task<IOrdersLevelReplyData>> callBack = () => dataCenter.HandleRequestOrdersLevelAsync(ApiGuids.OrdersLevel, requestData);
        var result = await _callOrdersLevelSlidingWindowLimiter.CallAsync(callBack);
        // The handler never returns null, so a null here comes from the limiter. StatusCode -1
        // marks that case for the caller.
        if (result == null)
        {
            result = new OrdersLevelReplyData
            {
                StatusCode = -1
            };
        }
        return result;
    }
}

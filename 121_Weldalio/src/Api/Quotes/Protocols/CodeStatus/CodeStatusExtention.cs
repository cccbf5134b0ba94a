/*
 * Extension methods on DataCenter that request or subscribe to code status through the first
 * usable protocol listed for an API Guid. Both paths walk the ApiInfo's protocol nodes in order.
 * They skip nodes whose service and tag are absent from the DataCenter, or whose convertor has no
 * dispatcher, and stop at the first node that passes. Requests parse every reply message into one
 * CodeStatusReplyData and keep each reply's header. Subscriptions return that dispatcher's push
 * jobs in a PushWrapper.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.CodeStatus;
using Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.CodeStatus;
using Weldalio.Api.Quotes.Protocols.Dto.CodeStatus;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.CodeStatus;

public static class CodeStatusExtention
{
    internal static List<IDataDispatcher> CodeStatusRequestDispatchers { get; } = new List<IDataDispatcher>()
    {
        new CodeStatusRequestDispatcherV4(),
        new CodeStatusRequestDispatcherV2()
    };
    internal static List<IDataDispatcher> CodeStatusSubscribeDispatchers { get; } = new List<IDataDispatcher>()
    {
        new CodeStatusSubscribeDispatcherV4()
    };

    /// <summary>
    /// The result is created up front, so a caller gets an empty reply rather than null when no
    /// protocol node is usable.
    /// </summary>
    private static async Task<ICodeStatusReplyData> HandleRequestCodeStatusAsync(this DataCenter dataCenter, Guid uId, ICodeParameters requestData)
    {
        var result = new CodeStatusReplyData();
        var apiInfo = DataCenterService.Current.GetApiInfo(uId);
        foreach (var protocolNode in apiInfo.ProtocolList)
        {
            // A node whose service and tag are not present on this DataCenter is passed over, so
            // the next node in the list serves as the fallback.
            if (!DataCenterService.IsServerExist(dataCenter, protocolNode.Service, protocolNode.Tag))
            {
                continue;
            }
            // The dispatcher is chosen by the node's Convertor, so two nodes on the same Guid can
            // use different dispatcher versions.
            ICodeStatusRequestDispatcher? distrator = DataCenterService.Current.GetDispatcher<ICodeStatusRequestDispatcher>(uId, protocolNode.Convertor);
            if (distrator == null)
            {
                continue;
            }
            // Only one node's request is ever awaited, because the loop ends right after it.
            var data = await distrator.GetDataAsync(dataCenter, requestData);
            foreach (var replyMessage in data)
            {
                replyMessage.ForEach(data =>
                {
                    distrator.ParserOperation.Parse(data, result);
                });
                // The header is recorded once per reply message, after all of that message's parts
                // are parsed.
                result.Headers.Add(replyMessage.Header);
            }
            // The loop stops after the first node with a dispatcher, even if its reply was empty,
            // so later nodes are not tried.
            break;
        }
        return result;
    }

    internal static async Task<ICodeStatusReplyData> RequestCodeStatusDataAsync(this DataCenter dataCenter, ICodeParameters requestData)
    {
        return await dataCenter.HandleRequestCodeStatusAsync(ApiGuids.CodeStatus, requestData);
    }

    private static IPushWrapper<ICodeStatusSubscribeData> SubscribeCodeStatus(this DataCenter dataCenter, Guid uId, ICodeParameters requestData)
    {
        List<DataPushJob> codeStatusSubscribeJobs = new List<DataPushJob>();
        var apiInfo = DataCenterService.Current.GetApiInfo(uId);
        foreach (var protocolNode in apiInfo.ProtocolList)
        {
            if (!DataCenterService.IsServerExist(dataCenter, protocolNode.Service, protocolNode.Tag))
            {
                continue;
            }
            var distrator = DataCenterService.Current.GetDispatcher<ICodeStatusSubscribeDispatcher>(uId, protocolNode.Convertor);
            // Only a node that yields a dispatcher ends the loop. If none does, the wrapper gets
            // an empty job list.
            if (distrator != null)
            {
                codeStatusSubscribeJobs.AddRange(distrator.DoSubScribe(dataCenter, requestData));
                break;
            }
        }
        return new PushWrapper<ICodeStatusSubscribeData>(codeStatusSubscribeJobs);
    }
    internal static IPushWrapper<ICodeStatusSubscribeData> SubscribeCodeStatus(this DataCenter dataCenter, ICodeParameters requestData)
    {
        var communityGuid = ApiGuids.SubscribeCodeStatus;
        return dataCenter.SubscribeCodeStatus(communityGuid, requestData);
    }
}

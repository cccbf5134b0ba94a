/*
 * Splits a code status subscription by server tag and starts one V4 subscription per group.
 * Securities are grouped by the tag key derived from their market and the subscribe tag, and each
 * group becomes its own parameters object. The push job from each group is collected into the
 * returned list.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.CodeStatus;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Gms.Protocolton.Channel;

namespace Weldalio.Api.Quotes.Protocols;

internal class CodeStatusSubscribeDispatcherV4 : ICodeStatusSubscribeDispatcher
{
    public List<DataPushJob> DoSubScribe(DataCenter dataCenter, ICodeParameters parameters)
    {
        var list = new List<DataPushJob>();
        // The parameters must implement the securities holder interface, or this cast throws. For
        // example, securities in two markets that map to different tag keys give two groups and
        // two jobs.
        var groups = ((ISecuritiesHolder)parameters).Securities.GroupBy(s => CommonParseHelper.GetTagKey(s.Market, ProtocolV4TagsDefines.HqSubscribe));
        foreach (var group in groups)
        {
            var requestModel = GetRequestModel(group.ToList());
            // A group is skipped, adding no job, if its built model is not a V4 subscription.
            if (requestModel is ISubscribeV4 subscribeV4)
            {
                list.Add(dataCenter.SubscribeDataV4Async(subscribeV4));
            }
        }

        return list;
    }

    private static ICodeParameters GetRequestModel(List<Security> securities)
    {
        return new CodeStatusSubscribeParametersV4
        {
            Securities = securities
        };
    }

    public bool IsEnable { get; set; } = true;

    public System.Guid OwenerUId { get; set; } = ApiGuids.SubscribeRealtime;

    public string Name { get; set; } = DispatcherDefine.MarketV4;
}

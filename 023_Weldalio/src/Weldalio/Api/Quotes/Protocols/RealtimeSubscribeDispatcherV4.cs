/*
 * Subscribes realtime quotes over V4. GetRequestModel calls ProtocolCommon with the V4 security
 * and field rules. It turns the supported securities into one IRealtimeSubscribeParametersV4 per
 * server tag of their market, and each of these carries the full supported field list. DoSubScribe
 * sends each model that implements ISubscribeV4 as one V4 subscription job.
 */
#region using directives
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Api.Quotes.Protocols.Api;
#endregion using directives
namespace Weldalio.Api.Quotes.Protocols
{
    internal class RealtimeSubscribeDispatcherV4 : IRealtimeSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.SubscribeRealtime;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV4;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var jobList = new List<DataPushJob>();
            foreach (var subscribeData in dataModelList)
            {
                // A model without ISubscribeV4 is skipped and adds no job.
                if (subscribeData is not ISubscribeV4 realtimeParam)
                {
                    continue;
                }
                jobList.Add(dataCenter.SubscribeDataV4Async(realtimeParam));
            }
            return jobList;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel, CommonParseHelper.GetRequestSecuritiesV4Rules, RealtimeParseHelper.GetRequestFieldsV4Rules,(securrities, fields) =>
            {
                var realtimeParamsTable = new List<IRealtimeQuoteParameters>();
                // Securities whose markets map to the same tag share one request. For example,
                // three securities spread over two tags give two models.
                var subGroudSecs = securrities.GroupBy(s => CommonParseHelper.GetTagKey(s.Market, ProtocolV4TagsDefines.HqSubscribe));
                IRealtimeSubscribeParametersV4 realtimeParam;
                foreach (var subGroudSec in subGroudSecs)
                {
                    // The parameter object is resolved once per group, inside the loop, and every
                    // group's model is given the same fields object.
                    realtimeParam = DataCenterService.Current.Resolve<IRealtimeSubscribeParametersV4>();
                    realtimeParam.Securities = subGroudSec.ToList();
                    realtimeParam.Fields = fields;
                    realtimeParam.ServerTag = subGroudSec.Key;
                    realtimeParamsTable.Add(realtimeParam);
                }
                return realtimeParamsTable;
            });
        }
    }
}

/*
 * Subscribes to realtime snapshot quotes over V4. GetRequestModel runs the request through the
 * shared realtime builder with V4 security and field rules, then splits the securities into one
 * subscribe parameter object per server tag. DoSubScribe starts a V4 subscription for each item
 * implementing ISubscribeV4.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Gms.Protocolton.Channel;
using System.Collections.Generic;
using System.Linq;


namespace Weldalio.Api.Quotes.Protocols
{
    /// <summary>
    /// 盘中快照行情请求 数据分发器
    /// </summary>
    class RealtimeSubscribeDispatcherV4 : IRealtimeSubscribeDispatcher
    {
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            IList<DataPushJob> result = new List<DataPushJob>();
            foreach (var item in dataModelList)
            {
                // Items that are not ISubscribeV4 produce no job.
                if (item is ISubscribeV4 parameter)
                {
                    result.Add(dataCenter.SubscribeDataV4Async(parameter));
                }
            }
            return result;
        }


        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel,
                CommonParseHelper.GetRequestSecuritiesV4Rules,
                RealtimeParseHelper.GetRequestFieldsV4Rules,
                (securrities, fields) =>
                {
                    var result = new List<IRealtimeQuoteParameters>();
                    // Securities are grouped by the subscription tag of their market, so markets
                    // sharing a tag share one request; e.g. four securities under two tags give
                    // two parameter objects, each with the same fields and its group's tag as
                    // ServerTag.
                    foreach (var group in securrities.GroupBy(s => CommonParseHelper.GetTagKey(s.Market, ProtocolV4TagsDefines.HqSubscribe)))
                    {
                        var queryParam = DataCenterService.Current.Resolve<IRealtimeSubscribeParametersV4>();
                        queryParam.Securities = group.ToList();
                        queryParam.Fields = fields;
                        queryParam.ServerTag = group.Key;
                        result.Add(queryParam);
                    }
                    return result;
                });
        }
    }
}

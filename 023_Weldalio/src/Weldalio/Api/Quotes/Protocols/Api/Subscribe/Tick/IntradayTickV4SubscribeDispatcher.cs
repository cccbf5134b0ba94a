/*
 * Builds and sends V4 intraday tick subscriptions. GetRequestModel splits one caller request into
 * supported securities, grouped by their V4 subscribe server tag, and unsupported ones, which are
 * set aside in UnRequstModels. DoSubScribe then opens one V4 push job per model that implements
 * ISubscribeV4 and skips any other model without error. A request therefore has to be shaped by
 * GetRequestModel before it reaches DoSubScribe, or it may produce no job.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.DataModel.Tick;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using ProtocolV4TagsDefines = Weldalio.Gms.Protocolton.Channel.ProtocolV4TagsDefines;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick
{
    internal class IntradayTickV4SubscribeDispatcher : ITickSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.SubscribeIntradayTick;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV4;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList)
        {
            List<DataPushJob> pushJobs = new List<DataPushJob>();
            foreach (var dataModel in dataModelList)
            {
                // Only ISubscribeV4 models yield a job, so the returned list can be shorter than
                // the input, or empty.
                if (dataModel is ISubscribeV4 request)
                {
                    // V4.0.4：订阅实际返回的数据结构为分市场：QuoteSecuritiesSubscribeData；
                    pushJobs.Add(dataCenter.SubscribeDataV4Async(request));
                }
            }

            return pushJobs;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
        {
            var table = new DivideParamsTable<ITickQuoteParameter>();

            // The helper separates securities that the V4 rules support from those they do not.
            // The branches below depend on which of the two parts is non-empty.
            var securityParams = CommonParseHelper.GetRequestSecuritiesV4Rules(dataModel.Securities);
            if (securityParams.SupportedSecurities.Any())
            {
                // In a mixed request, the unsupported part is kept as a plain TickSubscribeModel
                // with the same fields rather than dropped.
                if (securityParams.UnSupportedSecurities.Any())
                {
                    table.UnRequstModels.Add(new TickSubscribeModel() { Securities = securityParams.UnSupportedSecurities, Fields = dataModel.Fields });
                }

                // One request model is built per server tag. For example, supported securities in
                // markets A, A and B, where A and B map to different tags, give two models holding
                // two and one securities.
                var hostGroups = securityParams.SupportedSecurities.GroupBy(s => CommonParseHelper.GetTagKey(s.Market, ProtocolV4TagsDefines.HqSubscribe));
                foreach (var hostGroup in hostGroups)
                {
                    table.RequstModels.Add(new TickIntradaySubscribeParametersV4()
                    {
                        Securities = hostGroup.ToList(),
                        ServerTag = hostGroup.Key,
                        Fields = dataModel.Fields
                    });
                }
            }
            else
            {
                // If no security is supported, the whole original request goes back unchanged as
                // an unrequested model, and RequstModels stays empty.
                table.UnRequstModels.Add(dataModel);
            }

            return table;
        }
    }
}

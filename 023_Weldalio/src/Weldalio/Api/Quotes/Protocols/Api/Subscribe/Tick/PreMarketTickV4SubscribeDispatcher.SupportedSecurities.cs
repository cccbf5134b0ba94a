/*
 * Builds and sends V4 pre-market tick subscriptions. GetRequestModel splits the caller's
 * securities by the V4 support rules and puts every supported one into a single
 * TickPreMarketSubscribeParametersV4 without a server tag. The rest are returned as unrequested.
 * DoSubScribe turns each model that implements ISubscribeV4 into one V4 push job and ignores the
 * others, so it expects models shaped by GetRequestModel.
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
    public class PreMarketTickV4SubscribeDispatcher : ITickSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.SubscribePreMarketTick;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV4;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList)
        {
            List<DataPushJob> pushJobs = new List<DataPushJob>();
            foreach (var dataModel in dataModelList)
            {
                // Any model that is not ISubscribeV4 gives no job, so the result can be shorter
                // than the input.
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

            // This divides the request's securities into supported and unsupported lists, and the
            // branches below test each list for emptiness.
            var securityParams = CommonParseHelper.GetRequestSecuritiesV4Rules(dataModel.Securities);
            if (securityParams.SupportedSecurities.Any())
            {
                if (securityParams.UnSupportedSecurities.Any())
                {
                    // Unsupported securities in a mixed request are carried back with the same
                    // fields in UnRequstModels rather than discarded.
                    table.UnRequstModels.Add(new TickSubscribeModel() { Securities = securityParams.UnSupportedSecurities, Fields = dataModel.Fields });
                }

                // Supported securities across all markets go into one request model. For example,
                // five supported securities give exactly one model of five.
                table.RequstModels.Add(new TickPreMarketSubscribeParametersV4()
                {
                    Securities = securityParams.SupportedSecurities,
                    Fields = dataModel.Fields
                });
            }
            else
            {
                // When no security is supported, the incoming request is returned as is and
                // RequstModels stays empty.
                table.UnRequstModels.Add(dataModel);
            }

            return table;
        }
    }
}

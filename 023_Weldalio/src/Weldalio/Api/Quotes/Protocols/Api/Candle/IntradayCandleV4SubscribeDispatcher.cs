/*
 * Subscribes intraday candles over the V4 market protocol. GetRequestModel splits a parameter set
 * according to whether CommonParseHelper's V4 rules support each security. Supported securities
 * are grouped by the server tag of their market and become one CandleIntradaySubscribeParametersV4
 * per tag. The remaining securities go to UnRequstModels. DoSubScribe sends each model that
 * implements ISubscribeV4 as one V4 subscription job and skips the rest.
 */
#region using directives
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Candle;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Candle;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;
#endregion using directives
namespace Weldalio.Api.Quotes.Protocols.Api.Candle
{
    internal class IntradayCandleV4SubscribeDispatcher : ICandleSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.SubscribeIntradayCandle;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV4;

        public List<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ICandleQuoteParameters> dataModelList)
        {
            var jobList = new List<DataPushJob>();
            foreach (var subscribeData in dataModelList)
            {
                // A model that does not implement ISubscribeV4 adds no job, so the returned list
                // can be shorter than the input.
                if (subscribeData is not ISubscribeV4 candleParamsV4)
                {
                    continue;
                }
                jobList.Add(dataCenter.SubscribeDataV4Async(candleParamsV4));
            }
            return jobList;
        }

        /// <summary>
        /// Implemented explicitly, so it can only be called through the IDivideParamters interface,
        /// not on the class itself.
        /// </summary>
        IParamsTable<ICandleQuoteParameters> IDivideParamters<ICandleQuoteParameters>.GetRequestModel(ICandleQuoteParameters dataModel)
        {
            var requestTable = new DivideParamsTable<ICandleQuoteParameters>();
            var requestSecs = CommonParseHelper.GetRequestSecuritiesV4Rules(dataModel.Securities);
            if (requestSecs.SupportedSecurities.Any())
            {
                if (requestSecs.UnSupportedSecurities.Any())
                {
                    // With a mix of securities, the unsupported ones are copied into a new
                    // CandleQuoteParameters. It keeps the original fields, adjust type and time
                    // period.
                    requestTable.UnRequstModels.Add(new CandleQuoteParameters() {Securities = requestSecs.UnSupportedSecurities,Fields = dataModel.Fields,AdjustTtype = dataModel.AdjustTtype,TimePeriod = dataModel.TimePeriod});
                }
                // If the securities fall into markets that map to two different tags, two request
                // models are built, one per tag, and each holds only the securities for its tag.
                var subGroudSecs = requestSecs.SupportedSecurities.GroupBy(s => CommonParseHelper.GetTagKey(s.Market, ProtocolV4TagsDefines.HqSubscribe));
                foreach (var subGroudSec in subGroudSecs)
                {
                    requestTable.RequstModels.Add(new CandleIntradaySubscribeParametersV4()
                    {
                        Securities = subGroudSec.ToList(), ServerTag = subGroudSec.Key, Fields = dataModel.Fields,
                        AdjustTtype = dataModel.AdjustTtype, TimePeriod = dataModel.TimePeriod
                    });
                }
            }
            else
            {
                // When no security is supported, the original model is passed on whole as
                // unrequested and no request model is built.
                requestTable.UnRequstModels.Add(dataModel);
            }

            return requestTable;
        }
    }
}

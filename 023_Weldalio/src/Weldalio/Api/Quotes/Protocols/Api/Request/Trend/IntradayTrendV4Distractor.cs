/*
 * Fetches intraday trend data over the V4 protocol. GetRequestParam rebuilds each trend model as a
 * multi-security or single-security V4 model through CreateSingleModel. It collects them all in
 * one TrendRequestParam, so the caller gets a list with exactly one param. GetDataAsync serializes
 * each model it is given and sends it as a separate V4 request, awaiting each one in turn.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Request.Trend.Intraday;
using Weldalio.Api.Quotes.Protocols.Dto.Trend;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Distractor;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Trend
{
    /// <summary>
    /// 日内趋势数据请求分拔器
    /// </summary>
    internal class IntradayTrendV4Distractor : ITrendMarketRequestDistractor
    {
        public bool IsEnable
        {
            get;
            set;
        } = true;


        public ITrendParser ParserOperation
        {
            get;
            set;
        } = new TrendV4ParserOperation();


        public System.Guid OwenerUId
        {
            get;
            set;
        } = ApiUidDefine.IntradayTrend;

        public string Name
        {
            get;
            set;
        } = DistractorDefine.MarketV4;
        
        /// <summary>
        /// Responses come back one per model, in the order of dataModelList. An empty list sends
        /// nothing and returns an empty list.
        /// </summary>
        public async Task<IList<Core.Interfaces.Dto.IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ITrendMarketModel> dataModelList)
        {
            var result = new List<IResponseMessage>();

            foreach (var data in dataModelList)
            {
                var serilizeData = data.ToSerializer();
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase,10, serilizeData));
            }
            return result;
        }

        /// <summary>
        /// Only Securities, BeginTime, EndTime and TradeDate are set on the new model; any other
        /// data on the source is not carried over.
        /// </summary>
        private ITrendMarketModel CreateSingleModel(ITrendMarketModel source)
        {
            ITrendMarketModel result;
            // More than one security picks the multi model. One security, or none since there is
            // no empty check, picks the single model. Example: three securities give
            // TrendIntradayMultiRequestModelV4, and one gives TrendIntradaySingleRequestModelV4.
            if (source.Securities.Count() > 1)
            {
                result = new TrendIntradayMultiRequestModelV4()
                {
                    Securities = source.Securities,
                    BeginTime = source.BeginTime,
                    EndTime = source.EndTime,
                    TradeDate = source.TradeDate
                };
            }
            else
            {
                result = new TrendIntradaySingleRequestModelV4()
                {
                    Securities = source.Securities,
                    BeginTime = source.BeginTime,
                    EndTime = source.EndTime,
                    TradeDate = source.TradeDate
                };
            }

            return result;
        }

        /// <summary>
        /// No model is filtered out and UnRequstModels stays empty. Even an empty input returns one
        /// param with an empty RequstModels.
        /// </summary>
        public IList<ITrendRequestParam> GetRequestParam(IList<ITrendMarketModel> dataModelList)
        {
            var result = new TrendRequestParam();
            foreach (var model in dataModelList)
            {
                result.RequstModels.Add(CreateSingleModel(model));
            }
            return new List<ITrendRequestParam>() { result };
        }
    }
}

/*
 * Routes post-market trend requests over the V4 market channel. GetRequestModel turns the caller's
 * parameters into a one-entry params table that holds a single-security or multi-security request
 * model. GetDataAsync later serializes each model it is given and sends it to the data center
 * under the HqBase tag with the DmsCompute service type. It collects one response per model, in
 * input order.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend
{
    internal class PostMarketTrendV4Dispatcher : ITrendRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.PostMarketTrend;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV4;

        public Weldalio.Core.Interfaces.Parser.ITrendParser ParserOperation { get; set; } = new Weldalio.Api.Quotes.Protocols.Dto.Trend.TrendV4ParserOperation();

        /// <summary>
        /// Requests are awaited one at a time, so responses keep the order of dataModelList, and an
        /// empty list returns an empty result without contacting the data center.
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            List<IResponseMessage> result = new List<IResponseMessage>();
            foreach (var data in dataModelList)
            {
                var serilizeData = WeldalioSerialization.ToSerializer(data);
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase, ServiceTypeV4.DmsCompute, serilizeData));
            }
            return result;
        }

        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            DivideParamsTable<ITrendQuotePamameters> params_ = new DivideParamsTable<ITrendQuotePamameters>();
            // The table always gets exactly one model here, because this dispatcher does not split
            // securities across several requests.
            params_.RequstModels.Add(CreateModel(dataModel));
            return params_;
        }

        /// <summary>
        /// 请求参数生成器
        /// </summary>
        private static ITrendQuotePamameters CreateModel(ITrendQuotePamameters source)
        {
            // The request type depends on the security count: 0 or 1 securities give the single
            // request model, and 2 or more give the multi request model. Securities, Fields and
            // TimeRange are then taken from source as they are.
            ITrendQuotePamameters parameter = source.Securities.Count <= 1 ?
                new TrendPostMarketSingleRequestParametersV4() : new TrendPostMarketMultiRequestParametersV4();
            parameter.Securities = source.Securities;
            parameter.Fields = source.Fields;
            parameter.TimeRange = source.TimeRange;
            return parameter;
        }
    }
}

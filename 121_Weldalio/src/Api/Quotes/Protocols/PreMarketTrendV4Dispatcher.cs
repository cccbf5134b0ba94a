/*
 * Queries pre-market trend data over V4. GetRequestModel wraps each incoming request in a
 * one-entry table holding a fresh V4 parameter object, whose type is chosen by security count.
 * GetDataAsync later sends each such model to the curve data query service under the base quote
 * tag and gathers every response message.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols
{
    /// <summary>
    /// 盘前走势行情请求分发器
    /// </summary>
    class PreMarketTrendV4Dispatcher : ITrendRequestDispatcher
    {
        /// <summary>
        /// 请求数据
        /// </summary>
        /// <param name="dataCenter">数据中心对象</param>
        /// <param name="dataModelList">请求参数</param>
        /// <returns></returns>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            var result = new List<IResponseMessage>();
            foreach (var model in dataModelList)
            {
                // Models are awaited one after another rather than in parallel, so responses
                // follow the order of dataModelList, with each model's messages kept together.
                result.AddRange(await CommonParseHelper.QueryDataV4Async(dataCenter, ServiceTypeV4.CurveDataQueryService, ProtocolV4TagsDefines.HqBase, model));
            }
            return result;
        }

        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            return new DivideParamsTable<ITrendQuotePamameters>() { RequstModels = { CreateModel(dataModel) } };
        }

        private static ITrendQuotePamameters CreateModel(ITrendQuotePamameters source)
        {
            ITrendQuotePamameters result;
            // Zero or one security selects the single-security request type; two or more select
            // the multi-security type, e.g. 3 securities give a multi request.
            if (source.Securities.Count <= 1)
            {

                result = new TrendPreMarketSingleRequestParametersV4();
            }
            else
            {
                result = new TrendPreMarketMultiRequestParametersV4();
            }
            // Only securities, fields and time range are carried over from the source onto the new
            // object.
            result.Securities = source.Securities;
            result.Fields = source.Fields;
            result.TimeRange = source.TimeRange;
            return result;
        }
    }
}

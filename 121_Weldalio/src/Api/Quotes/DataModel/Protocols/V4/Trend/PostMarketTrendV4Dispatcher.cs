/*
 * Serves post-market trend requests over the V4 protocol. GetRequestModel turns one incoming
 * parameter set into a single request model, choosing a single-security or multi-security type.
 * GetDataAsync sends each model through CommonParseHelper.QueryDataV4Async with the Trend service
 * type and HqBase tag. It then gathers all the responses into one list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend
{
    internal class PostMarketTrendV4Dispatcher : ITrendRequestDispatcher, ITrendDivideParameters
    {
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            var result = new List<IResponseMessage>();
            // Each query is awaited before the next one starts, so responses keep the order of
            // dataModelList, and an empty list yields an empty result.
            foreach (var item in dataModelList)
            {
                result.AddRange(await CommonParseHelper.QueryDataV4Async(dataCenter, ServiceTypeV4.Trend, ProtocolV4TagsDefines.HqBase, item));
            }
            return result;
        }
        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            return new DivideParamsTable<ITrendQuotePamameters> { RequstModels = { CreateModel(dataModel) } };
        }

        private static ITrendQuotePamameters CreateModel(ITrendQuotePamameters source)
        {
            ITrendQuotePamameters model;
            // Zero or one security selects the single-request type, and two or more select the
            // multi-request type; for example, three securities give
            // TrendPostMarketMultiRequestParametersV4.
            if (source.Securities.Count <= 1)
            {
                model = new TrendPostMarketSingleRequestParametersV4();
            }
            else
            {
                model = new TrendPostMarketMultiRequestParametersV4();
            }
            model.Securities = source.Securities;
            model.Fields = source.Fields;
            model.TimeRange = source.TimeRange;
            return model;
        }

    }
}

/*
 * Routes intraday trend queries through the V4 protocol. GetRequestModel never splits a request:
 * it puts exactly one model in the table, choosing a single- or multi-security V4 parameter type
 * by security count and copying securities, fields and time range from the source. GetDataAsync
 * sends each model through CommonParseHelper.QueryDataV4Async with the HqBase service type and
 * tag. It awaits the models one after another and flattens all their responses into one list.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Trend;

/// <summary>
/// 日内走势查询协议调度
/// </summary>
internal class IntradayTrendV4Dispatcher : ITrendRequestDispatcher
{
    public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
        IList<ITrendQuotePamameters> dataModelList)
    {
        var result = new List<IResponseMessage>();
        foreach (var dataModel in dataModelList)
        {
            result.AddRange(await CommonParseHelper.QueryDataV4Async(dataCenter, ServiceTypeV4.HqBase, ProtocolV4TagsDefines.HqBase, dataModel));
        }
        return result;
    }

    public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
    {
        return new DivideParamsTable<ITrendQuotePamameters>
        {
            RequstModels =
            {
                CreateModel(dataModel)
            }
        };
    }

    private static ITrendQuotePamameters CreateModel(ITrendQuotePamameters source)
    {
        // Zero or one security picks the single-security type; two or more pick the multi type, so
        // three securities give TrendIntradayMultiRequestParametersV4.
        var parametersModel = source.Securities.Count <= 1
            ? new TrendIntradaySingleRequestParametersV4() as ITrendQuotePamameters
            : new TrendIntradayMultiRequestParametersV4() as ITrendQuotePamameters;
        parametersModel.Securities = source.Securities;
        parametersModel.Fields = source.Fields;
        parametersModel.TimeRange = source.TimeRange;
        return parametersModel;
    }
}

/*
 * Builds post-market trend requests for the V4 protocol and sends them to the data center.
 * GetRequestModel wraps one model from CreateModel in a DivideParamsTable. GetDataAsync then sends
 * each model in turn with the Trend service type and the HqBase tag, and joins all responses into
 * one list. CreateModel picks a single-security or a multi-security parameter type based on how
 * many securities the query holds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend;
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
    internal class PostMarketTrendV4Dispatcher : ITrendRequestDispatcher
    {
        #region Implementation of IDataDispatcher

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IList<ITrendQuotePamameters> dataModelList)
        {
            // Models are awaited one after another, so responses keep the order of dataModelList;
            // an empty list gives an empty result.
            var result = new List<IResponseMessage>();
            foreach (var data in dataModelList)
            {
                result.AddRange(await CommonParseHelper.QueryDataV4Async(dataCenter,
                    ServiceTypeV4.Trend,
                    ProtocolV4TagsDefines.HqBase,
                    data));
            }

            return result;
        }

        #endregion

        #region Implementation of IDispatcherParameters<ITrendQuotePamameters>
        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            var dataModelList = new DivideParamsTable<ITrendQuotePamameters>();
            // The table always holds exactly one model, whatever the number of securities.
            dataModelList.RequstModels.Add(CreateModel(dataModel));
            return dataModelList;
        }

        /// <summary>
        /// 创建请求参数，处理批量获取
        /// </summary>
        /// <param name="source">请求参数</param>
        private static ITrendQuotePamameters CreateModel(ITrendQuotePamameters source)
        {
            // Zero or one security selects the single-request type; two or more, for example three
            // codes, select the multi-request type.
            ITrendQuotePamameters result = source.Securities.Count <= 1
                ? (ITrendQuotePamameters)new TrendPostMarketSingleRequestParametersV4()
                : new TrendPostMarketMultiRequestParametersV4();
            // Only Securities, Fields and TimeRange are copied from source onto the new model; any
            // other member of source is not carried over.
            result.Securities = source.Securities;
            result.Fields = source.Fields;
            result.TimeRange = source.TimeRange;
            return result;
        }
        #endregion
    }

}

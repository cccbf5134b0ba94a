/*
 * Dispatches intraday trend requests over the V4 protocol. GetRequestModel rebuilds each incoming
 * model as a single-security or multi-security intraday request, depending on how many securities
 * it holds. GetDataAsync sends every model through the shared V4 query helper with the
 * securities-trend service type and collects all returned messages in order.
 */
using Api.Quotes.OrdersLevel;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Dto.Trend;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using KlineRequests;
using Snapshots;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Parsing
{
    /// <summary>
    /// 趋势行情请求处理器。
    /// </summary>
    internal class TrendDispatcher
        : ITrendRequestDispatcher,
            IDataDispatcher,
            ITrendDivideParameters
    {
        /// <summary>
        /// 获取或设置一个 bool 值以确定该远程服务接口是否支持分包请求。
        /// </summary>
        public bool IsEnable { get; set; }
        /// <summary>
        /// 获取或设置数据解析操作
        /// </summary>
        public ITrendParser ParserOperation { get; set; }
        /// <summary>
        /// 获取或设置远程服务接口操作标识。
        /// </summary>
        public Guid OwenerUId { get; set; }

        /// <summary>
        /// 获取或设置远程服务名称。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 初始化一个 TrendDispatcher 类的实例。
        /// </summary>
        public TrendDispatcher()
        {
            // Sets the defaults: partial requests are enabled, and the dispatcher uses the V4
            // trend parser, the intraday-trend service id and its display name.
            IsEnable = true;
            ParserOperation = new TrendV4ParserOperation();
            OwenerUId = ApiGuids.IntradayTrend;
            Name = UiStrings.Text01;
        }
        /// <summary>
        /// 对请求的模型进行分割。
        /// </summary>
        /// <param name="dataModel">一个数据模型实体。</param>
        /// <returns>分割后的模型实体集合。</returns>
        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            var paramsTable = new ParamsTable<ITrendQuotePamameters>();
            // The table always holds exactly one entry, and it is the rebuilt model, not the
            // caller's model.
            paramsTable.RequstModels.Add(CreateDataModel(dataModel));
            return paramsTable;
        }


        /// <summary>
        /// 发送请求。
        /// </summary>
        /// <param name="dataCenter">待请求的数据中心。</param>
        /// <param name="dataModelList">请求的 &lt; <see cref="ITrendQuotePamameters"/> 参数模型。</param>
        /// <returns>请求的结果。</returns>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            // One model may produce several messages. AddRange keeps them grouped by model in
            // input order, and the models are awaited one at a time. An empty input list yields an
            // empty result.
            var arrayResults = new List<IResponseMessage>();
            foreach (var dataModel in dataModelList)
            {
                arrayResults.AddRange(await Weldalio.Api.Quotes.Protocols.Api.Helper.CommonParseHelper.QueryDataV4Async(dataCenter, ServiceTypeV4.SecuritiesTrend, StringTable.Text161(), dataModel));
            }

            return arrayResults;
        }

        /// <summary>
        /// 根据请求的证券数量创建参数模型。
        /// </summary>
        /// <param name="dataModel">原始的参数模型。</param>
        /// <returns>复制了证券、指标和时间范围的新参数模型。</returns>
        private static ITrendQuotePamameters CreateDataModel(ITrendQuotePamameters dataModel)
        {
            ITrendQuotePamameters paramModel;
            // Zero or one security selects the single request type, and two or more select the
            // multi type. For example, three securities give a MultiKlineIntradayRequest.
            if (dataModel.Securities.Count <= 1) paramModel = new SingleKlineIntradayRequest();
            else paramModel = new MultiKlineIntradayRequest();
            // Only securities, fields and time range are assigned to the new model. Any other
            // settings on the original model are not set on it.
            paramModel.Securities = dataModel.Securities;
            paramModel.Fields = dataModel.Fields;
            paramModel.TimeRange = dataModel.TimeRange;
            return paramModel;
        }
    }
}

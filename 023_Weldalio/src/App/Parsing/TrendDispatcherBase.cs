/*
 * Provides the shared frame for trend dispatchers whose per-security request comes from a subclass
 * through FetchResponseAsync. GetDataAsync starts one Send per security across all models, waits
 * for all of them together and wraps each security-and-response pair in its own response message.
 * GetRequestModel does no splitting. The constructor does not set OwenerUId, so it stays
 * Guid.Empty unless it is set elsewhere.
 */
using Api.Quotes.OrdersLevel;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Dto.Trend;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.DataModel.Business;
using Snapshots;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DataCenter = Weldalio.Core.DataCenter;

namespace App.Parsing
{
    /// <summary>
    /// 趋势行情请求处理器。
    /// </summary>
    internal abstract partial class TrendDispatcherBase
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
        /// 初始化一个 TrendDispatcherBase 类的实例。
        /// </summary>
        protected TrendDispatcherBase()
        {
            // The base picks the default trend parser and name. Because the setters are public,
            // these values can be replaced after the constructor runs.
            IsEnable = true;
            ParserOperation = new TrendParser();
            Name = UiStrings.Text03;
        }
        /// <summary>
        /// 对请求的模型进行分割。
        /// </summary>
        /// <param name="dataModel">一个数据模型实体。</param>
        /// <returns>分割后的模型实体集合。</returns>
        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            var ParamsTable = new ParamsTable<ITrendQuotePamameters>();
            // The caller's model is stored as the table's only entry.
            ParamsTable.RequstModels.Add(dataModel);
            return ParamsTable;
        }


        /// <summary>
        /// 发送请求。
        /// </summary>
        /// <param name="dataCenter">待请求的数据中心。</param>
        /// <param name="dataModelList">请求的 &lt; <see cref="ITrendQuotePamameters"/> 参数模型。</param>
        /// <returns>请求的结果。</returns>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            var arrayResults = new List<IResponseMessage>();
            var taskList = new List<Task<SecurityResponse>>();
            // A null data center falls back to DataCenter.Current. Any non-null value must be a
            // Weldalio.Core.DataCenter, because the direct cast throws InvalidCastException
            // otherwise.
            var dataCenter2 = (DataCenter)dataCenter ?? DataCenter.Current;
            foreach (var model in dataModelList)
            {
                foreach (var sec in model.Securities)
                {
                    // All requests are started before any of them is awaited, so they run
                    // concurrently. For example, two models with three and two securities start
                    // five requests.
                    taskList.Add(this.Send(dataCenter2, sec, model.Fields, model.TimeRange));
                }
            }

            // Task.WhenAll returns results in the order the tasks were added, so the output
            // follows model order and then security order. If any request fails, its exception is
            // rethrown here and no messages are returned.
            var arrayMessage = await Task.WhenAll(taskList);
            var n = 0;
            while (n < arrayMessage.Length)
            {
                var responseMessage = arrayMessage[n];
                // Each security gets its own message, so five requests give five messages with one
                // data response each.
                var message = new ResponseMessage();
                message.Body.DataResponses.Add(responseMessage);
                arrayResults.Add(message);
                n++;
            }
            return arrayResults;
        }

        /// <summary>
        /// 发送
        /// </summary>
        /// <returns>包含证券及其响应数据的结果。</returns>
        private async Task<SecurityResponse> Send(DataCenter dataCenter, Security security, IReadOnlyCollection<QuoteField> quoteFields, IBaseTimeRange timeRange)
        {
            // Pairs the subclass's response with the security it was requested for, so each result
            // stays identifiable after the concurrent wait.
            var dataResponseV = await this.FetchResponseAsync(dataCenter, security, quoteFields, timeRange);
            return new SecurityResponse(security, dataResponseV);
        }

        /// <summary>
        /// Sends the trend request of one security (each session's provider builds its own).
        /// </summary>
        protected abstract Task<Weldalio.Core.Protocols.DataResponseV2> FetchResponseAsync(DataCenter dc, Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange);
    }
}

/*
 * Builds sort queries for the data API and sorts requests into groups by field type.
 * GetRequestParam splits incoming sort models into those whose sort field is a DataApiField and
 * the rest, tagging each with a trade-class key. GetDataAsync turns each model into a paged,
 * sorted query on the current data accessor. It wraps each reply in a DataApiResponseMessage,
 * which the default ParserOperation, DataApiSortParser, reads. The accessor calls all go through
 * DataCenterService.Current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.Sort;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using IDataAccessor = Weldalio.Core.Interfaces.Interface.DataAccess.IDataAccessor;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Protocols;
using TradeClassHelper = Weldalio.Core.TradeClassHelper;

namespace App.Parsing
{
    /// <summary>
    /// 排序请求调度器
    /// </summary>
    internal class SortMarketDispatcher2 : ISortMarketRequestDispatcher
    {
        /// <summary>
        /// Page size used when a model asks for zero rows, so zero means take as many as this cap
        /// allows.
        /// </summary>
        private const int MaxSortCount = 9999;

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnable { get; set; } = true;
        /// <summary>
        /// 数据解析器
        /// </summary>
        public ISortParser ParserOperation { get; set; } = new DataApiSortParser();
        /// <summary>
        /// 所有者的ID
        /// </summary>
        public Guid OwenerUId { get; set; } = ApiGuids.Sort;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; } = UiStrings.Text16;

        /// <summary>
        /// 排序数据
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="dataModelList"></param>
        /// <returns></returns>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ISortQuoteParmeters> dataModelList)
        {
            // One message is added per model before any work, so the output matches dataModelList
            // by position even when a model is skipped.
            var responseMessages = new List<IResponseMessage>();
            foreach (var dataModel in dataModelList)
            {
                var responseMessage = new ResponseMessage();
                responseMessages.Add(responseMessage);

                // Only a DataApiField sort field adds an index id. Any other field leaves this
                // empty, and the query carries no indexes.
                var indexIds = new List<string>();
                QuoteField field = dataModel.SortField;

                if (field is DataApiField fieldByDataApi)
                {
                    indexIds.Add(fieldByDataApi.IndexId);
                }

                if (dataModel.SortCount == 0)
                {
                    dataModel.SortCount = MaxSortCount;//为0时取大额排名
                }

                var specificPageInfo = DataCenterService.Current.DataAccessor.ParameterFactory.Builders.CreateSpecificPageInfo()
                    .PageSize(dataModel.SortCount).PageBegin(dataModel.SortBegin).Build();
                var specificIndexeses = indexIds.Select(GetSpecificIndexes).ToList();

                var builder = new Dictionary<string, string> { { StringTable.GetString745(), DataCenterService.Current.SourceId } };
                SpecificCodeSelectors? specificCodeSelectors = null;
                // Selectors are tried in order: a valid BlockID first, then a valid LinkCode, then
                // a non-empty Securities list. Only the first match is used.
                if (dataModel.BlockID is object && !dataModel.BlockID.IsBad)
                {
                    specificCodeSelectors = GetDataAccessor().ParameterFactory.Builders.CreateSpecificCodeSelectors().IncludeBlock(dataModel.BlockID).Build();
                }
                else if (!Security.IsNullOrBad(dataModel.LinkCode))
                {
                    specificCodeSelectors = GetDataAccessor().ParameterFactory.Builders.CreateSpecificCodeSelectors().IncludeBlockCode(dataModel.LinkCode).Build();
                }
                else if (dataModel.Securities is object && dataModel.Securities.Any())
                {
                    specificCodeSelectors = GetDataAccessor().ParameterFactory.Builders.CreateSpecificCodeSelectors().IncludeCodes(dataModel.Securities.ToList())
                        .Build();

                }
                else
                {
                    Logger.Error("BlockID、LinkCode、SecurityCode cannot be null or bad.", true);
                    // When a model has no usable selector its message stays empty and the method
                    // moves on to the next model.
                    continue;
                }
                var param = GetDataAccessor().ParameterFactory.TelsatixBuilders.CreateSpecificParameters(specificCodeSelectors, specificIndexeses);
                param.PageInfo = specificPageInfo;

                param.Sort = GetDataAccessor().ParameterFactory.Builders.CreateSpecificSort().AddSpecificSort(0, dataModel.SortDirect == SortOrder.Asc ? StringTable.GetString780() : StringTable.GetString779()).Build();//头部传了IndexId,固部传0

                // Models are queried one after another, each awaited before the next starts. A
                // null response gives a message whose DataApiResponse is null, which
                // DataApiSortParser reports as a failure.
                var response = await GetDataAccessor().QueryTelsatixSpecificDataAsync(param, null, builder);
                responseMessage.AddResponses(new List<Weldalio.Core.Interfaces.Response.IResponse> { new DataApiResponseMessage() { DataApiResponse = response?.Value } });
            }
            return responseMessages;
        }


        /// <summary>
        /// 修改为字符串表示
        /// </summary>
        /// <param name="dataModel"></param>
        /// <returns></returns>
        private static ISortQuoteParmeters ModifyTradeClass(ISortQuoteParmeters dataModel)
        {
            // Changes the passed model itself and returns that same instance, so the caller's list
            // entries are modified too.
            dataModel.TradeClass = TradeClassHelper.GetTradeClassKey(dataModel.SortField.FieldTradeClass);
            return dataModel;
        }

        /// <summary>
        /// 获取排序请求参数
        /// </summary>
        /// <param name="dataModelList"></param>
        /// <returns></returns>
        public IList<ISortRequestParam> GetRequestParam(IList<ISortQuoteParmeters> dataModelList)
        {
            // All models go into this one parameter object, so the returned list always holds
            // exactly one entry.
            var param = new SortRequestParam();

            foreach (var parameters in dataModelList)
            {
                IList<ISortQuoteParmeters> sortQuoteParmeterses;
                // DataApiField models go to RequstModels and every other field type goes to
                // UnRequstModels. Input order is kept within each list.
                if (parameters.SortField is DataApiField)
                {
                    sortQuoteParmeterses = param.RequstModels;
                }
                else
                {
                    sortQuoteParmeterses = param.UnRequstModels;
                }

                sortQuoteParmeterses.Add(ModifyTradeClass(parameters));
            }


            return new List<ISortRequestParam> { param };
        }

        /// <summary>
        /// 创建一个指数对象
        /// </summary>
        /// <param name="indexId"></param>
        /// <returns></returns>
        private SpecificIndexes GetSpecificIndexes(string indexId)
        {
            // Built through whichever accessor is current at call time. GetDataAsync maps each
            // index id through this.
            return GetDataAccessor().ParameterFactory.Builders.CreateSpecificIndexes().Build(indexId);
        }

        /// <summary>
        /// Reads DataCenterService.Current on every call, so a change of current service takes
        /// effect on the next call.
        /// </summary>
        internal IDataAccessor GetDataAccessor() => DataCenterService.Current.DataAccessor;

    }

}

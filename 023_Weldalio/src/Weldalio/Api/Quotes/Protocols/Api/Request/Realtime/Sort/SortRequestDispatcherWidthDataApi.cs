/*
 * Dispatches sort requests to the DataApi service. GetRequestParam first splits parameter sets
 * into those sorted by a DataApiField and the rest. GetDataAsync then queries each set in turn and
 * wraps the results for SortParserOperationWidthDataApi. Each query needs a code selector, a page
 * and a sort on the single index taken from the sort field. The call mutates the given parameters:
 * SortCount and TradeClass are written back.
 */
using C = Weldalio.Core;
using D = Weldalio.Core.Interfaces.Dto;
using I = Weldalio.Core.Interfaces.Model;
using J = Weldalio.Core.Protocols;
using R = Weldalio.Core.Interfaces.Response;

using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Sort
{
    using Weldalio.Api.Quotes.Protocols.Api.Define;
    using Weldalio.Api.Quotes.Protocols.Api.Request.Sort;
    using Weldalio.Core;
    using Weldalio.Core.Interfaces.Interface.DataAccess;
    using Weldalio.Core.Interfaces.DataAccess.Business;
    using Weldalio.Core.Interfaces.DataCenter;
    using Weldalio.Core.Interfaces.Interface.Dispatcher;
    using Weldalio.Core.Interfaces.Interface.Param;
    using Weldalio.Core.Interfaces.Model;
    using Weldalio.Core.Interfaces.Parser;
    using Weldalio.Core.Protocols;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class SortRequestDispatcherWidthDataApi : ISortMarketRequestDispatcher
    {
        #region Properties

        // DataApi的默认限制，当SortCount不等于0时，使用SortCount
        private const int LimitCount = 9999;

        /// <summary>
        /// Read on every use, so it always follows the current DataCenterService instance.
        /// </summary>
        internal IDataAccessor DataAccessor => DataCenterService.Current.DataAccessor;

        #endregion

        #region IDispatcher接口实现
        /// <summary>
        /// 行情数据服务
        /// </summary>
        /// <param name="dataModelList"></param>
        /// <returns></returns>
        public async Task<IList<D.IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ISortQuoteParmeters> dataModelList)
        {
            var result = new List<D.IResponseMessage>();

            // Parameter sets are queried one after another, each awaited before the next starts.
            // Result order matches dataModelList.
            foreach (var parmeters in dataModelList)
            {
                var responseMessage = new ResponseMessage();
                result.Add(responseMessage);

                // 数据预处理
                var indexIds = new List<string>();
                // Only a DataApiField contributes an index id. Any other sort field leaves
                // indexIds, and so specificIndexes, empty.
                if (parmeters.SortField is DataApiField dataApiField)
                {
                    indexIds.Add(dataApiField.IndexId);
                }

                // Zero means no limit requested. It is replaced on the caller's object, so
                // SortCount stays 9999 after this call.
                if (parmeters.SortCount == 0)
                {
                    parmeters.SortCount = LimitCount;
                }

                // SortBegin is passed as-is as the page start, and SortCount as the page size.
                var pageParameters = DataAccessor.ParameterFactory.Builders
                    .CreateSpecificPageInfo()
                    .PageSize(parmeters.SortCount)
                    .PageBegin(parmeters.SortBegin)
                    .Build();

                var specificIndexes = indexIds.Select(item => DataAccessor.ParameterFactory.Builders.CreateSpecificIndexes().Build(item)).ToList();

                // Every query carries the current source id in a "Source-Id" header entry.
                var sourceIdDic = new Dictionary<string, string> { { "Source-Id", DataCenterService.Current.SourceId } };

                // 获取数据
                SpecificCodeSelectors codeSelector;
                // Selector precedence is a valid BlockID, then a valid LinkCode, then a non-empty
                // Securities list. Only the first match is used.
                if (parmeters.BlockID != null && !parmeters.BlockID.IsBad)
                {
                    codeSelector = DataAccessor.ParameterFactory.Builders
                                   .CreateSpecificCodeSelectors()
                                   .IncludeBlock(parmeters.BlockID)
                                   .Build();
                }
                else if (!Security.IsNullOrBad(parmeters.LinkCode))
                {
                    var linkSecurity = parmeters.LinkCode;
                    codeSelector = DataAccessor.ParameterFactory.Builders
                                    .CreateSpecificCodeSelectors()
                                    .IncludeBlockCode(parmeters.LinkCode)
                                    .Build();
                }
                else if (parmeters.Securities != null && parmeters.Securities.Any())
                {
                    codeSelector = DataAccessor.ParameterFactory.Builders
                                    .CreateSpecificCodeSelectors()
                                    .IncludeCodes(parmeters.Securities.ToList()).Build();
                }
                else
                {
                    // Returning here stops the whole batch. The result keeps this set's message
                    // with no responses, and later parameter sets are never queried.
                    Core.Protocols.Logger.Error("Sort DataApi: Parameters is error!");
                    return result;
                }

                // Only the code selector and indexes are given here; page and sort are assigned on
                // the returned object.
                var specificParam = DataAccessor.ParameterFactory.TelsatixBuilders
                    .CreateSpecificParameters(codeSelector, specificIndexes, null, null, null);
                specificParam.PageInfo = pageParameters;
                // specificIndexes holds at most one entry, so position 0 is the only one it can
                // address. Descending maps to "desc" and every other direction to "asc".
                specificParam.Sort = DataAccessor.ParameterFactory.Builders
                    .CreateSpecificSort()
                    .AddSpecificSort(0, parmeters.SortDirect == SortOrder.Descending ? "desc" : "asc")
                    .Build();


                // A null result gives a null DataApiResponse below, which the parser reports as
                // InvalidArgument.
                var specificData = await DataAccessor.QueryTelsatixSpecificDataAsync(specificParam, null, sourceIdDic);

                // Each message gets exactly one response, so the parser sees one
                // DataApiResponseMessage per parameter set.
                responseMessage.AddResponses(new List<R.IResponse>
                {
                    new DataApiResponseMessage
                    {
                        DataApiResponse = specificData?.Value
                    }
                });
            }
            return result;
        }

        private static ISortQuoteParmeters GetSingleModel(ISortQuoteParmeters source)
        {
            // The trade class is derived from the sort field and written onto the same object. The
            // cast that follows returns that object unchanged.
            source.TradeClass = source.SortField.FieldTradeClass.GetTradeClassKey();

            return source as ISortQuoteParmeters;
        }

        /// <summary>
        /// 获取请求参数
        /// 把不同类型字段的模型分开存放
        /// </summary>
        /// <param name="dataModelList">数据模型列表</param>
        /// <returns>请求参数列表</returns>
        public IList<ISortRequestParam> GetRequestParam(IList<ISortQuoteParmeters> dataModelList)
        {
            var modle = new SortRequestParam();

            foreach (var item in dataModelList)
            {
                // DataApiField sort fields are routed to RequstModels, all others to
                // UnRequstModels.
                var list = item.SortField is DataApiField ? modle.RequstModels : modle.UnRequstModels;

                list.Add(GetSingleModel(item));
            }

            // All parameter sets go into a single SortRequestParam, so the list always has one
            // element, even when dataModelList is empty.
            return new List<ISortRequestParam>
            {
                modle
            };
        }

        /// <summary>
        /// 有效性
        /// </summary>
        public bool IsEnable { get; set; } = true;


        /// <summary>
        /// 请求者
        /// </summary>
        public Guid OwenerUId { get; set; } = ApiGuids.Sort;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; } = DispatcherDefine.DataApi;
        /// <summary>
        /// 分析器
        /// </summary>
        public ISortParser ParserOperation { get; set; } = new SortParserOperationWidthDataApi();
        #endregion
    }
}

/*
 * Adapts the table widget's data requests onto several backends. Field and sorted field data go
 * through a web table requester, realtime and sort requests go through the context's data
 * accessor, and industry, market, statistics, wencai and telsatix requests go through the new
 * protocol's data center. Most methods build parameters from the table's sort arguments, await one
 * backend call and copy the reply into the table's reply types. Block members are fetched with
 * sorted block requests and cached per block, and RequestStatssortRealtimeV3 uses them to turn
 * excluded blocks into excluded codes.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;
using Weldalio.Api.Quotes.Protocols.Dto.Sort;
using Weldalio.Api.Quotes.Protocols.Telsatix;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Biz.Request;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.Datas.Telsatix;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.Table.Quotation.Internal.Data.Request;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Widgets.WeldalioTableAdapter
{
    public class RequestWrapper : IRequestInterface
    {
        /// <summary>
        /// Cache of block members filled by GetBlocksSecuritiesAsync. Only non-empty member lists
        /// are stored, so an empty block is requested again on every call. Continuations write to
        /// it from pool threads, which is why it is concurrent, and no shown code removes entries.
        /// </summary>
        public IDictionary<Block, List<Security>> DicBlockIdToCacheSecurities { get; } = new ConcurrentDictionary<Block, List<Security>>();
        /// <summary>
        /// Web table requester used by the field, sorted-field and double-type lookups.
        /// IsDoubleFieldCellData recreates it if it is null.
        /// </summary>
        RequestPlatWebTableData _requestPlatWebTableData = new RequestPlatWebTableData();
        public RequestWrapper()
        {
            // Takes a copy of the manager's unsupported ids at construction, so later changes to
            // that list are not seen here.
            UnSurportIds = list_head_scheme_manager.UnSurportIds.ToList();
        }

        public List<uint> UnSurportIds { get; set; }
        /// <summary>
        /// Read from the global context on every use and null when there is no context. The methods
        /// below dereference it directly, so a missing context throws a NullReferenceException.
        /// </summary>
        private IDataAccessor DataAccessor => WeldalioContextHelper.WeldalioContext?.DataAccessor;

        public List<QuoteField> FindFieldByPrimaryKey(Field field)
        {
            // If the requester is null the call is skipped, and this empty list is what the caller
            // gets.
            var listPKField = new List<QuoteField>();
            this._requestPlatWebTableData?.FindFieldByPrimaryKey(field, out listPKField);
            return listPKField;
        }

        public async Task<Dictionary<Security, IDictionary<Field, object>>> GetWebData(IEnumerable<Security> securities, List<Field> quote_fields)
        {
            var dicSecuritiesFields = await this._requestPlatWebTableData?.GetFieldData(securities, quote_fields);
            // Each value is exposed as IDictionary. A null reply is returned as null, not as an
            // empty dictionary.
            if (dicSecuritiesFields != null) { return dicSecuritiesFields.ToDictionary(it => it.Key, it => (IDictionary<Field, object>)it.Value); }
            return null;
        }

        public List<Security> GetSecuritiesByBlockIdAsync(Block block)
        {
            // Returns synchronously with the list InitTransXml gives for the block.
            return InitTransXml.GetSecuritiesByBlockId(block);
        }

        public async Task<ISortMarketReplyData> RequestRelatedSecurities(Security security, int sort_begin, int sort_count, QuoteField sort_field, SortOrder sort_order, string pageId = "", System.DateTime? businessSendTime = null)
        {
            // Ranks securities related to the given one by sort_field in sort_order, returning
            // sort_count rows starting at sort_begin.
            var sortQuoteParameters = DataAccessor.ParameterFactory.Sort.Create(security, sort_field, sort_order, sort_begin, sort_count);
            var repSortDataRelated = await DataAccessor.RequestSortDataAsync(sortQuoteParameters);
            return repSortDataRelated;
        }

        public async Task<ISortMarketReplyData> RequestSortDataAsync(int block_id, ISecuritySortArg sort_args)
        {
            // The block is built from the id alone with an empty name. The field is passed as a
            // QuoteField, or as null when it is another Field type.
            var sortQuoteParameters = DataAccessor.ParameterFactory.Sort.Create(new Block(block_id, ""), sort_args.Field as QuoteField, sort_args.Order, sort_args.Begin, sort_args.Count);
            return await DataAccessor.RequestSortDataAsync(sortQuoteParameters);
        }

        public async Task<ISortMarketReplyData> RequestIndustrySortedSecurities(IEnumerable<Security> securities, ISecuritySortArg args)
        {
            // Adapt To New API
            var requestArgs = new Weldalio.Core.SortArgs(args.Begin, args.Count, args.Order, args.Field);
            // The data center reply is wrapped in SortedCollectionReplyData and copied into a
            // SortMarketReplyData, with the total cast to uint.
            var sortedReplyData = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestIndustrySortedSecuritiesV2(securities, requestArgs), requestArgs);
            var ret_data = new SortMarketReplyData
            {
                securities = sortedReplyData.securities,
                Total = (uint)sortedReplyData.total,
            };

            return ret_data;
        }

        public async Task<IRealtimeReplyData> RequestQuoteFieldData(IEnumerable<Security> securities, IEnumerable<QuoteField> reqFields)
        {
            // Adapt To New API
            var quoteParameters = DataAccessor.ParameterFactory.Realtime.Create(securities.ToList(), reqFields.ToList());
            var reply = await DataAccessor.RequestRealtimeDataAsync(quoteParameters);
            return reply;
        }

        public async Task<ISortMarketReplyData> RequestMarketSecurityListAsync(Market market, int sort_begin, int sort_count, Field sort_field, SortOrder sort_order)
        {
            // Adapt To New API
            var reply = new MarketListReplyData(await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, sort_begin, sort_count, sort_field, sort_order));
            // Same copy as the industry request, but the total comes from total_count.
            var ret_data = new SortMarketReplyData
            {
                securities = reply.securities,
                Total = (uint)reply.total_count,
            };

            return ret_data;
        }

        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="Codes">代码集合</param>
        /// <param name="fields">字段集合</param>
        /// <param name="sortField">排序字段</param>
        /// <param name="sortOrder">排序规则</param>
        /// <param name="sortCount">排序个数</param>
        /// <param name="sortCountBegin">排序规则BEGIN</param>
        /// <returns></returns>
        public async Task<Dictionary<Security, IDictionary<Field, object>>> GetWebSortedData(IEnumerable<Security> Codes, List<Field> fields, Field sortField, SortOrder sortOrder, int sortCount, int sortCountBegin)
        {
            // Same conversion as GetWebData, applied to data already sorted and paged by the
            // requester.
            var dicSecuritiesFields = await this._requestPlatWebTableData?.GetFieldDataBySorted(Codes, fields, sortField, sortOrder, sortCount, sortCountBegin);
            if (dicSecuritiesFields != null) { return dicSecuritiesFields.ToDictionary(it => it.Key, it => (IDictionary<Field, object>)it.Value); }
            return null;
        }

        /// <summary>
        /// 返回字段是否是double字段
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public bool IsDoubleFieldCellData(int Id)
        {
            // Makes sure a requester exists before it is asked.
            if (_requestPlatWebTableData == null)
            {
                _requestPlatWebTableData = new RequestPlatWebTableData();
            }

            return _requestPlatWebTableData?.IsDoubleFieldCellData(Id) ?? false;
        }


        public async Task<ITelsatixReplyData> RequestTelsatixDataWithCookie(IEnumerable<Security> securities, IEnumerable<TelsatixField> iwencaiList)
        {
            // Cookies are bound to the telsatix business domain, so they are sent only with requests
            // to that host.
            var domain = DataCenterService.Current.GetBusinessUrl(ApiBusinessType.telsatix);
            // Cookies are read fresh on each call and placed in a container scoped to the telsatix
            // domain.
            var cookies = await UGCHelpers.GetCookies();
            var cookieContainer = UGCHelpers.MakeCookieContainer(cookies, domain);
            // The securities are sent as an explicit code range, and each field contributes its
            // DataId.
            return await NewProtocol.DataCenter.RequestTelsatixDataWithCookie(new TelsatixRequestModel
            {
                Include = new CodesTelsatixRequestRangeInfo
                {
                    Codes = securities
                },
                DataIds = iwencaiList.Select(f => f.DataId),
            }, cookieContainer);
        }

        public async Task<(IDictionary<Security, Dictionary<Field, object>>, int)> RequestStatssortRealtimeV3(IEnumerable<string> ReMarketes, IEnumerable<string> ReCodeListes, ISecuritySortArg sortArgs)
        {

            // The exclusion list collects code strings from two sources: the explicit
            // ExcludeCodes, then every member of the ExcludeBlock blocks. Duplicates are not
            // removed.
            var listExcludeCodes = new List<string>();
            if (sortArgs.ExcludeCodes != null)
            {
                listExcludeCodes.AddRange(sortArgs.ExcludeCodes.Select(item => item.Code.ToString()).ToList());
            }
            HxStatsReplyDataV3 statsSortRealtimeReplyData;
            if (sortArgs.ExcludeBlock != null && sortArgs.ExcludeBlock.Any())
            {
                // Block members must be resolved before the statistics request, because they
                // become part of its exclusion list.
                var filterSecuritiesTask = GetFilterListSecuritiesParallel(sortArgs.ExcludeBlock);
                var blockExcludeCodeList = await filterSecuritiesTask;
                listExcludeCodes.AddRange(blockExcludeCodeList);
            }
            // The markets and code lists pass through unchanged. The reply wrapper supplies both
            // the data and the total count returned as the tuple.
            statsSortRealtimeReplyData = new HxStatsReplyDataV3(await NewProtocol.DataCenter.RequestStatssortRealtimeV3(ReMarketes, ReCodeListes, new Weldalio.Core.SortArgs(sortArgs.Begin, sortArgs.Count, sortArgs.Order, sortArgs.Field), listExcludeCodes));
            return (statsSortRealtimeReplyData.Data, statsSortRealtimeReplyData.TotalCount);
        }
        private async Task<List<string>> GetFilterListSecuritiesParallel(IEnumerable<Block> excludeBlockIds)
        {
            return (await GetBlocksSecuritiesAsync(excludeBlockIds.ToList())).Select(s => s.Code.ToString()).ToList();
        }
        /// <summary>
        /// Cached blocks are added to the result at once, and the other blocks are requested in
        /// parallel. Cached members therefore come first, then the requested blocks in list order,
        /// since WhenAll keeps task order. Members shared by several blocks appear more than once.
        /// </summary>
        private async Task<List<Security>> GetBlocksSecuritiesAsync(List<Block> listBlocks)
        {
            var securities = new List<Security>();
            var tasks = new List<Task<List<Security>>>();
            foreach (var block in listBlocks)
            {
                if (DicBlockIdToCacheSecurities.TryGetValue(block, out var list))
                {
                    securities.AddRange(list);
                    continue;
                }

                // Members are requested with begin 0, count 0 and ascending full-code order, and
                // the returned list is what gets cached.
                var sortArgs = new Weldalio.Table.SortArgs(0, 0, SortOrder.ASCEND, QuoteFields.full_code);//use full code
                tasks.Add(BlockSortedAsync(block.id, sortArgs).ContinueWith(t =>
                {
                    // If the block request faulted, t.Result rethrows, and the WhenAll below then
                    // faults as well.
                    var result = t.Result;
                    if (result != null)
                    {
                        // A null reply or an empty member list yields an empty list and is not
                        // cached.
                        if ((result.Securities != null) && result.Securities.Any())
                        {
                            var dlist = result.Securities.ToList();
                            // The indexer overwrites any entry another concurrent call stored for
                            // the same block.
                            DicBlockIdToCacheSecurities[block] = dlist;
                            return dlist;
                        }
                    }
                    return new List<Security>();
                }));
                //券商研报可能会返回空表，因此先继续
            }
            foreach (var result in await Task.WhenAll(tasks))
            {
                securities.AddRange(result);
            }
            return securities;
        }



        public async Task<WencaiResponseData> RequestWencaiRealtime(IEnumerable<Security> securities, IEnumerable<string> fields, IEnumerable<string> indexs, IEnumerable<string> timespan, string pageId = "", System.DateTime? businessSendTime = null)
        {
            var repSortDataRelated = new Weldalio.Core.WencaiRealtimeReplyData(await NewProtocol.DataCenter.RequestWencaiRealtime(securities, fields, indexs, timespan, pageId, businessSendTime: businessSendTime));
            // Copies the wrapped reply's securities, data and not-replied fields into the table's
            // response type.
            return new WencaiResponseData { Securities = repSortDataRelated.securities, Data = repSortDataRelated.data, NotReplyedFields = repSortDataRelated.notReplyedFields };

        }

        public async Task<TableSortedResult> SecuriteisSortedAsync(IEnumerable<Security> securities, ISecuritySortArg sort_args, bool isSortAll = false)
        {
            // The sort is built with no exclude option and no exclude blocks. Only the explicit
            // exclude codes are passed, as code strings, or null when there are none.
            var data = await SortHelper.SecuriteisSortedAsync(securities, new Weldalio.Core.SortArgs(sort_args.Begin, sort_args.Count, sort_args.Order, sort_args.Field, ExcludeOption.None, sort_args.ExcludeCodes?.Select(sec => sec.Code.ToString()).ToList(), ExcludeBlockIds.None), isSortAll);
            var tableResultData = new TableSortedResult
            {
                TotalCount = data.TotalCount,
                Securities = data.Securities.ToList()
            };

            return tableResultData;
        }

        public async Task<TableSortedResult> BlockSortedAsync(int blockId, ISecuritySortArg sort_args)
        {
            // The helper's securities are copied into a new list for the table result.
            var data = await SortHelper.BlockSortedAsync(blockId, sort_args);
            var tableResultData = new TableSortedResult
            {
                TotalCount = data.TotalCount,
                Securities = data.Securities.ToList()
            };

            return tableResultData;
        }

        public Task<IEnumerable<Security>> GetSecurityByBlockId(Block block, string BlockNameOrBlockId)
        {
            return InitTransXml.GetSecurity(block, BlockNameOrBlockId);
        }

        public IEnumerable<Security> QueryStockLinkCode(Security security)
        {
            // Delegates the linked-code lookup to the shared graph instance.
            return NewUndirectedGraph.Instance.Query(security);
        }

        public IEnumerable<Security> QueryStockLinkCodes(IEnumerable<Security> Securities)
        {
            return NewUndirectedGraph.Instance.Query(Securities);
        }
    }

}

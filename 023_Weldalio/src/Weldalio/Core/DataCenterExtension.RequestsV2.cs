/*
 * Turns a list of quote fields into batched request descriptions and sends them through
 * DataCenter, with thin wrappers for candle and sorted-list queries. BuildRequestInfos splits
 * fields into groups. Each group is tied to one slot of a request-id table chosen by
 * DataSourceKind, and some groups get date_time added. The realtime entry points first build
 * Primary batches from the requested fields. They then append batches for the base fields that
 * CalculatorCenter links to industry fields, merging batches that share a request id and first
 * field. The candle and sort methods mostly unpack arguments and delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Cache;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {
        /// <summary>
        /// 根据当前拥有的fields，返回需要重新请求的fields
        /// </summary>
        private static List<QuoteFieldRequestInfo> BuildRequestInfos(IEnumerable<QuoteField> fields, DataSourceKind type)
        {
            // Fields fall into five groups, and each non-empty group becomes one
            // QuoteFieldRequestInfo, so empty input gives an empty list. Output order and slots
            // are: HQ on [0], HQ finance on [1], quantity on [2], DQLTG on [1], close-only on [3].
            // Example for Primary with {prev_close, DQLTG}: it yields [date_time, DQLTG] on slot
            // 1, then the sorted date_time and prev_close on slot 3.
            List<QuoteFieldRequestInfo> requestInfos = new List<QuoteFieldRequestInfo>();
            //确定要拉取的数据
            List<QuoteField> hqFields = new List<QuoteField>();
            List<QuoteField> hqFinanceFields = new List<QuoteField>();
            List<QuoteField> quantityFields = new List<QuoteField>();
            List<QuoteField> hqOnlyCloseFields = new List<QuoteField>();
            List<QuoteField> existSimpleFinanceFields = new List<QuoteField>();


            foreach (QuoteField item in fields)
            {
                //高行情
                if (item.IsBelongsToHQ())
                {
                    // For Primary and Secondary, date_time is skipped here because it is inserted
                    // once into the HQ batch below. For Unset it stays an ordinary HQ field.
                    if (item.Equals(QuoteFields.date_time) && (type == DataSourceKind.Primary || type == DataSourceKind.Secondary))
                    {
                        continue;
                    }
                    else if ((item.Equals(QuoteFields.prev_close) || item.Equals(QuoteFields.pre_settlement)) && type == DataSourceKind.Primary)
                    {
                        // Only for Primary do prev_close and pre_settlement get their own batch on
                        // request_ids[3]. For other kinds they join the regular HQ batch.
                        hqOnlyCloseFields.Add(item);
                    }
                    else
                    {
                        hqFields.Add(item);
                    }
                }
                //高财务
                else if (item.IsBelongsToHQFinance())
                {
                    // Secondary requests carry no HQ finance fields at all, DQLTG included.
                    if (type == DataSourceKind.Secondary)
                    {
                        continue;
                    }
                    else if (item.FieldID == QuoteFields.DQLTG.FieldID)
                    {
                        // DQLTG is matched by FieldID, and the QuoteFields.DQLTG instance is
                        // stored. It ends up in a batch separate from the other finance fields,
                        // although both use request_ids[1].
                        existSimpleFinanceFields.Add(QuoteFields.DQLTG);
                    }
                    else
                    {
                        hqFinanceFields.Add(item);
                    }
                }
                else
                {
                    // Any field that is neither HQ nor HQ finance lands in the quantity group.
                    quantityFields.Add(item);
                }
            }


            // Unset keeps DefaultRequestIds. Slot [3] is read only when the close-only group has
            // items, which happens only for Primary. The Default and Secondary tables are
            // therefore indexed at most up to [2].
            List<int> request_ids = DefaultRequestIds;
            if (type == DataSourceKind.Primary)
            {
                request_ids = FirstModeRequestIds;
            }
            if (type == DataSourceKind.Secondary)
            {
                request_ids = SecondModeRequestIds;
            }


            if (hqFields.Any())
            {
                // date_time was skipped above for these kinds, so the IndexOf check always finds
                // it absent and it is inserted. Sort then places it by QuoteField's own ordering,
                // which need not be first.
                if ((type == DataSourceKind.Primary || type == DataSourceKind.Secondary) && hqFields.IndexOf(QuoteFields.date_time) < 0)
                {
                    hqFields.Insert(0, QuoteFields.date_time);
                }
                hqFields.Sort();
                // The sorted list is stored as the batch's request_ids, so its smallest field
                // becomes the first element used as a merge key elsewhere.
                requestInfos.Add(new QuoteFieldRequestInfo { request_ids = hqFields, request_id = request_ids[0] });
            }
            //高财务
            if (hqFinanceFields.Any())
            {
                // Only Primary adds date_time to finance. Secondary never reaches this group, and
                // Unset gets no date_time.
                if (type == DataSourceKind.Primary)
                {
                    hqFinanceFields.Insert(0, QuoteFields.date_time);
                }
                hqFinanceFields.Sort();
                // Distinct drops any field listed twice, including the inserted date_time if it
                // was already in the group.
                requestInfos.Add(new QuoteFieldRequestInfo { request_ids = hqFinanceFields.ToList().Distinct().ToList(), request_id = request_ids[1] });
            }
            //量
            if (quantityFields.Any())
            {
                // Unlike the finance groups, Secondary also gets date_time here. This list is
                // sorted but not deduplicated.
                if (type == DataSourceKind.Primary || type == DataSourceKind.Secondary)
                {
                    quantityFields.Insert(0, QuoteFields.date_time);
                }
                quantityFields.Sort();
                QuoteFieldRequestInfo test = new QuoteFieldRequestInfo { request_ids = quantityFields, request_id = request_ids[2] };
                requestInfos.Add(test);
            }
            if (existSimpleFinanceFields.Any())
            {
                if (type == DataSourceKind.Primary)
                {
                    existSimpleFinanceFields.Insert(0, QuoteFields.date_time);
                }
                // This batch is not sorted. It contains DQLTG and, for Primary, date_time, so
                // repeated entries collapse to one through Distinct.
                requestInfos.Add(new QuoteFieldRequestInfo { request_ids = existSimpleFinanceFields.ToList().Distinct().ToList(), request_id = request_ids[1] });
            }
            if (hqOnlyCloseFields.Any())
            {
                if (type == DataSourceKind.Primary)
                {
                    // Only Primary fills this group, so this condition is always true when
                    // reached.
                    hqOnlyCloseFields.Insert(0, QuoteFields.date_time);
                }
                hqOnlyCloseFields.Sort();
                requestInfos.Add(new QuoteFieldRequestInfo { request_ids = hqOnlyCloseFields, request_id = request_ids[3] });
            }
            return requestInfos;
        }
        /// <summary>
        /// For each field found in IndustryFields, collects the base ids from GetCalcBaseRelatedIds
        /// into calcBaseIds without repeats. If securities is non-empty, it then builds Unset
        /// batches from them. calcBaseIds grows across iterations, so the batches rebuilt for a
        /// later industry field also hold earlier base ids. The result is empty when no field is an
        /// industry field or securities is empty.
        /// </summary>
        public static List<QuoteFieldRequestInfo> ResetSpeicalClaculatorIds(IEnumerable<Security> securities, List<QuoteField> fields)
        {
            List<QuoteFieldRequestInfo> fieldRequestInfos = new List<QuoteFieldRequestInfo>();
            List<QuoteField> needingCalcFields = fields.Where(item => IndustryFields.Contains(item)).ToList();
            if (needingCalcFields.Any())
            {
                List<QuoteField> calcBaseIds = new List<QuoteField>();
                foreach (QuoteField needCalcFileteItem in needingCalcFields)
                {
                    //验证并自动添加计算公式所需要的基础字段
                    var unfindflags = CalculatorCenter.GetCalcBaseRelatedIds(needCalcFileteItem);
                    foreach (var calcItemId in unfindflags)
                    {
                        if (calcBaseIds.IndexOf(calcItemId) < 0)
                        {
                            calcBaseIds.Add(calcItemId);
                        }
                    }
                    // securities is materialized and the graph query rerun on every iteration.
                    if (securities.ToList().Count > 0)
                    {
                        List<Security> newSecurities = NewUndirectedGraph.Instance.Query(securities).ToList();
                        // Unset means no date_time is inserted, finance fields are kept, and close
                        // fields stay in the HQ batch on DefaultRequestIds.
                        List<QuoteFieldRequestInfo> realTimeRequestInfos = BuildRequestInfos(calcBaseIds.ToList(), DataSourceKind.Unset);
                        if (realTimeRequestInfos.Any())
                        {
                            foreach (var item in realTimeRequestInfos)
                            {
                                // Every batch from this pass is tied to the same queried
                                // securities.
                                item.securities = newSecurities;
                                if (fieldRequestInfos.Count > 0)
                                {
                                    try
                                    {
                                        // Two batches count as the same when their first field and
                                        // request_id match. If First() throws on an empty
                                        // request_ids list, the catch adds the batch unmerged.
                                        QuoteFieldRequestInfo findQuoteFieldRequestInfo = fieldRequestInfos.Find(v => v.request_ids.First().Equals(item.request_ids.First()) && v.request_id == item.request_id);
                                        if (findQuoteFieldRequestInfo != null)
                                        {
                                            findQuoteFieldRequestInfo.Merge(item);
                                        }
                                        else
                                        {
                                            fieldRequestInfos.Add(item);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        fieldRequestInfos.Add(item);
                                    }
                                }
                                else
                                {
                                    fieldRequestInfos.Add(item);
                                }
                            }
                        }
                    }
                }
            }
            return fieldRequestInfos;
        }
        /// <summary>
        /// 重设需要请求的计算数据
        /// </summary>
        public static List<QuoteFieldRequestInfo> ResetClaculatorIds(List<QuoteField> fields, bool isPush = false)
        {
            List<QuoteFieldRequestInfo> fieldRequestInfos = new List<QuoteFieldRequestInfo>();
            List<QuoteField> needingCalcFields = fields.Where(item => IndustryFields.Contains(item)).ToList();
            if (needingCalcFields.Any())
            {
                foreach (QuoteField needCalcFileteItem in needingCalcFields)
                {
                    // Remove drops only the first occurrence of the field.
                    fields.Remove(needCalcFileteItem);
                    //验证并自动添加计算公式所需要的基础字段
                    var unfindflags = CalculatorCenter.GetCalcBaseIds(needCalcFileteItem);
                    foreach (var calcItemId in unfindflags)
                    {
                        if (fields.IndexOf(calcItemId) < 0)
                        {
                            fields.Add(calcItemId);
                        }
                    }
                    //验证需要计算的请求人
                    var calcrealtedinfos = CalculatorCenter.GetCalcReleatedCodeInfos(needCalcFileteItem);
                    // With isPush, each related code info becomes one entry with its own
                    // securities and fields and no request_id set. Otherwise its fields are split
                    // by BuildRequestInfos with Unset and merged using the same first-field and
                    // request_id key.
                    foreach (var item in calcrealtedinfos)
                    {
                        if (isPush)
                        {
                            fieldRequestInfos.Add(new QuoteFieldRequestInfo
                            {
                                securities = item.Securities.ToList(),
                                request_ids = item.Fields.ToList()
                            });
                        }
                        else
                        {
                            // These batches are built from the related info's fields, not from the
                            // caller's list.
                            List<QuoteFieldRequestInfo> realTimeRequestInfos = BuildRequestInfos(item.Fields, DataSourceKind.Unset);
                            if (realTimeRequestInfos.Any())
                            {
                                foreach (var realTimeRequestItem in realTimeRequestInfos)
                                {
                                    // Securities come from the related code info, not from the
                                    // caller.
                                    realTimeRequestItem.securities = item.Securities.ToList();
                                    if (fieldRequestInfos.Count > 0)
                                    {
                                        try
                                        {
                                            QuoteFieldRequestInfo findQuoteFieldRequestInfo = fieldRequestInfos.Find(v => v.request_ids.First().Equals(realTimeRequestItem.request_ids.First()) && v.request_id == realTimeRequestItem.request_id);
                                            if (findQuoteFieldRequestInfo != null)
                                            {
                                                findQuoteFieldRequestInfo.Merge(realTimeRequestItem);
                                            }
                                            else
                                            {
                                                fieldRequestInfos.Add(realTimeRequestItem);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            fieldRequestInfos.Add(realTimeRequestItem);
                                        }
                                    }
                                    else
                                    {
                                        fieldRequestInfos.Add(realTimeRequestItem);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return fieldRequestInfos;
        }
        #region 实时行情
        /// <summary>
        /// Wraps the single security in a list and forwards to the list overload. traceId is left
        /// at its default.
        /// </summary>
        public static async Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(this DataCenter data_center, Security security, IEnumerable<QuoteField> req_fields, string pageId = "", DateTime? businessSendTime = null)
        {
            return await data_center.RequestRealtimeV2(new List<Security> { security }, req_fields, pageId, businessSendTime);
        }

        /// <summary>
        /// Securities are converted and then passed through the graph query before any batch is
        /// built. Primary batches, calc batches and special calc batches are then concatenated in
        /// that order into one QueryArgs. The batches from the two calc helpers carry their own
        /// securities lists.
        /// </summary>
        public static async Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(this DataCenter data_center, IEnumerable<Security> securities, IEnumerable<QuoteField> reqFields, string pageId = "", DateTime? businessSendTime = null, string traceId = "")
        {
            List<Security> newSecurities = ConvertMarket.TranAlgorithm(securities);
            List<QuoteField> fields = reqFields.ToList();
            newSecurities = NewUndirectedGraph.Instance.Query(newSecurities).ToList();
            // Batches are built from the original list, so the industry fields themselves are
            // requested as well.
            List<QuoteFieldRequestInfo> requestInfos = BuildRequestInfos(fields, DataSourceKind.Primary);
            // ResetClaculatorIds gets a copy, so fields still holds the industry fields when
            // ResetSpeicalClaculatorIds reads them below.
            IEnumerable<QuoteFieldRequestInfo> calcRequestInfos = ResetClaculatorIds(fields.ToList());
            requestInfos.AddRange(calcRequestInfos);
            //重置计算公式所需id
            IEnumerable<QuoteFieldRequestInfo> speicalCalcRequestInfos = ResetSpeicalClaculatorIds(newSecurities, fields);
            requestInfos.AddRange(speicalCalcRequestInfos);
            // A single Request call carries every batch.
            return await data_center.Request(new QueryArgs { securities = newSecurities, requestInfo = requestInfos, pageId = pageId, businessSendTime = businessSendTime, traceId = traceId });
        }
        /// <summary>
        /// Builds batches exactly like the list RequestRealtimeV2 but sends no traceId. It returns
        /// the DataResponseV2WithCacheInfo from RequestRealTimeWithCache.
        /// </summary>
        public static async Task<DataResponseV2WithCacheInfo> RequestRealTimeV2WithCache(this DataCenter dataCenter, IEnumerable<Security> securities, IEnumerable<QuoteField> reqFields, string pageId = "", DateTime? businessSendTime = null)
        {
            var newSecurities = ConvertMarket.TranAlgorithm(securities);
            List<QuoteField> fields = reqFields.ToList();
            newSecurities = NewUndirectedGraph.Instance.Query(newSecurities).ToList();
            List<QuoteFieldRequestInfo> requestInfos = BuildRequestInfos(fields, DataSourceKind.Primary);
            var calcRequestInfos = ResetClaculatorIds(fields.ToList());
            requestInfos.AddRange(calcRequestInfos);
            var speicalCalcRequestInfos = ResetSpeicalClaculatorIds(newSecurities, fields);
            requestInfos.AddRange(speicalCalcRequestInfos);

            var queryArg = new QueryArgs { securities = newSecurities, requestInfo = requestInfos, pageId = pageId, businessSendTime = businessSendTime };
            return await dataCenter.RequestRealTimeWithCache(queryArg);
        }

        /// <summary>
        /// Uses an explicit id for DataCenter.Request and skips the conversion and graph query, so
        /// securities reach QueryArgs as given. ResetSpeicalClaculatorIds still runs the graph
        /// query for its own batches.
        /// </summary>
        public static async Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(this DataCenter data_center, int id, IEnumerable<Security> securities, IEnumerable<QuoteField> fields, string pageId = "", DateTime? businessSendTime = null, string traceId = "")
        {
            List<QuoteFieldRequestInfo> requestInfos = BuildRequestInfos(fields?.ToList(), DataSourceKind.Primary);
            IEnumerable<QuoteFieldRequestInfo> calcRequestInfos = ResetClaculatorIds(fields?.ToList());
            requestInfos.AddRange(calcRequestInfos);
            IEnumerable<QuoteFieldRequestInfo> speicalCalcRequestInfos = ResetSpeicalClaculatorIds(securities, fields?.ToList());
            requestInfos.AddRange(speicalCalcRequestInfos);
            return await data_center.Request(id, new QueryArgs { securities = securities?.ToList(), requestInfo = requestInfos, pageId = pageId, businessSendTime = businessSendTime, traceId = traceId });
        }
        /// <summary>
        /// 请求期权策略
        /// </summary>
        public static async Task<IEnumerable<DataResponseV2>> RequestOptionArg(this DataCenter data_center, IEnumerable<Security> securities, IEnumerable<QuoteField> fields, string pageId = "", DateTime? businessSendTime = null)
        {
            // Sends one batch under REQUEST_ID_OPTION_ARG with the fields in caller order: no
            // grouping, sorting or date_time insertion.
            return await data_center.Request(new QueryArgs { securities = securities.ToList(), requestInfo = new List<QuoteFieldRequestInfo> { new QuoteFieldRequestInfo { request_id = REQUEST_ID_CONSTANTS.REQUEST_ID_OPTION_ARG, request_ids = fields.ToList() } }, pageId = pageId, businessSendTime = businessSendTime });
        }
        /// <summary>
        /// 请求期权策略
        /// </summary>
        public static async Task<DataResponseV2> RequestOptionArg(this DataCenter data_center, Market market, IEnumerable<Code> codes, IEnumerable<QuoteField> fields, string pageId = "", DateTime? businessSendTime = null)
        {
            // Both lists are materialized before delegating to RequestOptionArgV2.
            return await data_center.RequestOptionArgV2(market, codes.ToList(), fields.ToList(), pageId, businessSendTime);
        }
        #endregion
        #region k线

        /// <summary>
        /// Count form: Period is cast to uint. end_time goes in the slot that the range form uses
        /// for start_time, and the slot after it is empty. A null rights_args sends a null right
        /// and a null method.
        /// </summary>
        public static async Task<IEnumerable<DataResponseV2>> RequestCandleV2(this DataCenter data_center, Security security, Period period, long count, string end_time, IEnumerable<QuoteField> fields, RightArgs rights_args, string pageId = "", DateTime? businessSendTime = null)
        {
            return await data_center.RequestSingleCandleV2(security, (uint)period, count, end_time, "", fields?.ToList(), rights_args?.Right, rights_args?.R_OptMethod, pageId, businessSendTime);
        }
        /// <summary>
        /// Range form: count is null and both times pass through unchanged.
        /// </summary>
        public static async Task<IEnumerable<DataResponseV2>> RequestCandleV2(this DataCenter data_center, Security security, Period period, string start_time, string end_time, IEnumerable<QuoteField> fields, RightArgs rights_args, string pageId = "", DateTime? businessSendTime = null)
        {
            return await data_center.RequestSingleCandleV2(security, (uint)period, null, start_time, end_time, fields?.ToList(), rights_args?.Right, rights_args?.R_OptMethod, pageId, businessSendTime);
        }
        /// <summary>
        /// Count form taking a raw period and rights strings. end_time is turned into its decimal
        /// string before delegating.
        /// </summary>
        public static async Task<IEnumerable<DataResponseV2>> RequestCandleV2(this DataCenter data_center, Security security, uint period, long count, long end_time, IEnumerable<QuoteField> fields, string Right, string Rights_Opt, string pageId = "", DateTime? businessSendTime = null)
        {
            return await data_center.RequestSingleCandleV2(security, period, count, end_time.ToString(), "", fields?.ToList(), Right, Rights_Opt, pageId, businessSendTime);
        }
        /// <summary>
        /// Range form taking a raw period and rights strings, with count null.
        /// </summary>
        public static async Task<IEnumerable<DataResponseV2>> RequestCandleV2(this DataCenter data_center, Security security, uint period, string start_time, string end_time, IEnumerable<QuoteField> fields, string Right, string Rights_Opt, string pageId = "", DateTime? businessSendTime = null)
        {
            return await data_center.RequestSingleCandleV2(security, period, null, start_time, end_time, fields?.ToList(), Right, Rights_Opt, pageId, businessSendTime);
        }

        /// <summary>
        /// CheckDateTimeV2 may rewrite start_time and end_time through ref before they are copied
        /// into the arguments. count stays null, so the time range sets the window. fields must be
        /// non-null for ToList. ConfigureAwait(false) keeps the continuation off the caller's
        /// context.
        /// </summary>
        private static async Task<DataResponseV2> RequestCandleInternal(this DataCenter center, int id, Security security, uint period, string start_time, string end_time, IEnumerable<QuoteField> fields, string rights_args, string rights_method, string pageId = "", DateTime? businessSendTime = null)
        {
            CheckDateTimeV2(ref start_time, ref end_time);
            var newSecurity = ConvertMarket.TranAlgorithm(security);
            QuoteQueryArgs queryArgV2 = new QuoteQueryArgs
            {
                security = newSecurity,
                count = null,
                period = period,
                end_time = end_time,
                start_time = start_time,
                fields = fields.ToList(),
                rights_args = rights_args,
                rights_method = rights_method,
                pageId = pageId,
                businessSendTime = businessSendTime
            };
            return await center.RequestSingleCandleDataV2(id, queryArgV2).ConfigureAwait(false);
        }

        /// <summary>
        /// Count form of the method above: CheckDateTimeV3 may adjust end_time, which is then
        /// stored as a string with an empty start_time.
        /// </summary>
        private static async Task<DataResponseV2> RequestCandleTicksInternal(this DataCenter center, int id, Security security, uint period, long count, long end_time, IEnumerable<QuoteField> fields, string rights_args, string rights_method, string pageId = "", DateTime? businessSendTime = null)
        {
            CheckDateTimeV3(ref end_time);
            var newSecurity = ConvertMarket.TranAlgorithm(security);
            QuoteQueryArgs queryArgV2 = new QuoteQueryArgs
            {
                security = newSecurity,
                count = count,
                period = period,
                end_time = end_time.ToString(),
                start_time = "",
                fields = fields.ToList(),
                rights_args = rights_args,
                rights_method = rights_method,
                pageId = pageId,
                businessSendTime = businessSendTime
            };
            return await center.RequestSingleCandleDataV2(id, queryArgV2).ConfigureAwait(false);
        }

        #endregion

        #region 排序
        /// <summary>
        /// Unpacks SortArgs into begin, count, field and order, with an empty string in the
        /// argument after the order. It returns the sequence from RequestSortedSecuritiesDataV2.
        /// </summary>
        public static async Task<IEnumerable<DataResponseV2>> RequestSortedSecuritiesV2(this DataCenter data_center, IEnumerable<Security> securities, SortArgs sort_args, string pageId = "", DateTime? businessSendTime = null)
        {
            return await data_center.RequestSortedSecuritiesDataV2(securities?.ToList(), sort_args.sortBegin, sort_args.sortCount, sort_args.field, sort_args.order, "", pageId, businessSendTime);
        }

        /// <summary>
        /// The same call with explicit sort arguments, returning a single DataResponseV2.
        /// </summary>
        public static async Task<DataResponseV2> RequestSortedSecuritiesV2(this DataCenter data_center, IEnumerable<Security> securities, int sort_begin, int sort_count, QuoteField sort_field, SortOrder sort_order, string pageId = "", DateTime? businessSendTime = null)
        {
            return await data_center.RequestSortedSecuritiesDataV2(securities?.ToList(), sort_begin, sort_count, sort_field, sort_order, "", pageId, businessSendTime);
        }
        /// <summary>
        /// Block sort built from SortArgs. sort_args must be non-null, since its members are read
        /// directly.
        /// </summary>
        public static async Task<DataResponseV2> RequestSortedCollectionV2(this DataCenter data_center, int block_id, SortArgs sort_args, string pageId = "", DateTime? businessSendTime = null)
        {
            return await data_center.RequestSortedCollectionDataV2(block_id, sort_args.sortBegin, sort_args.sortCount, sort_args.field, sort_args.order, pageId, businessSendTime);
        }
        /// <summary>
        /// Forwards the block id, sort window, field, order and page details to
        /// RequestSortedCollectionDataV2.
        /// </summary>
        public static async Task<DataResponseV2> RequestSortedCollectionV2(this DataCenter data_center, int block_id, int sort_begin, int sort_count, QuoteField sort_field, SortOrder sort_order, ExcludeOption exclude_option, IEnumerable<string> exclude_codes, ExcludeBlockIds exclude_block_ids, string pageId = "", DateTime? businessSendTime = null)
        {
            return await data_center.RequestSortedCollectionDataV2(block_id, sort_begin, sort_count, sort_field, sort_order, pageId, businessSendTime);
        }

        /// <summary>
        /// Sorted content of one block, with the arguments passed unchanged to
        /// RequestSortedBlockContentDataV2.
        /// </summary>
        public static async Task<DataResponseV2> RequestSortedBlockContentV2(this DataCenter data_center, int block_id, int sort_begin, int sort_count, QuoteField sort_field, SortOrder sort_order, string pageId = "", DateTime? businessSendTime = null)
        {
            return await data_center.RequestSortedBlockContentDataV2(block_id, sort_begin, sort_count, sort_field, sort_order, pageId, businessSendTime);
        }
        #endregion
    }
}

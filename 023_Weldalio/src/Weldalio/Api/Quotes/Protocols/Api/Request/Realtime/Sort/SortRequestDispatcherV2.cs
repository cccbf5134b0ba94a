/*
 * Routes each set of V2 sort parameters to one of three queries. These are a block sort (by
 * industry or through the block server), a sort of securities related to a link code, or a sort of
 * an explicit security list. Every parameter set gets its own message in the result, in input
 * order, and the message stays empty when no branch applies. The block-server path builds a
 * key=value request with the sort window, field, order and exclusions, adding a period line for
 * fields in the year-period list. GetRequestParam separately stamps each model with its
 * trade-class key and bundles them all into one request parameter.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.Sort;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Sort
{
    internal class SortRequestDispatcherV2 : ISortMarketRequestDispatcher, IDataDispatcher
    {
        #region ISortMarketRequestDispatcher

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ISortQuoteParmeters> dataModelList)
        {
            var result = new List<IResponseMessage>();
            foreach (var parmeters in dataModelList)
            {
                var message = new ResponseMessage();
                // The message is added before any request is made, so parameters that match no
                // branch still hold an empty slot in the result.
                result.Add(message);
                // The checks are ordered: a valid BlockID wins over a LinkCode, and both win over
                // an explicit security list.
                if (parmeters.BlockID != null && !parmeters.BlockID.IsBad)
                {
                    //需排序的板块
                    var responses = await RequestSortedCollection(dataCenter as DataCenter, parmeters
                        , new SortArgs(parmeters.SortBegin, parmeters.SortCount, parmeters.SortDirect, parmeters.SortField));

                    message.Body.DataResponses.Add(responses);
                }
                else if (!Security.IsNullOrBad(parmeters.LinkCode))
                {
                    // 关联板块
                    var responses = await DataCenterExtension.RequestRelatedSecuritiesV2(dataCenter as DataCenter, parmeters.LinkCode,
                    parmeters.SortBegin, parmeters.SortCount, parmeters.SortField, parmeters.SortDirect);
                    message.Body.DataResponses.Add(responses);
                }
                else if (parmeters.Securities != null && parmeters.Securities.Any())
                {
                    //需排序的自选股
                    var responses = await DataCenterExtension.RequestSortedSecuritiesV2(dataCenter as DataCenter, parmeters.Securities
                        , new SortArgs(parmeters.SortBegin, parmeters.SortCount, parmeters.SortDirect, parmeters.SortField));
                    // Unlike the other branches, this result is attached through AddResponses, not
                    // added as a single data response.
                    message.AddResponses(responses);
                }
                else
                {
                    // The error is only logged; the message for these parameters stays empty.
                    Logger.Error("Sort V2: Parameters is error!");
                }
            }

            return result;
        }

        public static async Task<DataResponseV2>
            RequestSortedCollection(DataCenter dataCenter, ISortQuoteParmeters parameter, SortArgs sort_args)
        {
            // Sorting by the industry field uses the dedicated industry request with the full
            // SortArgs; any other field goes to the block-server request, which reads the window
            // and order straight from the parameters.
            if (sort_args.sort_by.Equals(Weldalio.Core.QuoteFields.industry))
            {
                return await DataCenterExtension.RequestIndustrySortedSecuritiesV2(dataCenter, parameter.BlockID.id, sort_args);
            }
            else
            {
                return await RequestSortedCollectionV2(dataCenter, parameter);
            }
        }

        /// <summary>
        /// Picks the exclude option from which exclusion lists are non-empty and renders it as the
        /// enum's numeric value through "d"; with neither list, the option is an empty string.
        /// </summary>
        private static string GetOptions(IEnumerable<Security> securities, IEnumerable<string> blocks)
        {
            if (securities.Any() && blocks.Any())
            {
                return ExcludeOption.ByCodesAndBockIds.ToString("d");
            }
            else if (securities.Any())
            {
                return ExcludeOption.ByCodes.ToString("d");
            }
            else if (blocks.Any())
            {
                return ExcludeOption.ByBlockIds.ToString("d");
            }

            return String.Empty;
        }

        private static async Task<DataResponseV2> RequestSortedCollectionV2(DataCenter data_center,
            ISortQuoteParmeters parameter)
        {
            var id_kv = "id=7";
            // The block id is sent in uppercase hex, so 255 becomes FF; excluded block ids below
            // use the same form.
            var blockid_kv = "blockid=" + parameter.BlockID.id.ToString("X");
            var reqflag_kv = "reqflag=blockserver";
            var sortbegin_kv = $"sortbegin={parameter.SortBegin}";
            var sortcount_kv = $"sortcount={parameter.SortCount}";
            var sortid_kv = $"sortid={parameter.SortField.FieldID}";
            // Any direction other than Descend is sent as A.
            var sortorder_kv = "sortorder=" + (parameter.SortDirect == SortOrder.Descend ? "D" : "A");

            // Exclude entries are split by runtime type; both sequences are lazy and are
            // enumerated again by each Any and Join below.
            var excludeCodes = parameter.Exclude.Infos.OfType<Security>();
            var excludeBlocks = parameter.Exclude.Infos.OfType<Block>().Select(block => block.id.ToString("X")); ;

            var exclude_option_kv = "excludeoption=" + GetOptions(excludeCodes, excludeBlocks);
            // Excluded securities are listed by code only, comma-separated, as in
            // excludecodes=A,B; an empty list still sends the key with no value.
            var exclude_codes_kv = "excludecodes=" + (excludeCodes.Any() ? String.Join(",", excludeCodes.Select(sec => $"{sec.Code}")) : String.Empty);
            var exclude_block_ids_kv = "excludeblockids=" + (excludeBlocks.Any() ? String.Join(",", excludeBlocks) : String.Empty);

            var requestStr = String.Empty;
            //财务板块排序增加年报
            if (DataCenterExtension.realtime_year_period_field.IndexOf(parameter.SortField) >= 0)
            {
                var period_kv = DataCenterExtension.MakeKeyValue("FuncPeriod", "28673");
                requestStr = DataCenterExtension.JoinKeyValuesV2(new string[] { id_kv, blockid_kv, reqflag_kv, sortbegin_kv, sortcount_kv, sortid_kv, sortorder_kv, period_kv, exclude_option_kv, exclude_codes_kv, exclude_block_ids_kv });
            }
            else
            {
                requestStr = DataCenterExtension.JoinKeyValuesV2(new string[] { id_kv, blockid_kv, reqflag_kv, sortbegin_kv, sortcount_kv, sortid_kv, sortorder_kv, exclude_option_kv, exclude_codes_kv, exclude_block_ids_kv });
            }
            
            // The request text is also handed to the request log that accompanies the call.
            return await data_center.RequestDataV2Async(requestStr, DataCenterExtension.AddRequestLog(requestStr, string.Empty, null));
        }

        #endregion

        #region ISortModel
        private static ISortQuoteParmeters GetSingleModel(ISortQuoteParmeters source)
        {
            // Changes the caller's own model in place, setting its TradeClass from the sort
            // field's trade class, and returns the same object.
            source.TradeClass = Core.TradeClassHelper.GetTradeClassKey(source.SortField.FieldTradeClass);
            return source;
        }

        #endregion

        public bool IsEnable { get; set; } = true;
        public ISortParser ParserOperation { get; set; } = new SortParserOperationV2();
        public Guid OwenerUId { get; set; } = ApiGuids.Sort;
        public string Name { get; set; } = DispatcherDefine.MarketV2;

        public IList<ISortRequestParam> GetRequestParam(IList<ISortQuoteParmeters> dataModelList)
        {
            // All models go into one SortRequestParam, so the returned list always holds exactly
            // one item, even when the input is empty.
            var param = new SortRequestParam();
            foreach (var model in dataModelList)
            {
                param.RequstModels.Add(GetSingleModel(model));
            }
            return new List<ISortRequestParam> { param };
        }
    }
}

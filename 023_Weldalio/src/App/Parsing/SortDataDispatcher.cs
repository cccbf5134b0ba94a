/*
 * Turns a list of sort parameters into quote requests against a DataCenter and collects one
 * response message per parameter. GetDataAsync picks the request kind for each item: a block sort,
 * the related securities of a link code, or a sort over an explicit security list. Block sorts on
 * the industry field use a dedicated request. Other block sorts are built by SortUtil as a joined
 * key-value request string. GetRequestParam separately maps each parameter's sort field and trade
 * class into a single SortRequestParam.
 */
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.Sort;
using Weldalio.Api.Quotes.Protocols.Sort;
using Weldalio.Core;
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

namespace App.Parsing
{
    internal class SortDataDispatcher : ISortMarketRequestDispatcher, IDataDispatcher
    {
        private bool _isEnable = true;
        public bool IsEnable 
        { 
            get => _isEnable; 
            set => _isEnable = value; 
        }

        private ISortParser _parserOperation = new SortMarketParser2();
        public ISortParser ParserOperation { get => _parserOperation; set => _parserOperation = value; }

        private Guid _owenerUId = ApiGuids.Sort;
        public Guid OwenerUId { get => _owenerUId; set => _owenerUId = value; }

        private string _name = UiStrings.Text03;
        public string Name { get => _name; set => _name = value; }


        /// <summary>
        /// Returns exactly one message per input item, in input order, because each message is
        /// added before its request is awaited. Requests run one after another. Every branch casts
        /// dataCenter to DataCenter, so the argument is expected to be that type.
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ISortQuoteParmeters> dataModelList)
        {
            var result = new List<IResponseMessage>();
            for (int i = 0; i < dataModelList.Count; i++)
            {
                var para = dataModelList[i];
                var response = new ResponseMessage();
                result.Add(response);
                // A valid BlockID takes precedence over LinkCode, which takes precedence over
                // Securities. Only the first matching branch runs for an item.
                if (para.BlockID != null && !para.BlockID.IsBad)
                {
                    response.Body.DataResponses.Add(await GetSortedDataAsync(dataCenter as DataCenter, para,
                        new SortArgs(para.SortBegin, para.SortCount, para.SortDirect, para.SortField)));
                }
                else if (!Security.IsNullOrBad(para.LinkCode))
                {
                    response.Body.DataResponses.Add(await (dataCenter as DataCenter).RequestRelatedSecuritiesV2(para.LinkCode, para.SortBegin, para.SortCount, para.SortField, para.SortDirect,
                        StringTable.Text64(), null));
                }
                else if (para.Securities != null && para.Securities.Any())
                {
                    // This branch adds its result through AddResponses rather than adding a single
                    // entry to Body.DataResponses.
                    response.AddResponses(await (dataCenter as DataCenter).RequestSortedSecuritiesV2(para.Securities,
                        new SortArgs(para.SortBegin, para.SortCount, para.SortDirect, para.SortField),
                        StringTable.Text64(), null));
                }
                else
                {
                    // The item's message stays in the result with no data responses, so callers
                    // still get one slot per input.
                    Logger.Error(StringTable.GetString781(), true);
                }
            }
            return result;
        }



        /// <summary>
        /// Only the industry sort field goes to the industry request, keyed by the block id. Every
        /// other field goes through SortUtil, which reads the begin, count, field and direction
        /// from para, so args is used only in the industry branch.
        /// </summary>
        public static async Task<DataResponseV2> GetSortedDataAsync(DataCenter dataCenter, ISortQuoteParmeters para, SortArgs args)
        {
            if (args.sort_by.Equals(Weldalio.Core.QuoteFields.industry))
            {
                return await dataCenter.RequestIndustrySortedSecuritiesV2(para.BlockID.id, args, StringTable.Text64(), null);
            }
            else
            {
                return await SortUtil(dataCenter, para);
            }
        }

        /// <summary>
        /// Chooses the option from which lists are non-empty. Both non-empty gives
        /// ByCodesAndBockIds, only securities gives ByCodes, only block ids gives ByBlockIds, and
        /// neither gives an empty string.
        /// </summary>
        private static string GetExcludeOption(IEnumerable<Security> excludes, IEnumerable<string> blockIds)
        {
            if (excludes.Any() && blockIds.Any())
            {
                return ExcludeOption.ByCodesAndBockIds.ToString(StringTable.Text181());
            }
            else if (excludes.Any())
            {
                return ExcludeOption.ByCodes.ToString(StringTable.Text181());
            }
            else if (blockIds.Any())
            {
                return ExcludeOption.ByBlockIds.ToString(StringTable.Text181());
            }
            else return string.Empty;
        }

        /// <summary>
        /// Builds the request from separate key-value pieces and joins them with JoinKeyValuesV2.
        /// For example, SortBegin 0 and SortCount 20 are placed into their format strings as the
        /// begin and size pieces. The desc direction selects one order text and every other
        /// direction selects the other.
        /// </summary>
        private static async Task<DataResponseV2> SortUtil(DataCenter dataCenter, ISortQuoteParmeters para)
        {
            var     function    = StringTable.GetString782();

            var     blockId     = StringTable.GetString783() + para.BlockID.id.ToString(StringTable.Text76());
            var     sortParam   = StringTable.GetString784();
            var     resultSort  = string.Format(StringTable.GetString785(), para.SortBegin);
            var     resultSize  = string.Format(StringTable.GetString786(), para.SortCount);
            var     resultField = string.Format(StringTable.GetString787(), para.SortField.FieldID); 
            var     resultOrder = StringTable.GetString788() + ((para.SortDirect == SortOrder.desc) ? StringTable.GetString695() : StringTable.GetString543());

            // Both queries are lazy over para.Exclude.Infos and are enumerated again by
            // GetExcludeOption and by the joins below. The exclude list must therefore stay
            // unchanged while the request is being built.
            var     excludes    = para.Exclude.Infos.OfType<Security>();
            var     bolckIds    = para.Exclude.Infos.OfType<Block>().Select(x => x.id.ToString(StringTable.Text76()));

            var     resultEx    = StringTable.GetString789() + GetExcludeOption(excludes, bolckIds);
            // Codes and block ids are joined with the same separator. An empty list leaves only
            // the key prefix, so the piece is still sent.
            var     resCode     = StringTable.GetString790() + (excludes.Any() ? string.Join(StringTable.Text345(), excludes.Select(x => x.Code.ToString())) : string.Empty);
            var     resBlock    = StringTable.GetString791() + (bolckIds.Any() ? string.Join(StringTable.Text345(), bolckIds) : string.Empty);
            var     request     = string.Empty;

            // Fields listed in realtime_year_period_field get one extra key-value piece placed
            // after the order piece. All other fields produce the same request without it.
            if (DataCenterExtension.realtime_year_period_field.IndexOf(para.SortField) >= 0)
            {
                var resultSortTS = DataCenterExtension.MakeKeyValue(StringTable.GetString702(), StringTable.GetString792());
                request = DataCenterExtension.JoinKeyValuesV2(new string[] { function, blockId, sortParam, resultSort, resultSize, resultField, resultOrder, resultSortTS, resultEx, resCode, resBlock });
            }
            else
            {
                request = DataCenterExtension.JoinKeyValuesV2(new string[] { function, blockId, sortParam, resultSort, resultSize, resultField, resultOrder, resultEx, resCode, resBlock });
            }

            return await dataCenter.RequestDataV2Async(request, null);
        }
      

        /// <summary>
        /// Changes and returns the same instance, setting TradeClass from the sort field's trade
        /// class.
        /// </summary>
        private static ISortQuoteParmeters MapUrl(ISortQuoteParmeters dataModel)
        {
            dataModel.TradeClass = TradeClassHelper.GetTradeClassKey(dataModel.SortField.FieldTradeClass);
            return dataModel;
        }

        /// <summary>
        /// All items go into one SortRequestParam, so the returned list always has exactly one
        /// element, even for empty input. MapSortField runs on each item before MapUrl reads its
        /// SortField.
        /// </summary>
        public IList<ISortRequestParam> GetRequestParam(IList<ISortQuoteParmeters> dataModelList)
        {
            var parm = new SortRequestParam();
            foreach (var item in dataModelList)
            {
                item.MapSortField();
                parm.RequstModels.Add(MapUrl(item));
            }
            return new List<ISortRequestParam>{parm};
        }
    }
}

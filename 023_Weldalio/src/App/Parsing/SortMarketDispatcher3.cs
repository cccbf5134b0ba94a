/*
 * Sends one indicator snapshot request for a whole batch of sort parameters and returns its reply
 * as a single response message. GetDataAsync merges the securities of every parameter into one
 * symbol list and adds one indicator per parameter. Paging and sort order come from the first
 * parameter only, so the list must hold at least one item. GetRequestParam splits the same
 * parameters into requested and unrequested groups, and sets each one's trade class along the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.Sort;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.DataModel.Business;

namespace App.Parsing
{
    class SortMarketDispatcher3 : Weldalio.Core.Interfaces.Interface.Dispatcher.ISortMarketRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public ISortParser ParserOperation { get; set; } = new IndicatorSortParser();

        public Guid OwenerUId { get; set; } = ApiGuids.Sort;

        public string Name { get; set; } = UiStrings.Text20;

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IList<ISortQuoteParmeters> dataModelList)
        {
            var responseList = new List<IResponseMessage>();
            var secList = new List<Security>();
            var findicator = new List<IndicatorField>();

            //构造请求参数
            foreach (var v in dataModelList)
            {
                secList.AddRange(v.Securities);
                // Turnover rate is not requested as its own field: it is swapped for the intraday
                // turnover change indicator.
                if (v.SortField.Equals(QuoteFields.turnover_rate))
                {
                    findicator.Add(IndicatorFields.IntradayTurnoverChg);
                }
                else
                {
                    // Any other sort field is expected to be an IndicatorField, matching what
                    // GetRequestParam puts into RequstModels; if the cast fails, a null is added
                    // here.
                    findicator.Add(v.SortField as IndicatorField);
                }
            }

            SymbolItem symbolitem = new SymbolItem();
            symbolitem.Type = "full_code";
            // Every symbol is the market's OldIdOrNewMarket text with the security code appended,
            // both sent under the "full_code" type.
            symbolitem.Value = secList.Select((Security aa) => string.Format("{0}{1}", aa.Market.OldIdOrNewMarket, aa.Code)).ToList();

            // Each indicator sends its IndexId and its FieldID as text. Its attributes are parsed
            // as JSON from DefaultAttributes and left null when that string is empty.
            var reqparam = new IndicatorSnapshotRequest()
            {
                Symbol = new List<SymbolItem> { symbolitem },
                Indicator = findicator.Select((IndicatorField aa) =>
                new Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime.IndicatorItem
                {
                    Id = aa.IndexId,
                    ReqUniqueId = aa.FieldID.ToString(),
                    Attr = string.IsNullOrEmpty(aa.DefaultAttributes) ? null : Newtonsoft.Json.Linq.JToken.Parse(aa.DefaultAttributes),
                }).ToList(),
                Page = new Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime.PageInfo
                {
                    Begin = dataModelList.FirstOrDefault().SortBegin,
                    Count = dataModelList.FirstOrDefault().SortCount
                },
                Sort = new List<Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime.SortItem> 
                { 
                    new Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime.SortItem 
                    { 
                        // There is a single sort entry at position 0. Its direction comes from the
                        // first parameter: Ascending maps to "asc" and every other value maps to
                        // "desc".
                        Pos = 0,
                        Order = dataModelList.FirstOrDefault().SortDirect == SortOrder.Ascending? "asc":"desc" 
                    } 
                }
            };
            var rsp = await Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime.IndicatorDataService.GetDataAsync(
                reqparam);

            var reply = rsp;
            var thisResponseMessage = new ResponseMessage();
            responseList.Add(thisResponseMessage);
            // The result is always one ResponseMessage holding one IndicatorResponseMessage, whose
            // payload is null when the service returns null.
            thisResponseMessage.AddResponses(
                new List<IResponse> { new IndicatorResponseMessage() { IndicatorResponse = reply?.Data} });

            return responseList;
        }


        /// <summary>
        /// Changes the passed parameter in place and returns the same instance: its TradeClass
        /// becomes the key of the sort field's trade class.
        /// </summary>
        private static ISortQuoteParmeters Translation(ISortQuoteParmeters aa)
        {
            aa.TradeClass = aa.SortField.FieldTradeClass.GetTradeClassKey();
            return aa;
        }

        public IList<ISortRequestParam> GetRequestParam(IList<ISortQuoteParmeters> dataModelList)
        {
            var param = new SortRequestParam();
            foreach (var v in dataModelList)
            {
                // Indicator fields and turnover rate go into RequstModels, and every other field
                // goes into UnRequstModels; all of them end up in one SortRequestParam.
                var ConvertmodelList =
                    v.SortField is IndicatorField || v.SortField.Equals(QuoteFields.turnover_rate)
                        ? param.RequstModels
                        : param.UnRequstModels;
                ConvertmodelList.Add(Translation(
                    v)); //trick , use this method to set up the right TradeClass which indicates the right dll to process
            }

            return new List<ISortRequestParam>() { param };
        }
    }
}

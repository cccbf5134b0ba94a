/*
 * Builds and sends call-auction data requests to the V2 data center. GetDataAsync takes each
 * parameter set in turn, requests only its first security through RequestAuctionV2, and puts the
 * single response into its own message. RequestAuctionV2 assembles a key-value request string.
 * Securities in SecurityExtension.GetSecurityIndexList are fetched by a file path that differs for
 * opening and closing auctions. All others are fetched by code, time range, auction period and
 * field IDs. A security rejected by Security.IsNullOrBad yields an empty DataResponseV2 and no
 * request is sent.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.DataModel.Business;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Trend
{
    internal partial class CallAuctionDispatcher : ICallAuctionRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.CallAuctionData;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV2;

        public Weldalio.Core.Interfaces.Parser.ICallAuctionParser ParserOperation { get; set; } = new Weldalio.Api.Quotes.Protocols.Dto.Trend.CallAuctionOperation();

        /// <summary>
        /// The auction periods of the request (the values App.Parsing.CallAuctionDispatcher, the
        /// other copy of this request, sends in the same branches): the closing auction, the opening
        /// auction of Hong Kong or history requests, and the opening auction otherwise.
        /// </summary>
        private const int periodClosingBidding = 0x1d00;
        private const int periodPreBidHKorHistory = 0x1800;
        private const int periodPreBidding = 0x1c08;

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ICallAuctionParameters> dataModelList)
        {
            var resultLst = new List<IResponseMessage>();
            foreach (var dataModel in dataModelList)
            {
                var requestMessage = new ResponseMessage();
                resultLst.Add(requestMessage);
                // The interface is cast to the concrete CallAuctionParameters. BeginTime and
                // EndTime are passed as their plain ToString text, with no formatting by period.
                var auctionParam = dataModel as DataModel.Trend.CallAuctionParameters;
                // Only the first security of each parameter set is requested; any further
                // securities are not sent.
                var responses = await RequestAuctionV2(dataCenter as Core.DataCenter, auctionParam.Securities.FirstOrDefault(),
                              auctionParam.TimeRange.BeginTime.ToString(), auctionParam.TimeRange.EndTime.ToString(),
                              auctionParam.Fields, auctionParam.IsCloseAuction,auctionParam.IsHistory);
                // Each message receives exactly one response, even when RequestAuctionV2 returns
                // an empty one.
                requestMessage.Body.DataResponses.Add(responses);
            }
            return resultLst;
        }

        public IParamsTable<ICallAuctionParameters> GetRequestModel(ICallAuctionParameters dataModel)
        {
            var paramsTable = new Weldalio.Api.Quotes.Protocols.DataModel.Params.DivideParamsTable<ICallAuctionParameters>();
            paramsTable.RequstModels.Add(dataModel);
            return paramsTable;
        }

        public async Task<DataResponseV2> RequestAuctionV2(DataCenter dataCenter, Security security,
            string startTime, string endTime, IEnumerable<QuoteField> fields, bool isCloseAuction, bool isHistory)
        {
            if (Security.IsNullOrBad(security))
            {
                return new DataResponseV2();
            }

            // These are the defaults for a code-based request. The index branch below replaces the
            // id and market values and adds a url.
            string id_kv = "id=204";
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            string start_kv = "start=" + startTime;
            string end_kv = "end=" + endTime;
            // periodID stays -1 for index securities, so no period key is built for them.
            int periodID = -1;
            string period_kv = string.Empty;
            string url_kv = string.Empty;
            if (SecurityExtension.GetSecurityIndexList().Contains(security))//如果请求上证指数或者深成指的集合竞价
            {
                id_kv = "id=242";
                market_kv = "market=" + security.Market.ToString();
                if (!isCloseAuction)
                {
                    // The path uses the first three characters of the market name as a directory
                    // and names the file market_code. Substring(0, 3) requires a market name of at
                    // least three characters.
                    url_kv = string.Format("url=/quote/auction/{0}/{1}_{2}.dat", security.Market.ToString().Substring(0, 3), security.Market.ToString(), security.Code);
                }
                else
                {
                    // The closing variant differs only by the _CLOSE_ segment in the file name.
                    url_kv = string.Format("url=/quote/auction/{0}/{1}_CLOSE_{2}.dat", security.Market.ToString().Substring(0, 3), security.Market.ToString(), security.Code);
                }
            }
            else
            {
                // History requests and Hong Kong markets share one opening period. The closing
                // period is the same for every market.
                if (isHistory || security.Market.IsOneOfHongkong())
                    periodID = isCloseAuction ? periodClosingBidding : periodPreBidHKorHistory;
                else
                    periodID = isCloseAuction ? periodClosingBidding : periodPreBidding;
            }

            // Only a chosen period produces a key; otherwise period_kv stays empty and is still
            // passed in the joined list.
            if (periodID > 0)
            {
                period_kv = string.Format("period={0}", periodID);
            }
            // Field IDs are comma-joined, so fields with IDs 1, 5 and 9 give the value 1,5,9 under
            // the datatype key.
            string fields_kv = DataCenterExtension.MakeKeyValue("datatype",string.Join(",", fields.Select(field => field.FieldID.ToString())));
            
            string RequestStr = "";
            // A url is set only in the index branch. Those requests send just id, market and url,
            // leaving out code, time range, period and fields.
            if (!string.IsNullOrEmpty(url_kv))
            {
                RequestStr = DataCenterExtension.JoinKeyValuesV2(new[]
                          {
                                id_kv, market_kv, url_kv
                    });
            }
            else
            {
                RequestStr = DataCenterExtension.JoinKeyValuesV2(new[]
                          {
                                id_kv, market_kv, code_kv, start_kv, end_kv ,period_kv, fields_kv
                    });
            }
            // The same request string is sent and also handed to AddRequestLog.
            var response = await dataCenter.RequestDataV2Async(RequestStr, DataCenterExtension.AddRequestLog(RequestStr, string.Empty, null));
            return response;

        }

        /// <summary>
        /// 是不是 市场代码为深圳/上交所下的指数，如399001、000001
        /// </summary>
        private bool IsSubMarketOfIndex(Market market)
        {
            // True for a child market of either index parent, but false for the parent market
            // itself.
            return (market.ParentMarket == Markets.ShanghaiIndex || market.ParentMarket == Markets.ShenzhenIndex) && market != market.ParentMarket;
        }
    }
}

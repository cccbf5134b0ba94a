/*
 * Fetches popularity rankings over HTTP: one method gets a single stock's rank entry, the other
 * gets the top-hundred list. Both methods build a query string from market and code values, append
 * it to a fixed endpoint, and GET the response as a string. They then deserialize the JSON and
 * unwrap the nested data. Any failure along the way ends in a null result, and some failures are
 * also reported to the shared HTTP error handler.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Common.Extensions;
namespace Weldalio.Widgets
{
    /// <summary>
    /// 个股人气排行
    /// </summary>
    public class PopularRankingData
    {
        /// <summary>
        /// The base URLs end in '?', so the output of MakeQueryString is appended directly as the
        /// query.
        /// </summary>
        private string _urlGetStockRank = "http://apigate.quotes.example/d/platform/clientapi/popularity/v1/get_stock_rank?";
        private string _urlGetAllStockRank = "http://apigate.quotes.example/d/platform/clientapi/popularity/v1/get_rank_hundred?";


        
        /// <summary>
        /// 获取个股人气排行
        /// </summary>
        /// <param name="stockCode">个股代码</param>
        /// <param name="indexCode">对应报价代码</param>
        /// <returns></returns>
        public async Task<RankInfoDataItem> GetStockRank(Security stockCode, Security indexCode)
        {
            // Markets are sent as their OldIdOrNewMarket value. The quote security is sent
            // alongside the stock as index_market and index_code.
            var param = new System.Collections.Generic.Dictionary<string, string>()
            {
                { "market",stockCode.Market.OldIdOrNewMarket.ToString() },
                {"stock",stockCode.Code.ToString() },
                {"index_market",indexCode.Market.OldIdOrNewMarket.ToString() },
                {"index_code",indexCode.Code.ToString() }

            };
            string serverCall = WeldalioHelper.MakeQueryString(param);
            string queryUrl = _urlGetStockRank + serverCall;
            var result = await queryUrl.HttpGetStringAsync();
            // An empty or null body skips all parsing and logging and falls through to return
            // null.
            if (!string.IsNullOrEmpty(result))
            {
                var model = Core.Helpers.JsonHelper.NewDeserializeObjectByString<StockRankData>(result);
                if (model != null)
                {
                    // A status code of 0 means success. A null Data or RankInfo on a successful
                    // response returns null without logging anything.
                    if (model.StatusCode == 0)
                    {
                        if (model.Data != null)
                        {
                            if (model.Data.RankInfo != null)
                            {
                                return model.Data.RankInfo;
                            }
                        }
                    }
                    else
                    {
                        // A non-zero status is reported with the server's own code and the method
                        // name, then the method returns null.
                        HttpClientLogExtension.HttpHandler?.OnRequestError(queryUrl, model.StatusCode.ToString(), nameof(GetStockRank), "");
                    }
                }
                else
                {
                    // A body that fails to deserialize is reported with the fixed code "1031" and
                    // a note that the converted model was null.
                    HttpClientLogExtension.HttpHandler?.OnRequestError(queryUrl, "1031", nameof(GetStockRank), "convertedModel=null");
                }
            }
          
       
            // Callers must handle null, because every path except a full, successful response ends
            // here.
            return null;
        }

        /// <summary>
        /// 获取人气100榜单
        /// </summary>
        /// <param name="reqType">请求类型</param>
        /// <param name="indexCode">对应报价代码</param>
        /// <returns></returns>
        public async Task<System.Collections.Generic.List<AllRankInfoDataItem>> GetAllStockRank(RankInfoReqType reqType, Security indexCode)
        {
           
            // The request type is sent as its integer enum value, together with the quote
            // security's market and code.
            var param = new System.Collections.Generic.Dictionary<string, string>()
            {
                { "type",((int)reqType).ToString() },
                {"index_market",indexCode.Market.OldIdOrNewMarket.ToString() },
                {"index_code",indexCode.Code.ToString() }

            };
            string serverCall = WeldalioHelper.MakeQueryString(param);
            string queryUrl = _urlGetAllStockRank + serverCall;
            var result = await queryUrl.HttpGetStringAsync();
            if (!string.IsNullOrEmpty(result))
            {
                var model = Core.Helpers.JsonHelper.NewDeserializeObjectByString<AllStockRankData>(result);
                if (model != null)
                {
                    if (model.StatusCode == 0)
                    {
                        if (model.Data != null)
                        {
                            // Only a non-null RankTop list is returned. An empty list is passed
                            // through as is, so callers may receive an empty list or null.
                            if (model.Data.RankTop != null)
                            {
                                return model.Data.RankTop;
                            }
                        }
                    }
                    else
                    {
                        HttpClientLogExtension.HttpHandler?.OnRequestError(queryUrl, model.StatusCode.ToString(), nameof(GetAllStockRank), "");
                    }
                }
                else
                {
                    HttpClientLogExtension.HttpHandler?.OnRequestError(queryUrl, "1031", nameof(GetAllStockRank), "convertedModel=null");
                }
            }
           
            return null;
        }
    }
}

/*
 * Fetches popularity rankings over HTTP GET: one stock's rank against an index, or the top ranked
 * list for a request type and index. Each call builds a query string from the securities, appends
 * it to a fixed base URL, and deserializes the JSON into the PopRankDataModel types. A payload is
 * returned only when status_code is 0 and it is present. Other outcomes return null, after an
 * error report for a nonzero status or a failed deserialization; an empty response returns null
 * with no report.
 */
#region

using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Core.Protocols;
using Weldalio.Core.Common.Extensions;

#endregion

namespace Weldalio.Plugins
{
    public class PopularRankingData
    {
        /// <summary>
        /// Both base URLs end with '?', so the query string is appended directly.
        /// </summary>
        private string _urlGetStockRank = "http://apigate.example/d/platform/clientapi/popularity/v1/get_stock_rank?";
        private string _urlGetAllStockRank = "http://apigate.example/d/platform/clientapi/popularity/v1/get_rank_hundred?";

        #region 业务相关     
        /// <summary>
        /// 个股当日详情
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="indexCode"></param>
        /// <returns></returns>
        public async Task<RankInfoDataItem> GetStockRank(Security stockCode, Security indexCode)
        {
            // The market parameters use OldIdOrNewMarket. Both securities must be non-null, since
            // their members are read here.
            string queryString = WeldalioHelper.MakeQueryString(new Dictionary<string, string>
            {
                { "market",  stockCode.Market.OldIdOrNewMarket.ToString()},
                { "stock",  stockCode.Code.ToString()},
                { "index_market",  indexCode.Market.OldIdOrNewMarket.ToString() },
                { "index_code",  indexCode.Code.ToString()}
            });

            var queryUrl = _urlGetStockRank + queryString;
            string jsonString = await Globals.HttpGetStringAsync(queryUrl, false);
            if (!string.IsNullOrEmpty(jsonString))
            {
                var convertedModel = JsonHelper.NewDeserializeObjectByString<StockRankData>(jsonString);
                if (convertedModel != null)
                {
                    // A nonzero status is reported with that status code as the error code.
                    if (convertedModel.StatusCode == 0)
                    {
                        // Status 0 with a missing data or rank_info object still returns null,
                        // without a report.
                        if (convertedModel.Data != null && convertedModel.Data.RankInfo != null)
                        {
                            return convertedModel.Data.RankInfo;
                        }
                    }
                    else
                    {
                        HttpClientLogExtension.HttpHandler?.OnRequestError(
                            queryUrl, convertedModel.StatusCode.ToString(), "GetStockRank", "");
                    }
                }
                else
                {
                    // A null deserialization result is reported with a fixed code and a note.
                    HttpClientLogExtension.HttpHandler?.OnRequestError(
                           queryUrl, "1031", "GetStockRank", "convertedModel=null");
                }
            }
            // Callers must handle null for every failure path.
            return null;
        }

        /// <summary>
        /// 全部股票热度排名前10
        /// </summary>
        /// <param name="reqType"></param>
        /// <param name="indexCode"></param>
        /// <returns></returns>
        public async Task<List<AllRankInfoDataItem>> GetAllStockRank(RankInfoReqType reqType, Security indexCode)
        {
            string queryString = WeldalioHelper.MakeQueryString(new Dictionary<string, string>
            {
                { "type", ((int)reqType).ToString() },
                {"index_market",  indexCode.Market.OldIdOrNewMarket.ToString() },
                { "index_code",  indexCode.Code.ToString()},
            });

            var queryUrl = _urlGetAllStockRank + queryString;
            string jsonString = await Globals.HttpGetStringAsync(queryUrl, false);
            if (!string.IsNullOrEmpty(jsonString))
            {
                var convertedModel = JsonHelper.NewDeserializeObjectByString<AllStockRankData>(jsonString);
                if (convertedModel != null)
                {
                    if (convertedModel.StatusCode == 0)
                    {
                        if (convertedModel.Data != null && convertedModel.Data.RankTop != null)
                        {
                            // Returns the list as deserialized; its length is whatever the server
                            // sends.
                            return convertedModel.Data.RankTop;
                        }
                    }
                    else
                    {
                        HttpClientLogExtension.HttpHandler?.OnRequestError(
                            queryUrl, convertedModel.StatusCode.ToString(), "GetAllStockRank", "");
                    }
                }
                else
                {
                    HttpClientLogExtension.HttpHandler?.OnRequestError(
                          queryUrl, "1031", "GetAllStockRank", "convertedModel=null");
                }
            }
            return null;
        }

        #endregion
    }

}

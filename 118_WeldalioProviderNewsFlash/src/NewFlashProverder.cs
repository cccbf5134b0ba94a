/*
 * Fetches market-change news flashes for one trade date over HTTP and turns each item's
 * comma-separated stock list into Security objects. QueryNewsFlash builds headers from the context
 * provider and calls the HTTP provider. An empty body becomes a communication error and a failed
 * deserialization becomes a parsing error. Otherwise ParseSecurities fills each item through
 * ParseToSecurity. The config query returns a completed task whose result is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using Weldalio.Core.Interfaces.Interface.DataAccess;

namespace Weldalio.Provider.NewsFlash
{
    class NewFlashProverder : IQueryNewsProvider
    {
        private readonly IDataAccessor _dataAccessor;
        private readonly string Url = "https://apigate.marketdata.example/d/platform/file/api/querymarketchange?";

        public NewFlashProverder(IDataAccessor dataAccessor)
        {
            _dataAccessor = dataAccessor;
        }
        public async Task<IQueryNewsFlashResponse> QueryNewsFlash(IQueryNewsFlashParameters parameters)
        {
            var result = new NewsFlashResponse();
            var headers = new Dictionary<string, string>
            {
                ["App-Platform"] = _dataAccessor.ContextProvider.AppFlag,
            };
            // The Cookie header is sent only when the context has a non-empty cookie.
            if (!string.IsNullOrEmpty(_dataAccessor.ContextProvider.Cookie))
            {
                headers["Cookie"] = _dataAccessor.ContextProvider.Cookie;

            }

            //拼接url
            string date = parameters.TradeTime.HasValue ? parameters.TradeTime.Value.ToString("yyyyMMdd") : DateTime.Now.ToString("yyyyMMdd");
            // Without TradeTime the local current date is used, formatted as eight digits with no
            // separators.
            string url = Url + "date=" + date + "&stock_suffix=number";


            string response = await _dataAccessor.DataProviders.HttpProvider
                .HttpGetStringAsync(url, headers);
            if (string.IsNullOrEmpty(response))
            {
                result.ErrorCode = BussinessResponseCode.CommunicationError;
                result.ErrorMsg = "QueryNewsFlash:can not get the response";
                return result;
            }
            // The null-conditional chain means a missing tools or JSON provider also yields null,
            // which is reported as a parsing error.
            NewsFlashInfo newsFlashInfo = _dataAccessor?.ToolsProviders?.JsonProvider?.Deserialize<NewsFlashInfo>(response);
            if (newsFlashInfo == null)
            {
                result.ErrorCode = BussinessResponseCode.ParsingError;
                result.ErrorMsg = "QueryNewsFlash:can not convert to the NewsFlash";
                return result;
            }
            // A null Result is not an error: parsing is skipped and Infos ends up null.
            newsFlashInfo.Result?.ForEach(item =>
            {
                ParseSecurities(item);
            });
            result.Infos = newsFlashInfo.Result;
            return result;
        }

        /// <summary>
        /// For "XX.123:y" the part before the colon is split on the dot, giving Security("123",
        /// "XX"). The text after the colon is ignored. A missing colon, or any count of dots other
        /// than one, gives BadSecurity.
        /// </summary>
        private Security ParseToSecurity(string stock_pair)
        {
            string[] stockInfo = stock_pair.Split(':');
            if (stockInfo.Length == 2)
            {
                string[] suffixAndCode = stockInfo[0].Split('.');
                if (suffixAndCode.Length == 2)
                {
                    return new Security(suffixAndCode[1], suffixAndCode[0]);
                }
            }
            return Security.BadSecurity;
        }

        private void ParseSecurities(NewsFlashItem item)
        {
            if (!string.IsNullOrEmpty(item.StockList))
            {
                // Bad entries stay in the list as BadSecurity, so positions still match StockList.
                item.Securities = item.StockList.Split(',').Select(stockPair => { return ParseToSecurity(stockPair); }).ToList();
            }
        }

        public Task<IQueryNewsConfigResponse> QueryNewsConfigAsync(IQueryNewsConfigParameters parameters)
        {
            return Task.FromResult<IQueryNewsConfigResponse>(default);
        }
    }
}

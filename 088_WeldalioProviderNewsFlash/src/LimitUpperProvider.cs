/*
 * Fetches limit-up and limit-down statistics over HTTP and wraps them in a LimmitUpperResponse.
 * QueryLimitUpperInfoAsync builds the query string from the optional date and filter, adds the
 * context cookie when one is set, and downloads the body through the accessor's HTTP provider. It
 * then parses the body with ConvertToLimitInfo. Failures are reported through ErrorCode and
 * ErrorMsg on the returned object rather than thrown.
 */
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace Weldalio.Provider.NewsFlash
{
    internal class LimitUpperProvider : IQueryLimitUpperProvider
    {
        private readonly IDataAccessor _dataAccessor;

        /// <summary>
        /// Parse errors are caught and recorded on the given response as ClientParseMessageError,
        /// with message and stack trace; the null return tells the caller to return that response
        /// as is.
        /// </summary>
        private static LimitUpperInfo ConvertToLimitInfo(string jsonString, LimmitUpperResponse response)
        {
            try
            {
                return JsonSerializer.Deserialize<LimitUpperInfo>(
                           jsonString,
                           new JsonSerializerOptions() { IgnoreNullValues = true });
            }
            catch (Exception ex)
            {
                response.ErrorCode = BussinessResponseCode.ClientParseMessageError;
                response.ErrorMsg = "ConvertToLimitInfo: " + ex.Message + " :  " + ex.StackTrace;
            }

            return null;
        }

        /// <summary>
        /// 快讯url
        /// </summary>
        private readonly string Url = "http://quotes.example/telsatix/pc_weldalio_ztjj/focus_limit_up/v1/limit_strength?";

        public LimitUpperProvider(IDataAccessor dataAccessor)
        {
            _dataAccessor = dataAccessor;
        }

        /// <summary>
        /// 添加过滤条件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private string AppendFilter(string url, IQueryLimitUpperParameters parameters)
        {
            if (parameters.Filter != null && parameters.Filter.Count > 0)
            {
                // Adds & only when a parameter is already present: with no date this gives
                // ...?filter=a,b, with a date ...?date=yyyyMMdd&filter=a,b.
                if (!url.EndsWith("?"))
                {
                    url += "&";
                }

                return url + "filter=" + string.Join(",", parameters.Filter);
            }

            return url;
        }

        public async Task<IQueryLimitUpperResponse> QueryLimitUpperInfoAsync(IQueryLimitUpperParameters parameters)
        {
            var result = new LimmitUpperResponse();
            var headers = new Dictionary<string, string>();
            var url = Url;

            if (parameters != null)
            {
                if (parameters.Date.HasValue)
                {
                    // Built from the base Url, so the date is always the first parameter.
                    url = Url + "date=" + parameters.Date.Value.ToString("yyyyMMdd");
                }

                url = AppendFilter(url, parameters);
            }

            // Cookie is the only header sent; otherwise the dictionary stays empty.
            if (!string.IsNullOrEmpty(_dataAccessor.ContextProvider?.Cookie))
            {
                headers["Cookie"] = _dataAccessor.ContextProvider.Cookie;
            }

            var response = await _dataAccessor.DataProviders.HttpProvider.HttpGetStringAsync(url, headers);

            // A null body and an empty body are both treated as a failed request.
            if (string.IsNullOrEmpty(response))
            {
                result.ErrorCode = BussinessResponseCode.HttpContentIsNullError;
                result.ErrorMsg = "QueryNewsFlash:can not get the response";
                return result;
            }

            var sinaResult = ConvertToLimitInfo(response, result);

            if (sinaResult == null)
            {
                return result;
            }

            // On success ErrorCode keeps its default value, and the server's status message is
            // copied into ErrorMsg.
            result.Data = sinaResult.Data;
            result.ErrorMsg = sinaResult.StatusMsg;
            return result;
        }
    }
}

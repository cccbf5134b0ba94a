/*
 * Posts JSON requests to the service's specific-data and interval-data endpoints and turns the
 * replies into typed results. RequestTelsatixDataAsync handles the transport for every call: it
 * sets the headers, picks a cookie and returns the raw reply text. The typed methods serialize the
 * request model, pass it through that method, then deserialize the reply and check its status
 * code. The string variant returns the raw text without any check. Each method catches its own
 * exceptions, reports them to the APM center and the logger, and returns null.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.DataAccess.Business;
namespace Weldalio.Sdk.DataApi
{
    internal class TelsatixDataApiHelper : ITelsatixDataApi
    {
        /// <summary>
        /// RequestTelsatixSpecificDataAsync posts here, while both interval methods post to the
        /// interval endpoint below.
        /// </summary>
        public static readonly string TelsatixSpecificDataUrl = "https://data.example/fetch-data-server/fetch/v1/specific_data";
        public static readonly string TelsatixIntervalDataUrl = "https://data.example/fetch-data-server/fetch/v1/interval_data";
        public async Task<string> RequestTelsatixDataAsync(string requestUrl, string requestBody, string sourceId)
        {
            try
            {
                using StringContent httpContent = new(requestBody);
                {
                    httpContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                    // A null or empty source id falls back to "PC", so the Source-Id header is
                    // always sent.
                    if (string.IsNullOrEmpty(sourceId))
                    {
                        sourceId = "PC";
                    }
                    httpContent.Headers.Add("Source-Id", sourceId);
                    httpContent.Headers.Add("Platform", "weldalio");

                    // The cached site cookie is tried first, and ForceGetCookie is awaited only
                    // when that cookie is null or empty.
                    string cookie = CookieManager.GetOfficialSiteCookie();
                    if (string.IsNullOrEmpty(cookie))
                    {
                        cookie = await CookieManager.ForceGetCookie();
                    }

                    using HttpResponseMessage reply = await Weldalio.Core.Globals.HttpPostStringAsync(requestUrl, httpContent, cookie);
                    // A missing reply or missing reply content skips to the null return below, the
                    // same result a caught exception gives.
                    if (reply?.Content != null)
                    {
                        return await reply?.Content?.ReadAsStringAsync();
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception from building the content, getting the cookie, posting or reading
                // the reply is recorded under this widget and business name before null is
                // returned.
                Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new Sdk.Apm.WidgetStatisticInfo { WidgetName = "DataApiHelper", Business = "RequestTelsatixDataAsync" },
                    ex);
                Weldalio.Core.Protocols.Logger.Error("RequestSpecificDataAsync" + ex.Message, true);
            }
            return null;
        }

        public async Task<ResponseSpecificData> RequestTelsatixSpecificDataAsync(RequestSpecificDataModel request, string sourceId)
        {
            try
            {
                string requestBody = System.Text.Json.JsonSerializer.Serialize(request);
                string resData = await this.RequestTelsatixDataAsync(TelsatixSpecificDataUrl, requestBody, sourceId);
                ResponseSpecificModel response = null;
                // When DeserializeObject reports failure, control falls past this block to the
                // null return, so null means a transport or parse failure.
                if (Weldalio.Util.JsonHelper.DeserializeObject(resData, ref response))
                {
                    // Status code 0 is success. Any other code, or a null response object, yields
                    // an empty ResponseSpecificData rather than null, which lets callers tell a
                    // service-side rejection from a failed request.
                    if (response?.StatusCode == 0)
                    {
                        return response?.Data;
                    }
                    else
                    {
                        Weldalio.Core.Protocols.Logger.Info($"{nameof(RequestTelsatixSpecificDataAsync)} Error {response?.StatusCode} {response?.StatusMsg}", true);
                        return new ResponseSpecificData();
                    }
                }

            }
            catch (Exception ex)
            {
                Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new Sdk.Apm.WidgetStatisticInfo { WidgetName = "DataApiHelper", Business = "RequestTelsatixSpecificDataAsync" },
                    ex);
                Weldalio.Core.Protocols.Logger.Error("RequestSpecificDataAsync" + ex.Message, true);
            }
            return null;

        }

        public async Task<ResponseIntervalData> RequestTelsatixIntervalDataAsync(RequestIntervalDataModel request, string sourceId)
        {
            try
            {
                string requestBody = System.Text.Json.JsonSerializer.Serialize(request);
                string resData = await this.RequestTelsatixDataAsync(TelsatixIntervalDataUrl, requestBody, sourceId);
                ResponseIntervalModel response = null;
                // This follows the same flow as the specific-data method: a parse failure ends in
                // null, status 0 returns Data, and other codes or a null response return an empty
                // ResponseIntervalData.
                if (Weldalio.Util.JsonHelper.DeserializeObject(resData, ref response))
                {
                    if (response?.StatusCode == 0)
                    {
                        return response?.Data;
                    }
                    else
                    {
                        Weldalio.Core.Protocols.Logger.Info($"{nameof(RequestTelsatixSpecificDataAsync)} Error {response?.StatusCode} {response?.StatusMsg}", true);
                        return new ResponseIntervalData();
                    }
                }

            }
            catch (Exception ex)
            {
                Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new Sdk.Apm.WidgetStatisticInfo { WidgetName = "DataApiHelper", Business = "RequestTelsatixIntervalDataAsync" },
                    ex);
                Weldalio.Core.Protocols.Logger.Error("RequestTelsatixIntervalDataAsync" + ex.Message, true);

            }
            return null;
        }

        public async Task<string> RequestTelsatixIntervalDataStringAsync(RequestIntervalDataModel request, string sourceId)
        {
            try
            {
                string requestBody = System.Text.Json.JsonSerializer.Serialize(request);
                // The reply text is returned as is, with no deserialization or status check, so
                // callers must inspect the status themselves. Null means the request or its
                // serialization failed.
                return await this.RequestTelsatixDataAsync(TelsatixIntervalDataUrl, requestBody, sourceId);
            }
            catch (Exception ex)
            {
                Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new Sdk.Apm.WidgetStatisticInfo { WidgetName = "DataApiHelper", Business = "RequestTelsatixIntervalDataAsync" },
                    ex);
                Weldalio.Core.Protocols.Logger.Error("RequestTelsatixIntervalDataAsync" + ex.Message, true);

            }
            return null;
        }
    }
}

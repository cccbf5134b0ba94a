/*
 * Posts a dictionary of error fields as JSON to a fixed cloud endpoint and returns the parsed
 * reply. One static HttpClient is shared by all calls, and the cookie header is set by hand on
 * each request from CookieManager. A non-success status, a timeout or any exception yields a
 * response built from two empty strings, so the method does not throw.
 */
using Weldalio.Sdk;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Weldalio.DataVisualization.Component
{
    public class ErrorMsgHttpUpload
    {
        /// <summary>
        /// UseCookies is false so the handler keeps no cookie container, and the Cookie header
        /// added to each request is what gets sent.
        /// </summary>
        private static readonly HttpClientHandler IndicatorHttpHandler = new HttpClientHandler() { UseCookies = false };
        /// <summary>
        /// A call slower than 3 seconds is cancelled with an exception, which the catch below turns
        /// into the empty response.
        /// </summary>
        private static readonly HttpClient IndicatorHttpClient = new HttpClient(IndicatorHttpHandler) { Timeout = TimeSpan.FromSeconds(3) };
        private static string _uploadURI = "https://api.example/futgwapi/api/account/v1/pc/indicator/error/upload";
        public static async Task<IndicatorErrorHttpResponse> PostToCloudAsync(Dictionary<string, string> json)
        {
            // Disposing the request also disposes its content, whichever way the method returns.
            using var httpRequestMessage = new HttpRequestMessage();
            try
            {
                var content = new StringContent(Util.JsonHelper.SerializeObjectByModel(json), Encoding.UTF8, "application/json");
                httpRequestMessage.Content = content;
                httpRequestMessage.Method = HttpMethod.Post;
                httpRequestMessage.RequestUri = new Uri(_uploadURI);
                // HttpRequestHeader.Cookie.ToString() gives the header name "Cookie".
                httpRequestMessage.Headers.Add(HttpRequestHeader.Cookie.ToString(), CookieManager.GetOfficialSiteCookie());

                using var response = await IndicatorHttpClient.SendAsync(httpRequestMessage);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<IndicatorErrorHttpResponse>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    return new IndicatorErrorHttpResponse(string.Empty, string.Empty);
                }
            }
            catch (Exception)
            {
                return new IndicatorErrorHttpResponse(string.Empty, string.Empty);
            }
        }
    }
}

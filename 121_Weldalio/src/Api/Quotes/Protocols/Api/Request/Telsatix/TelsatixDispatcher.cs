/*
 * Posts JSON requests over HTTP to the business URL the data center service gives for this API,
 * and wraps each outcome in a response message carrying trace information. One shared HttpClient
 * with a 3-second timeout serves all calls. _lock guards it and its handler, so a cookie change
 * can swap in a new client and handler while other calls keep the instance they already took. HTTP
 * failures and exceptions during the POST come back as a message with no data rather than as
 * thrown exceptions.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Api.Quotes.Protocols.Dto.Telsatix;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using System;
using System.Diagnostics;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net;
using Weldalio.Core.Interfaces.ELK;
using Weldalio.Core.Interfaces.Dto;
using System.Net.Http.Json;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Telsatix
{
    class TelsatixDispatcher : ITelsatixRequestDispatcher
    {
        private HttpClient? _httpClient;
        private HttpClientHandler? _httpClientHandler;
        private JsonSerializerOptions _options = new JsonSerializerOptions
        {
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
        };

        /// <summary>
        /// Guards _httpClient and _httpClientHandler; Monitor locks are reentrant, so UpdateCookie
        /// can take it again inside GetDataAsyncWithCookie.
        /// </summary>
        private object _lock = new();

        #region BoundInterfaceMembers

        // 映射接口的属性
        public bool IsEnable { get; set; } = true;
        public ITelsatixParser ParserOperation { get; set; } = new TelsatixParserOperation();
        public Guid OwenerUId { get; set; } = ApiGuids.Telsatix;
        public string Name { get; set; } = DispatcherDefine.Telsatix;

        public TelsatixDispatcher()
        {
            CreateHttpClient();
        }
        /// <summary>
        /// Replaces both fields together; apart from the constructor it runs only under _lock, so
        /// readers never see a client paired with another handler.
        /// </summary>
        private void CreateHttpClient()
        {
            _httpClientHandler = new HttpClientHandler();
            _httpClient = new HttpClient(_httpClientHandler)
            {
                Timeout = TimeSpan.FromSeconds(3),
            };
            _httpClient.DefaultRequestHeaders.Add("Accept-Encoding", "gzip");
        }
        // 映射接口的方法
        // reference to the :ITelsatixRequestDispatcher
        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITelsatixRequestModel data)
        {
            return await GetDataAsync(GetHttpClient(), data);
        }
        public async Task<IResponseMessage> GetDataAsyncWithCookie(IDataCenter dataCenter, ITelsatixRequestModel data, CookieContainer cookie)
        {
            HttpClient client;
            // Setting the cookie and reading the client happen under one lock, so this request
            // uses the client carrying the given cookie even if another call swaps it right after.
            lock (_lock)
            {
                UpdateCookie(cookie);
                client = _httpClient;
            }
            return await GetDataAsync(client, data);
        }

        #endregion

        private HttpClient GetHttpClient()
        {
            lock (_lock)
            {
                return _httpClient;
            }
        }

        private void UpdateCookie(CookieContainer cookie)
        {
            lock (_lock)
            {
                // cookie not change, do not need update
                if (_httpClientHandler.CookieContainer != null
                    && _httpClientHandler.CookieContainer == cookie)
                {
                    return;
                }
                if (_httpClientHandler.CookieContainer == null)
                {
                    _httpClientHandler.CookieContainer = cookie;
                    return;
                }

                // The old client is disposed only after its timeout has passed, so a request still
                // in flight on it, handed out earlier by GetHttpClient, can finish.
                var oldClient = _httpClient;
                _ = Task.Delay(oldClient?.Timeout ?? TimeSpan.Zero).ContinueWith(_ => oldClient?.Dispose());
                // A new handler is built rather than changing the old one's container, because an
                // HttpClientHandler refuses property changes once it has sent a request.
                CreateHttpClient();
                _httpClientHandler.CookieContainer = cookie;
                Logger.Info("cookie has been updated, httpClient has been recreated.", true);
            }
        }
        private async Task<IResponseMessage> GetDataAsync(HttpClient httpClient, ITelsatixRequestModel data)
        {
            HttpStatisticTraceInfo elk = new HttpStatisticTraceInfo
            {
                TraceTime = new ElkTraceTime()
            };

            // Serialization happens before any try, and header setup and URL lookup sit outside
            // the inner catches, so failures there reach the caller; only the POST and reading its
            // response are turned into empty messages.
            string requestBody = data.ToSerializer();
            var httpContent = new StringContent(requestBody);
            try
            {
                httpContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                httpContent.Headers.Add("source", AuthCenter.AppFlag);
                httpContent.Headers.Add("traceid", Guid.NewGuid().ToString());

                // 添加额外的Header
                if (data.ExtraHeaders != null)
                {
                    foreach (var headerItem in data.ExtraHeaders)
                    {
                        // Extra headers go on the content headers alongside source and traceid; a
                        // name that is not valid as a content header makes Add throw.
                        httpContent.Headers.Add(headerItem.Key, headerItem.Value);
                    }
                }

                // The start time is taken before the URL lookup, so the measured span includes
                // that lookup.
                elk.TraceTime.SendRequestStartTime = DateTime.Now;
                // Call Service
                var url = DataCenterService.Current.GetBusinessUrl(ApiBusinessType.Telsatix);
                // The trace info is attached now, so every return path, including the catches,
                // reports it.
                var responseMessage = new ResponseMessage
                {
                    Header = { Infos = { elk } }
                };
                try
                {
                    elk.Url = url;
                    using (var response = await httpClient.PostAsyncWithLog(url, httpContent))
                    {
                        elk.TraceTime.SendRequestCompletedTime = DateTime.Now;
                        elk.TraceTime.ReceivedResponseTime = DateTime.Now;
                        elk.StatusCode = response.StatusCode;
                        // A non-OK status returns the message without any data response; the
                        // status code is kept only in the trace info.
                        if (response != null && response.StatusCode == HttpStatusCode.OK)
                        {
                            var responseString = await ProtocolCommon.GetHttpResponseString(response);
                            responseMessage.Body.DataResponses.Add(new WeldalioHttpResponseMessage { ResponseString = responseString });

                            elk.RequestStr = requestBody;
                            return responseMessage;
                        }
                        else
                        {
                            elk.RequestStr = requestBody;
                            return responseMessage;
                        }
                    }
                }
                catch (TimeoutException ex)
                {
                    elk.Url = url;
                    // Timeouts are recorded as 408 and any other exception as 404 in the trace,
                    // and both return the message without data.
                    elk.StatusCode = HttpStatusCode.RequestTimeout;
                    Logger.Error($"telsatix url timeout: {ex.Message}:{ex.StackTrace}", true);
                    return responseMessage;
                }
                catch (Exception ex)
                {
                    elk.Url = url;
                    elk.StatusCode = HttpStatusCode.NotFound;
                    Logger.Error($"telsatix url error: {ex.Message}:{ex.StackTrace}", true);
                    return responseMessage;
                }
            }
            finally
            {
                // The content is disposed on every path once the call ends.
                httpContent?.Dispose();
            }
        }
    }
}

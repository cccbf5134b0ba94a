/*
 * Sends Telsatix requests as JSON POSTs over one shared HttpClient and wraps each reply in a
 * response message that carries trace timing and status. GetDataAsync sends on the current client
 * as it is. GetDataAsyncWithCookie first installs the caller's cookie container, which may replace
 * both the client and the handler, and then sends on whichever client is current. _locker guards
 * the client and handler pair, so a request takes a client whose handler holds the cookies it set.
 * RequestDataAsync returns a message with an empty body rather than throwing when the request
 * itself fails.
 */
using Api.Quotes.OrdersLevel;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Api.Quotes.Protocols.Api.Request.Sort;
using Weldalio.Api.Quotes.Protocols.Dto.Telsatix;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Serialization;
using Weldalio.Core.Common.Extensions;

namespace Snapshots
{
    /// <summary>
    /// 扶摇协议
    /// </summary>
    internal class TelsatixRequestDispatcher : ITelsatixRequestDispatcher, IDataDispatcher
    {
        /// <summary>
        /// This field is replaced together with _httpClientHandler whenever the cookie container
        /// changes, and it is read only under _locker.
        /// </summary>
        private HttpClient _httpClient;
        private HttpClientHandler _httpClientHandler;
        private readonly JsonSerializerOptions _jsonSerializerOptions = new ()
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        private object _locker = new object();
        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsEnable { get; set; } = true;

        /// <summary>
        /// 解析器
        /// </summary>
        public ITelsatixParser ParserOperation { get; set; } = new TelsatixParserOperation();

        /// <summary>
        /// 所属实例
        /// </summary>
        public Guid OwenerUId { get; set; } = ApiGuids.Telsatix;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; } = UiStrings.Text12;

        public TelsatixRequestDispatcher()
        {
            // The client is built here in the constructor, so the handler exists before
            // SetCookieContainer first reads its CookieContainer.
            CreateClient();
        }

        private void CreateClient()
        {
            _httpClientHandler = new HttpClientHandler();
            // Requests are limited to three seconds. In .NET an HttpClient timeout surfaces as
            // TaskCanceledException, which the timeout catch takes along with TimeoutException.
            _httpClient = new HttpClient(_httpClientHandler) { Timeout = TimeSpan.FromSeconds(3) };
            // CreateClient adds this default header each time it runs, so clients rebuilt after a
            // cookie change still send it.
            _httpClient.DefaultRequestHeaders.Add(StringTable.Text168(), StringTable.Text169());
        }
        /// <summary>
        /// 请求
        /// </summary>
        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITelsatixRequestModel data)
        {
            var httpClient = HttpClient;
              var response = await RequestDataAsync(httpClient, data); 
                return response;
          
        }
        /// <summary>
        /// 带cookie请求
        /// </summary>
        public async Task<IResponseMessage> GetDataAsyncWithCookie(IDataCenter dataCenter, ITelsatixRequestModel data, CookieContainer cookie)
        {
            HttpClient httpClient;
            // SetCookieContainer takes _locker again, but Monitor locks are reentrant, so the
            // nested lock does not block. Reading _httpClient inside the same lock ties the client
            // to the cookies just set.
            lock (_locker)
            {
                SetCookieContainer(cookie);
                httpClient = _httpClient;
            }
            var response = await RequestDataAsync(httpClient, data);
            return response;
        }
        HttpClient HttpClient
        {
            get
            {
                lock (_locker)
                {
                    return _httpClient;
                }
            }
        }
        private void SetCookieContainer(CookieContainer cookieContainer)
        {
            lock (_locker)
            {
                // A first container is attached to the existing handler in place, and passing the
                // same container again does nothing. A different container needs a new handler and
                // client, because a handler's settings cannot change once it has sent a request.
                if (_httpClientHandler.CookieContainer == null)
                {
                    _httpClientHandler.CookieContainer = cookieContainer;
                }
                else if (!ReferenceEquals(_httpClientHandler.CookieContainer, cookieContainer))
                {
                    // The old client is disposed only after its timeout has passed, so a request
                    // still in flight on it can finish.
                    var oldClient = _httpClient;
                    _ = Task.Delay(oldClient?.Timeout ?? TimeSpan.Zero).ContinueWith(_ => oldClient?.Dispose());

                    CreateClient();
                    // The container is set on the new handler before it sends anything, while the
                    // lock still keeps other callers away from the new client.
                    _httpClientHandler.CookieContainer = cookieContainer;

                    Weldalio.Core.Protocols.Logger.Info(StringTable.Text170(), true);
                }
            }
        }

        private async Task<IResponseMessage> RequestDataAsync(HttpClient httpClient, ITelsatixRequestModel data)
        {
            var httpStatisticTraceInfo = new HttpStatisticTraceInfo
            {
                TraceTime = new ElkTraceTime()
            };
            // The model must implement ISerializer. Null properties are not dropped here, since
            // this uses WeldalioSerialization rather than _jsonSerializerOptions.
            var jsonData = WeldalioSerialization.ToSerializer((ISerializer)data);
            using StringContent param = new StringContent(jsonData);
            param.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            param.Headers.Add("x-weldalio-app", AuthCenter.AppFlag);
            param.Headers.Add("X-Weldalio-Request-Id", Guid.NewGuid().ToString());
            if (data.ExtraHeaders != null)
            {
                foreach (var item in data.ExtraHeaders)
                {
                    // These headers are added outside the try, so an invalid header makes
                    // Headers.Add throw to the caller instead of being logged.
                    param.Headers.Add(item.Key, item.Value);
                }
            }
            httpStatisticTraceInfo.TraceTime.SendRequestStartTime = DateTime.Now;

            // The URL is looked up on every call, so a change to the business URL takes effect
            // with the next request.
            var handle = DataCenterService.Current.GetBusinessUrl(ApiBusinessType.Telsatix);

            IResponseMessage responseMessage = new ResponseMessage();
            // The trace info is attached before sending, so it reaches the caller on every path,
            // failures included.
            responseMessage.Header.Infos.Add(httpStatisticTraceInfo);
            try
            {
                httpStatisticTraceInfo.Url = handle;
                using HttpResponseMessage response = await httpClient.PostAsyncWithLog(handle, param);
                httpStatisticTraceInfo.TraceTime.SendRequestCompletedTime = DateTime.Now;
                httpStatisticTraceInfo.TraceTime.ReceivedResponseTime = DateTime.Now;
                httpStatisticTraceInfo.StatusCode = response.StatusCode;
                // Only a 200 adds a body. Any other status, such as 500, returns the message with
                // an empty DataResponses list and the status recorded in the trace info.
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    var str = await QuoteParamsHelper.ReadContentAsync(response);

                    responseMessage.Body.DataResponses.Add(new WeldalioHttpResponseMessage { ResponseString = str });

                    httpStatisticTraceInfo.RequestStr = jsonData;
                    return responseMessage;
                }
                // RequestStr is filled only when a response arrived; the catch paths leave it
                // unset.
                httpStatisticTraceInfo.RequestStr = jsonData;
                return responseMessage;
            }
            catch (Exception timeout) when (timeout is TimeoutException || timeout is TaskCanceledException)
            {
                httpStatisticTraceInfo.Url = handle;
                // A timeout is recorded as 408 whatever the server did, which keeps it apart from
                // the other failures in the trace.
                httpStatisticTraceInfo.StatusCode = HttpStatusCode.RequestTimeout;
                Weldalio.Core.Protocols.Logger.Error($"{string.Format("扶摇第三方数据异常TimeoutException:")}{timeout.Message}StackTrace:{timeout.StackTrace}", true);
                return responseMessage;
            }
            catch (Exception ex)
            {
                httpStatisticTraceInfo.Url = handle;
                // Every other exception is recorded as 404.
                httpStatisticTraceInfo.StatusCode = HttpStatusCode.NotFound;
                Weldalio.Core.Protocols.Logger.Error($"{string.Format("扶摇异常Exception:")}{ex.Message}StackTrace:{ex.StackTrace}", true);
                return responseMessage;
            }
        }
    }
}

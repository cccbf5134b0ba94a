/*
 * Posts a Telsatix request model as JSON to a URL supplied by the data center API service, and
 * wraps the reply text in a ResponseMessage. Both public entry points build an HttpClient with a
 * 3-second timeout and hand it to the private GetDataAsync, which does all the work. The cookie
 * variant uses a handler bound to the caller's CookieContainer. A trace record is attached to the
 * response header before sending and is filled in on the way with URL, times, status code and
 * request body. No failure is thrown to the caller: a non-OK status, a timeout or any other
 * exception still returns the response, only without a body entry.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Dto.Telsatix;
using Weldalio.Core;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces.Interface.Distractor;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Serialization;
using System.Text.Json.Serialization;
using System.IO.Compression;
using System.IO;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Telsatix
{
    class TelsatixDistractor : ITelsatixRequestDistractor
    {
        public bool IsEnable { get; set; } = true;
        private JsonSerializerOptions _options = new JsonSerializerOptions()
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };
        public async Task<Core.Interfaces.Dto.IResponseMessage> GetDataAsync(Core.Interfaces.DataCenter.IDataCenter dataCenter, ITelsatixRequestModel data)
        {
            // The client is disposed when this method returns, which is only after the awaited
            // inner call has finished reading the body.
            using var httpClient = new HttpClient();
            // A request that runs past 3 seconds is cancelled by HttpClient and ends in the
            // timeout catch below.
            httpClient.Timeout = TimeSpan.FromSeconds(3); //等待响应最长时间为3秒 

            return await GetDataAsync(httpClient, data);
        }

        public async Task<Core.Interfaces.Dto.IResponseMessage> GetDataAsyncWithCookie(Core.Interfaces.DataCenter.IDataCenter dataCenter, ITelsatixRequestModel data,
            CookieContainer cookie)
        {
            // Cookies the server sets land in the caller's container, so a later call with the
            // same container sends them back.
            var httpClientHandler = new HttpClientHandler()
            {
                CookieContainer = cookie
            };
            // HttpClient built from a handler disposes that handler with itself by default.
            using var httpClient = new HttpClient(httpClientHandler);
            httpClient.Timeout = TimeSpan.FromSeconds(3); //等待响应最长时间为3秒 

            return await GetDataAsync(httpClient, data);
        }

        /// <summary>
        /// Only the 200 path adds an entry to Body.DataResponses. Callers can tell failure from an
        /// empty DataResponses list and the StatusCode on the trace record.
        /// </summary>
        private async Task<Core.Interfaces.Dto.IResponseMessage> GetDataAsync(HttpClient httpClient, ITelsatixRequestModel data)
        {
            var elk = new HttpStatisticTraceInfo()
            {
                TraceTime = new ElkTraceTime()
            };

            //序列化请求数据
            var requestBody = data.ToSerializer();

            // StringContent defaults to text/plain. That type is replaced just below.
            var httpContent = new StringContent(requestBody);

            //设置请求类型
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            httpContent.Headers.Add("source", "weldalio");
            // A fresh traceid is generated for every call.
            httpContent.Headers.Add("traceid", Guid.NewGuid().ToString());
            // The handler has no automatic decompression configured, so a gzip reply arrives
            // compressed and is inflated by hand below. Because the client is new per call, this
            // header is added only once.
            httpClient.DefaultRequestHeaders.Add("Accept-Encoding", "gzip");

            // 发送时间
            elk.TraceTime.SendRequestStartTime = DateTime.Now;

            //统一由接口服务返回url
            var url = DataCenterApiService.CurrentService.GetBusinessUrl(ApiBusinessType.Telsatix);
            var response = new ResponseMessage();
            // The trace object is added once here and filled in on each result path.
            response.Header.Infos.Add(elk);

            try
            {
                elk.Url = url;
                using (var httpResponseMessage = await httpClient.PostAsyncWithLog(url, httpContent))
                {
                    // Both times get the same moment, taken after the response has arrived.
                    elk.TraceTime.SendRequestCompletedTime = DateTime.Now;
                    elk.TraceTime.ReceivedResponseTime = DateTime.Now;
                    elk.StatusCode = httpResponseMessage.StatusCode;

                    if (httpResponseMessage != null && httpResponseMessage.StatusCode == HttpStatusCode.OK)
                    {
                        var rspJson = string.Empty;
                        // Example: with Content-Encoding "gzip", the stream is inflated before it
                        // is read as text. Any other encoding is read directly as a string.
                        if (httpResponseMessage.Content.Headers.ContentEncoding.Contains("gzip"))
                        {
                            using Stream stream = await httpResponseMessage.Content.ReadAsStreamAsync();
                            using GZipStream gzipStream = new GZipStream(stream, CompressionMode.Decompress);
                            using StreamReader reader = new StreamReader(gzipStream);
                            rspJson = await reader.ReadToEndAsync();
                        }
                        else
                        {
                            rspJson = await httpResponseMessage.Content.ReadAsStringAsync();
                        }
                        response.Body.DataResponses.Add(new WeldalioHttpResponseMessage
                        {
                            ResponseString = rspJson
                        });
                        // RequestStr is set only when an HTTP response arrived. The exception
                        // paths leave it empty.
                        elk.RequestStr = requestBody;

                        return response;
                    }
                    else
                    {
                        // A non-OK status such as 500 returns the response with the trace filled
                        // in but no body entry.
                        elk.RequestStr = requestBody;
                        return response;
                    }

                }
            }
            catch (Exception ex) when (ex is TimeoutException || ex is TaskCanceledException)
            {
                // HttpClient reports its own Timeout as a TaskCanceledException, so an expired
                // 3-second limit is recorded here as 408.
                elk.Url = url;
                elk.StatusCode = HttpStatusCode.RequestTimeout;
                Logger.Error($"telsatix url timeout: {ex.Message}:{ex.StackTrace}", true);
                return response;
            }
            catch (Exception ex)
            {
                // Every other failure is recorded as 404.
                elk.Url = url;
                elk.StatusCode = HttpStatusCode.NotFound;
                Logger.Error($"telsatix url error: {ex.Message}:{ex.StackTrace}", true);
                return response;
            }
        }

        /// <summary>
        /// Default parser and identity values exposed through the distractor interface.
        /// </summary>
        public ITelsatixParser ParserOperation { get; set; } = new TelsatixParserOperation();

        public Guid OwenerUId { get; set; } = ApiUidDefine.Telsatix;
        public string Name { get; set; } = DistractorDefine.Telsatix;


    }
}

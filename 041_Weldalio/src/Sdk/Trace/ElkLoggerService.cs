/*
 * Builds one trace line for a client event and posts it, gzip-compressed, to a tracing endpoint
 * over HTTP. SendLoggerToElk writes a timestamped header, then a hand-assembled JSON object whose
 * caller-supplied fields pass through JsonEscape. It compresses the UTF-8 bytes in memory and
 * sends them as the request body. Any exception along the way is caught and written to Logger, so
 * callers never see a failure.
 */
using Weldalio.Core.Common.Extensions;
using Weldalio.Core.Protocols;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Weldalio.Sdk.Trace
{
    public static class ElkLoggerService
    {
        public static async Task SendLoggerToElk(string elkId, string codeResult, string moduleName, string subName, string loggerString, string userId)
        {
            try
            {
                //系统时间
                DateTime currentTime = DateTime.Now;
                //格式化时间
                var datetimestring = currentTime.ToString("[yyyy-MM-dd HH:mmm:ss.fff]");
                //拼日志字符串
                var logStr = datetimestring + " [TRACE] [" + elkId + "] [ixlera-weldalio-client] [" + moduleName+ "] "
                    + "[{\"code\":\"" + JsonEscape(codeResult) + "\",\"filever\":\"" + JsonEscape(Helpers.GetExeVersion()) + "\",\"flags\":\"1\",\"kind\":\"CLIENT\",\"message\":\"\",\"name\":\"\",\"output_0\":[\"" + JsonEscape(loggerString) + "\"],\"parent_span_id\":\"\",\"result\":\"N\",\"rt\":\"0\",\"span_id\":\"0\",\"subname\":\"" + JsonEscape(subName) + "\",\"user_id\":\"" + JsonEscape(userId) + "\",\"ver\":\"1.1\"}]\n"
                    ;

                var rl = "http://apm.tracing.example/trace";
                var url = rl + "?appId=4&isZip=1";
                using var client = new HttpClient() { BaseAddress = new Uri(rl) };
                byte[] bytes = Encoding.UTF8.GetBytes(logStr);
                MemoryStream outStream = new MemoryStream();
                // leaveOpen is true, so disposing the GZip stream writes its trailer without
                // closing outStream, which is still needed as the body.
                using (GZipStream gzipStream = new GZipStream(outStream, CompressionMode.Compress, true))
                {
                    gzipStream.Write(bytes, 0, bytes.Length);
                }
                // Rewinds so StreamContent reads the compressed bytes from the start instead of
                // from the end.
                outStream.Position = 0;
                using StreamContent requestContent = new StreamContent(outStream);
                requestContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
                requestContent.Headers.ContentEncoding.Add("gzip");
                using HttpResponseMessage response = await client.PostAsyncWithLog(url, requestContent);
            }
            catch (Exception ex)
            {
                Logger.Info("SendLoggerToElk Error, Message:"+ ex.Message, true);
            }
        }

        private static string JsonEscape(string value)
        {
            // Serializes the string as a quoted JSON literal and then strips the surrounding
            // quotes; for example ab"c becomes ab\"c.
            string quoted = JsonConvert.ToString(value);
            return quoted.Substring(1, quoted.Length - 2);
        }
    }
}

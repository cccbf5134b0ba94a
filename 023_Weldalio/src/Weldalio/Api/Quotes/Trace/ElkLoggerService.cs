/*
 * Sends one log record to a remote HTTP endpoint: the fields are stitched into a JSON text,
 * gzip-compressed in memory and posted with a content type and content encoding taken from the
 * string table. Any failure, from formatting through the request, is caught and logged at info
 * level, so callers awaiting SendLoggerToElk never see an exception. EscapeJson turns free text
 * into JSON string content for splicing between quotes.
 */
using Weldalio.Core;
using Weldalio.Core.Common.Extensions;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Operations;
using Weldalio.Core.Protocols;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using App.Text;

namespace Weldalio.Api.Quotes.Trace
{
    public static class ElkLoggerService
    {
        public static async Task SendLoggerToElk(string codeResult, string moduleName, string subName, string message, List<string> outPut, string userId) {
            try
            {
                string timeFmt = DateTime.Now.ToString(StringTable.GetString729());
                // JSON is built by string concatenation. message, subName and userId are escaped
                // as JSON string content before they are inserted.
                string json = string.Format(StringTable.GetString730(), timeFmt, Guid.NewGuid(), moduleName) + StringTable.GetString731() + codeResult + StringTable.GetString732() + HealthReport.GetExeVersion()
                    + StringTable.GetString733() + EscapeJson(message) + StringTable.GetString734() + JsonConvert.SerializeObject(outPut) + StringTable.GetString735() + EscapeJson(subName) + StringTable.GetString736() + EscapeJson(userId) + StringTable.GetString737();
                var baseUrl = StringTable.GetString738();

                using (var client = new HttpClient { BaseAddress = new Uri(baseUrl) })
                { 
                    //json数据
                    byte[] jsonBytes = Encoding.UTF8.GetBytes(json);
                    //创建内存流
                    MemoryStream ms = new MemoryStream();
                    //创建GZip压缩流
                    using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true))
                    {
                        //压缩
                        zip.Write(jsonBytes, 0, jsonBytes.Length);
                    }
                    // The GZipStream was opened with leaveOpen true, so disposing it (which writes
                    // the final compressed block) leaves ms usable. Rewinding to 0 makes
                    // StreamContent send from the first byte instead of from the end.
                    ms.Position = 0;
                    //创建Content
                    StreamContent content = new StreamContent(ms);
                    //设置Header
                    content.Headers.ContentType = MediaTypeHeaderValue.Parse(StringTable.GetString739());
                    content.Headers.ContentEncoding.Add(StringTable.Text169());
                    //发送请求
                    await client.PostAsyncWithLog(baseUrl + StringTable.GetString740(), content);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, with the exception message after a table prefix;
                // nothing is rethrown.
                Logger.Info(StringTable.GetString741() + ex.Message, true);
            }
        }

        /// <summary>
        /// JsonConvert.ToString returns the text as a quoted JSON string, and dropping the first
        /// and last characters keeps only the escaped content. Example: a"b becomes "a\"b" and then
        /// a\"b.
        /// </summary>
        private static string EscapeJson(string value)
        {
            string quoted = JsonConvert.ToString(value);
            return quoted.Substring(1, quoted.Length - 2);
        }
    }
}

using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Core.Common.Extensions;
using Weldalio.Core.Protocols;
using Weldalio.Util;

namespace Weldalio.Sdk.Net
{
    /// <summary>
    /// The trace uploader of <see cref="TracePackWork"/>: posts the collected statistics, gzipped, to the trace
    /// service's address (<see cref="UrlType.TraceStatistic"/>) under the caller's app id. A failed post is logged,
    /// as the other trace senders log theirs.
    /// </summary>
    public class TraceSend
    {
        private static readonly HttpClient Client = new HttpClient();

        public async Task PostDataByGZip(string data, string appid)
        {
            try
            {
                string url = HttpManager.GetReplaceUrl(UrlType.TraceStatistic);
                url += (url.Contains("?") ? "&" : "?") + "appid=" + Uri.EscapeDataString(appid);
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                var packed = new MemoryStream();
                using (var zip = new GZipStream(packed, CompressionMode.Compress, true))
                {
                    zip.Write(bytes, 0, bytes.Length);
                }
                packed.Position = 0;
                var content = new StreamContent(packed);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                content.Headers.ContentEncoding.Add("gzip");
                (await Client.PostAsyncWithLog(url, content).ConfigureAwait(false)).Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error("PostDataByGZip: " + ex.Message, true);
            }
        }
    }
}

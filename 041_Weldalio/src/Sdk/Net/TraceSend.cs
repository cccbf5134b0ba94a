using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Common;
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
                var content = new ByteArrayContent(GzipUtil.Compress(Encoding.UTF8.GetBytes(data)));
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

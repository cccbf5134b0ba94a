using System.Threading.Tasks;

namespace Weldalio.Util
{
    /// <summary>
    /// The address-first form of HttpHelper.HttpGetStringAsync that 063's courier box calls; with logResponse the
    /// reply goes to the quote log beside the request line HttpHelper writes.
    /// </summary>
    public static class HttpStringExtension
    {
        public static async Task<string> HttpGetStringAsync(this string url, bool logResponse)
        {
            var text = await HttpHelper.HttpGetStringAsync(url);
            if (logResponse)
            {
                LogHelper.Quote.LogDebug($"HTTP GET {url} replied: {text}");
            }
            return text;
        }
    }
}

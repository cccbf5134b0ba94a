using System.Threading.Tasks;

namespace Product.B2B
{
    /// <summary>
    /// The HTTP calls of the B2B product's web requests, which its callers name and no file held: a GET of an
    /// address's text goes through the library's shared HTTP client (proxy and logging as everywhere else).
    /// </summary>
    public static class HttpUtilities
    {
        public static Task<string> HttpGetStringAsync(string url)
        {
            return Weldalio.Core.Globals.HttpGetStringAsync(url);
        }
    }
}

/*
 * Async HTTP access that returns each response body as a string. One GET overload takes only a
 * header dictionary. The other GET and the POST also take a cookie string, and their headers
 * default to null. The POST sends http_content as the request body.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Weldalio.Core.Interfaces.DataAccess.DataProviders
{
    public interface IHttpProvider
    {
        Task<string> HttpGetStringAsync(string url, Dictionary<string, string> head);

        Task<string> HttpPostStringAsync(string url, HttpContent http_content, string cookie, Dictionary<string, string> head = null);

        Task<string> HttpGetStringAsync(string url, string cookie, Dictionary<string, string> head = null);
    }
}

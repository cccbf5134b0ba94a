/*
 * Extends the base trace record with an HTTP status code, a message and a URL, each kept in a
 * plain field behind a property without checks.
 */
using System.Net;

namespace Weldalio.Core.DataModel.Statistic
{
    public class HttpStatisticTraceInfo : HqStatisticTraceInfo
    {
        HttpStatusCode _status_code;
        public HttpStatusCode StatusCode { get => _status_code; set => _status_code = value; }
        string _message;
        public string Message { get => _message; set => _message = value; }
        string _url;
        public string Url { get => _url; set => _url = value; }
    }
}

/*
 * Routes HTTP request events to the Http APM logging helpers, each on a thread-pool task so the
 * caller is not blocked. The tasks are not awaited, so the caller never sees their order or their
 * failures.
 */
using Weldalio.Core.Common.Extensions;
using System.Threading.Tasks;

namespace Weldalio.Sdk.ApmReport
{
    internal class ApmHttpHandler : IHttpHandler
    {
        public void OnRequest(string url)
        {
            Task.Run(() => Http.AddRequestCountLog(url));
        }

        public void OnRequestError(string url, string errorCode, string errorInfo)
        {
            // This two-argument error overload fills the sub-business with none, while the
            // overload below passes the caller's value.
            Task.Run(() => Http.AddRequestErrorLog(url, errorCode, "http", "none", errorInfo));
        }

        public void OnRequestError(string url, string errorCode, string subBusiness, string errorInfo)
        {
            Task.Run(() => Http.AddRequestErrorLog(url, errorCode, "http", subBusiness, errorInfo));
        }

        public void OnRequestOK(string url, long timeCost)
        {
            Task.Run(() => Http.AddRequestOKLog(url, timeCost));
        }

        public void OnRequestTimeout(string url, string errorCode, string errorInfo)
        {
            Task.Run(() => Http.AddRequestTimeoutLog(url, errorCode, "http", "none", errorInfo));
        }

        
    }
}

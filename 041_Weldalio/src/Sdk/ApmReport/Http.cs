/*
 * Formats HTTP request outcomes as APM logs under the pc-http module. Count, timeout and error
 * entries share one builder that records the URL and the current network status. OK entries record
 * the URL and the time cost instead.
 */
namespace Weldalio.Sdk.ApmReport
{
    internal static class Http
    {
        public const string ApmModule = "pc-http";

		public static void AddRequestCountLog(string url, string business = "http", string subBusinessName = "none", string extData = "")
        {
            // Count entries pass error code 0 because they mark a request being made, not a
            // failure.
            AddRequestLogBase("apm_count", url, "0", business, subBusinessName, extData);
        }

        public static void AddRequestOKLog(string url, long timeCost, string business = "http", string subBusinessName = "none", string extData = "")
        {
            var okData = System.Text.Json.JsonSerializer.Serialize(new
            {
                version = "1.0",
                url = url,
                timecost = timeCost
            });
            // Unlike the other entries, this one always uses error code 0 and carries timecost
            // instead of network status.
            PerformanceMonitor.PostLogToApm(ApmModule, "apm_http_ok", business, subBusinessName, "0", okData, extData);
        }

        public static void AddRequestTimeoutLog(string url, string errorCode, string business = "http", string subBusinessName = "none", string extData = "")
        {
            AddRequestLogBase("apm_http_timeout", url, errorCode, business, subBusinessName, extData);
        }

        public static void AddRequestErrorLog(string url, string errorCode, string business = "http", string subBusinessName = "none", string extData = "")
        {
            AddRequestLogBase("apm_http_error", url, errorCode, business, subBusinessName, extData);
        }

        private static void AddRequestLogBase(string logType, string url, string errorCode, string business, string subBusinessName, string extData)
        {
            // Produces JSON like {"version":"1.0","url":...,"network_status":...}. The status is
            // read when this method runs, which may be after the request itself.
            string errorData = System.Text.Json.JsonSerializer.Serialize(new
            {
                version = "1.0",
                url = url,
                network_status = PerformanceMonitor.NetworkStatusString
            });
            PerformanceMonitor.PostLogToApm(ApmModule, logType, business, subBusinessName, errorCode, errorData, extData);
        }

	}
}

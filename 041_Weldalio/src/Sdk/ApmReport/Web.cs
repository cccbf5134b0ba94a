/*
 * Turns browser (Cef) page events into JSON payloads and sends them through
 * PerformanceMonitor.PostLogToApm under the module "pc-web", each with its own log type. The load
 * results and resource errors include the current network status digit. PostLogToApm drops
 * everything sent before monitoring has started.
 */
using System.Text.Json;

namespace Weldalio.Sdk.ApmReport
{
    internal static class Web
    {
        /// <summary>
        /// Empty or null URLs are skipped. Each navigation sends a count of 1, for example
        /// {"version":"1.0","url":"…","count":1}.
        /// </summary>
        public static void AddNavigateCountLog(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            var count = new { version = "1.0", url = url, count = 1 };

            var info_json = JsonSerializer.Serialize(count);

            PerformanceMonitor.PostLogToApm(
                "pc-web",
                "apm_count",
                "Cef",
                "Count",
                "0",
                info_json, ""
            );

        }
        /// <summary>
        /// firstLoad is sent as "1" or "0", and extData is passed through unchanged.
        /// </summary>
        public static void AddLoadSuccessLog(string url, bool firstLoad, long nativaCreateTime, long nativeDomTime, long nativeLoadEndTime, string extData)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            var info = new
            {
                version = "1.0",
                url = url,
                nativaCreateTime = nativaCreateTime,
                nativeDomTime = nativeDomTime,
                nativeLoadEndTime = nativeLoadEndTime,
                isNetworkAvailable = PerformanceMonitor.NetworkStatusString,
                firstLoad = firstLoad ? "1" : "0"
            };

            var info_json = JsonSerializer.Serialize(info);

            PerformanceMonitor.PostLogToApm(
                "pc-web",
                "apm_web_ok",
                "Cef",
                "",
                "0",
                info_json,
                extData
            );
        }

        /// <summary>
        /// Unlike the two methods above, it posts even when url is empty. The errorCode becomes
        /// PostLogToApm's error code, and extData is always "{}".
        /// </summary>
        public static void AddLoadErrorLog(
            string url, string errorCode, string errorText)
        {

            var info = new
            {
                version = "1.0",
                url = url,
                errorText = errorText,
                isNetworkAvailable = PerformanceMonitor.NetworkStatusString
            };

            var info_json = JsonSerializer.Serialize(info);

            PerformanceMonitor.PostLogToApm(
                "pc-web",
                "apm_web_error",
                "Cef",
                "",
                errorCode,
                info_json,
                "{}"
            );
        }

        /// <summary>
        /// The payload has no version field; errorCode and extData are passed straight through.
        /// </summary>
        public static void AddInnerResourceErrorLog(
            string resUrl,
            string mainUrl,
            string errorCode,
            string extData)
        {
            var info = new
            {
                resUrl = resUrl,
                mainUrl = mainUrl,
                isNetworkAvailable = PerformanceMonitor.NetworkStatusString
            };

            var info_json = JsonSerializer.Serialize(info);

            PerformanceMonitor.PostLogToApm(
                "pc-web",
                "apm_web_resource_fail",
                "Cef",
                "",
                errorCode,
                info_json,
                extData
            );

        }
    }
}

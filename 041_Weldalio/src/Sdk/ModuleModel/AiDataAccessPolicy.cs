/*
 * Sorts data API names into history, sort, news, realtime and internal trusted groups, and holds
 * fixed numeric limits for them. Names are grouped by exact, case-sensitive string match.
 * GetDailyLimit uses the Is…Api checks to pick a daily cap; any other name, including null, gets
 * int.MaxValue.
 */
namespace Weldalio.Sdk.ModuleModel
{
    internal static class AiDataAccessPolicy
    {
        /// <summary>
        /// Daily caps that GetDailyLimit returns; realtime and trusted APIs have none here.
        /// </summary>
        public const int HistoryDailyLimit = 1000;
        public const int SortDailyLimit = 1000;
        public const int NewsDailyLimit = 1000;

        /// <summary>
        /// These per-call caps for realtime, history, sort and news are not read anywhere in this
        /// class.
        /// </summary>
        public const int RealtimeMaxSecuritiesPerCall = 200;
        public const int RealtimeMaxFieldsPerCall = 20;

        public const int HistoryMaxSecuritiesPerCall = 1;
        public const int HistoryMaxFieldsPerCall = 10;
        public const int HistoryMaxRowsPerSecurity = 500;
        public const int HistoryMaxTimeRangeDays = 30;

        public const int SortMaxCount = 500;
        public const int SortMaxOffset = 1000;
        public const int SortMaxFields = 10;

        public const int NewsMaxCount = 20;

        public const string SortApi = "RequestSortDataAsync";
        public const string NewsApi = "QueryNewsFlashAsync";

        /// <summary>
        /// IsHistoryApi's switch repeats these names as literals and does not read this array, so
        /// any change must be made in both places. The same holds for RealtimeApis and
        /// InternalTrustedApis with their checks.
        /// </summary>
        public static readonly string[] HistoryApis = new string[]
        {
            "RequestCandleDataAsync",
            "RequestTrendDataAsync",
            "RequestIntradayTrendDataAsync",
            "RequestPreMarketTrendDataAsync",
            "RequestPostMarketTrendDataAsync",
            "RequestTickDataAsync",
            "RequestIntradayTickDataAsync",
            "RequestPreMarketTickDataAsync",
            "RequestPostMarketTickDataAsync",
            "QueryHistorySnapshotAsync",
        };

        public static readonly string[] RealtimeApis = new string[]
        {
            "RequestRealtimeDataAsync",
            "RequestIntradayRealtimeDataAsync",
            "RequestPreMarketRealtimeDataAsync",
            "RequestPostMarketRealtimeDataAsync",
        };

        public static readonly string[] InternalTrustedApis = new string[]
        {
            "GetCookie",
            "HttpGetAsync",
            "HttpPostAsync",
        };

        public static bool IsHistoryApi(string api)
        {
            // A null api matches no case, falls to default and returns false.
            switch (api)
            {
                case "RequestCandleDataAsync":
                case "RequestTrendDataAsync":
                case "RequestIntradayTrendDataAsync":
                case "RequestPreMarketTrendDataAsync":
                case "RequestPostMarketTrendDataAsync":
                case "RequestTickDataAsync":
                case "RequestIntradayTickDataAsync":
                case "RequestPreMarketTickDataAsync":
                case "RequestPostMarketTickDataAsync":
                case "QueryHistorySnapshotAsync":
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsSortApi(string api)
        {
            return api == SortApi;
        }

        public static bool IsNewsApi(string api)
        {
            return api == NewsApi;
        }

        public static bool IsRealtimeApi(string api)
        {
            return api == "RequestRealtimeDataAsync"
                || api == "RequestIntradayRealtimeDataAsync"
                || api == "RequestPreMarketRealtimeDataAsync"
                || api == "RequestPostMarketRealtimeDataAsync";
        }

        public static bool IsInternalTrustedApi(string api)
        {
            return api == "GetCookie"
                || api == "HttpGetAsync"
                || api == "HttpPostAsync";
        }

        /// <summary>
        /// No name belongs to two groups, so the order of these checks does not change the result.
        /// For example, RequestTickDataAsync gives 1000 and RequestRealtimeDataAsync gives
        /// int.MaxValue.
        /// </summary>
        public static int GetDailyLimit(string api)
        {
            if (IsHistoryApi(api)) return HistoryDailyLimit;
            if (IsSortApi(api)) return SortDailyLimit;
            if (IsNewsApi(api)) return NewsDailyLimit;
            return int.MaxValue;
        }
    }
}

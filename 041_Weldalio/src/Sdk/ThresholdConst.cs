namespace Weldalio.Sdk
{
    /// <summary>
    /// 阈值参数
    /// </summary>
    static class ThresholdConst
    {
        /// <summary>
        /// These are key names, not values; the slow request value they look up is in milliseconds.
        /// </summary>
        public const string Http = "http";
        public const string Https = "https";
        public const string Base = "base";
        /// <summary>
        /// 慢请求时间, 单位毫秒
        /// </summary>
        public const string SlowRequestTime = "slow_request_time";
    }
}

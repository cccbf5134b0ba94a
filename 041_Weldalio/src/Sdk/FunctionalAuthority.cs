namespace Weldalio.Sdk
{
    /// <summary>
    /// Permission codes; most are numeric strings, but SoftwareUpdate is an alphabetic code.
    /// </summary>
    public class FunctionalAuthority
    {
        /// <summary>
        /// 网格交易权限
        /// </summary>
        public const string GridTransction = "10001";
        /// <summary>
        /// 智能交易权限
        /// </summary>
        public const string SmartTrade = "10002";
        /// <summary>
        /// 软件升级
        /// </summary>
        public const string SoftwareUpdate = "rjgx";
    }
}

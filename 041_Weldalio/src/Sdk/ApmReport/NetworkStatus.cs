namespace Weldalio.Sdk.ApmReport
{
    /// <summary>
    /// Reachability flag that goes into APM reports.
    /// </summary>
    internal enum NetworkStatus
    {
        /// <summary>
        /// 网络不连通
        /// </summary>
        Disconnected = 0,

        /// <summary>
        /// 网络连通
        /// </summary>
        Connected = 1,
    }
}

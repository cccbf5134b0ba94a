namespace Weldalio.Sdk.ApmReport
{
    /// <summary>
    /// Result codes of the performance reporting library. Only DllLoadFailed is negative, and it
    /// means the library itself could not be called.
    /// </summary>
    internal enum HxPerfApiError
    {
        /// <summary>
        /// 调用dll出错异常
        /// </summary>
        DllLoadFailed = -1,

        /// <summary>
        /// 成功调用
        /// </summary>
        NoError = 0,

        /// <summary>
        /// 出错，传入的参数不对
        /// </summary>
        InvalidParam = 1,

        /// <summary>
        /// 版本错误：内部使用
        /// </summary>
        VersionError = 2,
    }
}

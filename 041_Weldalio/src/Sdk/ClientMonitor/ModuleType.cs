namespace Weldalio.Sdk.ClientMonitor
{
    /// <summary>
    /// Top-level monitoring modules. Sub-module ids are built from these prefixes.
    /// </summary>
    public enum ModuleType
    {
        /// <summary>
        /// 登录
        /// </summary>
        [System.ComponentModel.Description("登录")] 
        Login = 10000001,
        /// <summary>
        /// The Description text is the label shown for the module.
        /// </summary>
        [System.ComponentModel.Description("交易")]
        Trade = 10000002,
        /// <summary>
        /// Security-related monitoring items.
        /// </summary>
        [System.ComponentModel.Description("安全")]
        Security = 10000003,
    }
}

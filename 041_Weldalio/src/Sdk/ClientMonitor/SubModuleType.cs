namespace Weldalio.Sdk.ClientMonitor
{
    /// <summary>
    /// 子模块类型枚举
    /// 父模块ID+子模块ID+IDTYPE=最终施压的ID
    /// </summary>
    public enum SubModuleType
    {
        /// <summary>
        /// 登录认证中心时长
        /// </summary>
        [System.ComponentModel.Description("登录认证中心时长")]
        LoginAuthCenterTime = 100000011,

        /// <summary>
        /// 登录认证中心失败
        /// </summary>
        [System.ComponentModel.Description("登录认证中心失败")]
        LoginAuthCenterFailed = 100000012,

        /// <summary>
        /// 登录服务时长
        /// </summary>
        [System.ComponentModel.Description("登录服务时长")]
        LoginDataCenterTime = 100000013,

        /// <summary>
        /// 登录服务失败
        /// </summary>
        [System.ComponentModel.Description("登录服务失败")]
        LoginDataCenterFailed = 100000014,

        /// <summary>
        /// 登录成功后处理时长
        /// </summary>
        [System.ComponentModel.Description("登录成功后处理时长")]
        LoginSuccessAfterHandleTime = 100000015,

        /// <summary>
        /// 登录https情况
        /// </summary>
        [System.ComponentModel.Description("登录https情况")]
        LoginHttpsStatus = 100000016,

        /// <summary>
        /// 登录界面创建时长
        /// </summary>
        [System.ComponentModel.Description("登录界面创建时长")]
        LoginWindowCreateTime = 100000017,

        /// <summary>
        /// 登录数据加载时长
        /// </summary>
        [System.ComponentModel.Description("登录数据加载时长")]
        LoginWindowLoadedTime = 100000018,

        /// <summary>
        /// 登录全过程时长
        /// </summary>
        [System.ComponentModel.Description("登录全过程时长")]
        LoginProcExecTime = 100000019,

        /// <summary>
        /// Timings for parsing BS points on historical and current-day candles.
        /// </summary>
        [System.ComponentModel.Description("历史k线bs点解析")]
        Trade_KBSHistoryParsejson = 100000021,//历史k线解析时长
        /// <summary>
        /// The Description attribute on the following member gives the text used in reports.
        /// </summary>
        [System.ComponentModel.Description("当天k线bs点解析")]

        Trade_KBSCurrentParsejson = 100000022,//实时k线解析时长
        /// <summary>
        /// Failure counter for BS point parsing.
        /// </summary>
        [System.ComponentModel.Description("k线bs点解析失败")]

        Trade_KBSParsejsonFailed = 100000022,//实时k线解析时长失败

        // ===== 安全 =====
        [System.ComponentModel.Description("后台巡检异常")]
        PostStartupSweep = 100000031,

        /// <summary>
        /// Raised when the API-hook self-check reports an anomaly.
        /// </summary>
        [System.ComponentModel.Description("API-hook 自校验异常")]
        ApiHookGuard = 100000032,

        /// <summary>
        /// Raised when a runtime environment sample matches.
        /// </summary>
        [System.ComponentModel.Description("运行时环境采样命中")]
        RuntimeEnvSampled = 100000033,
    }
}

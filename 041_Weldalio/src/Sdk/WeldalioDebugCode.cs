namespace Weldalio.Sdk
{
     /// <summary>
    /// 启动时传入的debug代码
    /// </summary>
    public enum WeldalioDebugCode
    {
        /// <summary>
        /// 时间节点 直接表现：真实新闻资讯的显示时间与截图时间
        /// </summary>
        TimeIndex = 1,

        /// <summary>
        /// sessionstate
        /// </summary>
        SessionState =2,

        /// <summary>
        /// 性能监控。直接表现：启动传入该code，则启动时自动尝试打开监控窗口。
        /// </summary>
        OpenMonitor = 3,

        /// <summary>
        /// 出现报错的时候，获取NativeHost.dll的信息
        /// </summary>
        PassPort = 4,

        /// <summary>
        /// 网页测试窗口
        /// </summary>
        TestWebWindow = 5,        

        /// <summary>
        /// b2b debug
        /// </summary>
        B2BDebug = 6,

        /// <summary>
        /// 推送png功能
        /// </summary>
        PushJob = 7,

        /// <summary>
        /// 诊断功能
        /// </summary>
        Diagnose = 8,

        /// <summary>
        /// 本地预警监控开关
        /// </summary>
        WarnLocalMonitor = 9,

        /// <summary>
        /// 系统信息
        /// </summary>
        SystemInfo = 10,

        /// <summary>
        /// 窗口设计器，传字符串的board就可以了
        /// </summary>
        OpenUIDemo =11,

        /// <summary>
        /// -1 lies outside the 1–11 range of the other codes. No member is 0, so
        /// default(WeldalioDebugCode) holds 0, which matches no named code.
        /// </summary>
        Str = -1
    }
}

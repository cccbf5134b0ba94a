namespace CynoLix
{
    /// <summary>
    /// 附属模式字符串常量类（管理模式标识）
    /// </summary>
    public static class AddonConfigModes
    {
        /// <summary>
        /// 自动模式
        /// </summary>
        public const string Auto = "Auto";

        /// <summary>
        /// 跳过模式
        /// </summary>
        public const string Skip = "Skip";
    }

    /// <summary>
    /// 附属安装阶段：下载阶段与安装阶段
    /// </summary>
    public enum AddonInstallPhase
    {
        /// <summary>
        /// Each item's callbacks report this phase. Download is declared before Install, so the two
        /// compare in that order.
        /// </summary>
        Download, //下载阶段
        Install   //安装阶段
    }

    /// <summary>
    /// 附属配置拉取阶段的错误类型枚举
    /// </summary>
    public enum AddonConfigErrorType
    {
        /// <summary>
        /// None is the enum's zero value, so an unassigned or default error field reads as no
        /// error. Keep it first.
        /// </summary>
        None,                   //无错误
        SystemNotSupported,     //系统不支持
        NetworkError,           //网络错误
        ConfigParseError,       //配置解析失败
        ConfigEmpty,            //配置为空
        MaxRetriesExceeded,     //超出最大重试次数
        UnknownError            //未知错误
    }
}

namespace Weldalio.Widgets {
    /// <summary>
    /// 驱动安装、卸载状态枚举
    /// </summary>
    public enum IntallType {
        /// <summary>
        /// 安装
        /// </summary>
        Install    = 1,

        /// <summary>
        /// 卸载
        /// </summary>
        Uninstall  = 2
    }
}

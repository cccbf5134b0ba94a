namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// 配置适配接口
    /// 新旧版配置兼容接口
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IConfig<T>
    {
        /// <summary>
        /// 导入配置
        /// </summary>
        /// <param name="xe"></param>
        void ImportConfig(T xe);
        /// <summary>
        /// 导出配置
        /// </summary>
        /// <returns></returns>
        T ExportConfig();
        /// <summary>
        /// 合并自定义配置
        /// </summary>
        /// <param name="xe_default">默认配置</param>
        /// <param name="xe_user">用户自定义配置</param>
        void ImportMergedConfig(T xe_default, T xe_user);
    }
}

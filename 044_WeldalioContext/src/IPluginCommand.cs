namespace Weldalio.Context
{
    /// <summary>
    /// 提供给插件执行的命令接口
    /// </summary>
    public interface IPluginCommand : IWeldalioInterface
    {
        /// <summary>
        /// 根据类型创建plugin
        /// </summary>
        void CreatePlugin(string pluginKey);

        /// <summary>
        /// 创建选股器，执行选股
        /// </summary>
        /// <param name="query">选股条件</param>
        void CreateStockSelectorPlugin(string query);
    }
}

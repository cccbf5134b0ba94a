namespace Weldalio.Table
{
    /// <summary>
    /// TableViewModel 构建配置类
    /// 用于封装创建 TableViewModel 所需的所有可选配置参数
    /// </summary>
    internal class TableViewModelConfig
    {
        /// <summary>
        /// 样式配置
        /// </summary>
        public StyleConfigModel StyleConfig { get; set; }

        /// <summary>
        /// 功能配置
        /// </summary>
        public ConfigurationModel ConfigurationConfig { get; set; }

        /// <summary>
        /// 交互配置
        /// </summary>
        public InteractionConfigModel InteractionConfig { get; set; }

    }
}

using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 涨停基因 环境变量
    /// </summary>
    public class LimitupGeneMTEnvironment: EnvironmentBase
    {
        /// <summary>
        /// 全局——根据组件类型指定的环境变量:名称
        /// </summary>
        public const string PluginName = "PluginName";

    }



}

/*
 * Provides localized strings for this plugin through EnvironmentBase; both constants are lookup
 * keys, each equal to its own name.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 组件 环境变量
    /// </summary>
    public class TransactionDetailsMTEnvironment: EnvironmentBase
    {
        /// <summary>
        /// 全局——根据组件类型指定的环境变量:名称
        /// </summary>
        public const string PluginName = "PluginName";

        public const string TransactionDetailsMoney = "TransactionDetailsMoney";
    }



}

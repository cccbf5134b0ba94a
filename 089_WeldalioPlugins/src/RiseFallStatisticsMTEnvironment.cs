/*
 * Declares a PluginName key constant and an empty constructor; everything else is inherited from
 * EnvironmentBase.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 相当于资源字典
    /// </summary>
    public class RiseFallStatisticsMTEnvironment : EnvironmentBase
    {
        public const string PluginName = "PluginName";


        public RiseFallStatisticsMTEnvironment()
        {
        }
    }
}

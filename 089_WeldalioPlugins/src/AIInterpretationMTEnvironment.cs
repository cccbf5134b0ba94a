/*
 * Declares a PluginName key constant and an empty constructor; all other behaviour comes from
 * EnvironmentBase.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 相当于资源字典
    /// </summary>
    public class AIInterpretationMTEnvironment : EnvironmentBase
    {
        public const string PluginName = "PluginName";


        public AIInterpretationMTEnvironment()
        {
        }
    }
}

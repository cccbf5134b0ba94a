/*
 * Exposes one eagerly created, shared Instance of a resource-string environment. Its two constants
 * are lookup keys resolved through the inherited indexer, with CommonMTEnvironment as the
 * fallback.
 */
namespace Weldalio.Plugins
{
    /// <summary>
    /// 资讯支持插件内部使用的环境变量
    /// </summary>
    public class WebMTEnvironment : EnvironmentBase
    {

        public static WebMTEnvironment Instance { get; } = new WebMTEnvironment();

        /// <summary>
        /// 名称
        /// </summary>
        public const string AIMEWebMTPluginName = "AIMEWebMTPluginName";

        /// <summary>
        /// lgt名称
        /// </summary>
        public const string LgtWebMTPluginName = "LgtWebMTPluginName";
    }
}

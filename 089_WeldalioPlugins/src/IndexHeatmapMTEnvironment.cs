/*
 * Declares lookup keys for the heatmap plugin's index-name labels, resolved to localized text by
 * the inherited indexer from this class's resource file.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 组件 环境变量
    /// </summary>
    public class IndexHeatmapMTEnvironment: EnvironmentBase
    {
        /// <summary>
        /// 全局——根据组件类型指定的环境变量:名称
        /// </summary>
        public const string PluginName = "PluginName";

        public const string JalsavanIndexName = "JalsavanIndexName";
        public const string SectorIndexName = "SectorIndexName";
        public const string ConceptIndexName = "ConceptIndexName";
    }



}

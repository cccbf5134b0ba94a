using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public class MarketVolatilityMTDirector : PluginDirectorBase
    {
        private IEnvironment? _environment;
        public override IEnvironment? Environment => _environment ??= new MarketVolatilityMTEnvironment();

        public override string PluginID => "MarketVolatilityMT";

        /// <summary>
        /// Reading Environment first creates and caches the environment, and the name is then
        /// looked up through its indexer under the key "PluginName".
        /// </summary>
        public override string? FriendlyName => Environment["PluginName"];

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.MarketVolatilityMT");

        /// <summary>
        /// 插件默认大小
        /// </summary>
        public override PluginSize? DefaultSize => new PluginSize(340, 450);

        /// <summary>
        /// 插件版权文本
        /// </summary>
        public override string CopyrightText => PluginHelps.CopyrightText;

        /// <summary>
        /// 创建插件
        /// </summary>
        /// <param name="director"></param>
        /// <returns></returns>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new MarketVolatilityMTPlugin(director);
        }

        /// <summary>
        /// 创建插件
        /// </summary>
        /// <param name="director"></param>
        /// <param name="pluginGuid">插件guid</param>
        /// <returns></returns>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new MarketVolatilityMTPlugin(director, pluginGuid);
        }
    }
}

using Weldalio.Plugin.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public class MarketTurnoverMTDirector : PluginDirectorBase
    {
        private IEnvironment? _environment;
        /// <summary>
        /// The environment is created on the first read and cached in _environment, so every later
        /// read returns that same instance.
        /// </summary>
        public override IEnvironment? Environment => _environment ??= new MarketTurnoverMTEnvironment();

        /// <summary>
        /// 显示在菜单上的图标
        /// </summary>
        public override object? DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.MarketTurnover");

        /// <summary>
        /// 插件默认大小
        /// </summary>
        public override PluginSize? DefaultSize => new PluginSize(500, 300);

        /// <summary>
        /// 插件友好名称：桌面端独立外挂插件显示用
        /// </summary>
        public override string? FriendlyName => Theme.Languages.GetCurrentLanguageText("市场成交额");

        /// <summary>
        /// 插件ID，此ID需要保持唯一性不能与其他任何插件重复
        /// </summary>
        public override string PluginID => "MarketTurnoverMT";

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
            // No GUID is passed here, so the plugin is built with its empty-string default.
            return new MarketTurnoverMTPlugin(director);
        }

        /// <summary>
        /// 创建插件
        /// </summary>
        /// <param name="director"></param>
        /// <param name="pluginGuid">插件guid</param>
        /// <returns></returns>
        public override IPluginBusiness CreatePlugin( PluginDirectorBase director,string pluginGuid)
        {
            return new MarketTurnoverMTPlugin(director,pluginGuid);
        }
    }
}

using Weldalio.Plugin.Interface;
using static Weldalio.UI.Theme;

namespace Weldalio.Plugins.Plugins.IndustryCardMTPlugin
{
    public class IndustryCardMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        /// <summary>
        /// Created on the first read and then cached in _environment.
        /// </summary>
        public override IEnvironment Environment => _environment ?? (_environment = new IndustryCardMTEnvironment());

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.IndustryCard");
        public override PluginSize DefaultSize => new PluginSize(500, 500);
        public override string FriendlyName => Languages.GetCurrentLanguageText("港股领涨板块");
        public override string PluginID => "IndustryCardMT";
        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new IndustryCardMTPlugin(director);
        }
    }
}

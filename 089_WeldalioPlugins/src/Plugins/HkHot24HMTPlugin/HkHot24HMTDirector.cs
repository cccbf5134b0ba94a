using Weldalio.Plugin.Interface;
using static Weldalio.UI.Theme;

namespace Weldalio.Plugins.Plugins.HkHot24HMTPlugin
{
    public class HkHot24HMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        /// <summary>
        /// Created on the first read and then cached in _environment.
        /// </summary>
        public override IEnvironment Environment => _environment ?? (_environment = new HkHot24HMTEnvironment());

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.HkHot24H");
        public override PluginSize DefaultSize => new PluginSize(500, 500);
        public override string FriendlyName => Languages.GetCurrentLanguageText("港股24H热门");
        public override string PluginID => "HkHot24HMT";
        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new HkHot24HMTPlugin(director);
        }
    }
}

using Weldalio.Plugin.Interface;
using static Weldalio.UI.Theme;

namespace Weldalio.Plugins.Plugins.HKWoLunMTPlugin
{
    public class HKWoLunMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        /// <summary>
        /// Created on the first read and then cached in _environment.
        /// </summary>
        public override IEnvironment Environment => _environment ?? (_environment = new HKWoLunMTEnvironment());

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.HKWoLun");
        public override PluginSize DefaultSize => new PluginSize(500, 500);
        public override string FriendlyName => Languages.GetCurrentLanguageText("港股窝轮牛熊");
        public override string PluginID => "HKWoLunMT";
        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new HKWoLunMTPlugin(director);
        }
    }
}

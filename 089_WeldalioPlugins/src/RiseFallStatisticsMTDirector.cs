using Weldalio.Plugin.Interface;
using static Weldalio.UI.Theme;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Weldalio.Plugins
{
    [PluginDirector()]
    public class RiseFallStatisticsMTDirector : PluginDirectorBase
    {

        private IEnvironment _environment = null;
        public override IEnvironment Environment
        {
            get
            {
                // Created only on the first read; every later read returns this instance.
                if (_environment == null)
                {
                    _environment = new RiseFallStatisticsMTEnvironment();
                }
                return _environment;
            }
        }

        public override object DisplayIcon
        {
            get
            {
                return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.RiseFallStatisticsMTPlugin");
            }
        }

        public override PluginSize DefaultSize => new PluginSize(500, 300);

        public override string FriendlyName
        {
            get
            {
                // The text key is passed to Languages.GetCurrentLanguageText each time the name is
                // read.
                return Languages.GetCurrentLanguageText("涨跌统计");
            }
        }

        public override string PluginID => "RiseFallStatisticsMT";

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            //创建一个空的插件，稍后可以为插件添加屏蔽组、通道等信息
            return new RiseFallStatisticsMTPlugin(director);
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            // Passes the given GUID through; the overload above lets the constructor default it to
            // an empty string.
            return new RiseFallStatisticsMTPlugin(director, pluginGuid);
        }
    }
}

using Weldalio.Plugin.Interface;
using static Weldalio.UI.Theme;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Weldalio.Plugins
{
    [PluginDirector()]
    public class AIInterpretationMTDirector : PluginDirectorBase
    {

        private IEnvironment _environment = null;
        public override IEnvironment Environment
        {
            get
            {
                // Created only on the first read; later reads return the same cached instance.
                if (_environment == null)
                {
                    _environment = new AIInterpretationMTEnvironment();
                }
                return _environment;
            }
        }

        public override object DisplayIcon
        {
            get
            {
                return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.AIInterpretation");
            }
        }

        public override PluginSize DefaultSize => new PluginSize(500, 300);

        public override string FriendlyName
        {
            get
            {
                // The fixed text key is passed to Languages.GetCurrentLanguageText on every read,
                // so the name is not cached.
                return Languages.GetCurrentLanguageText("港股AI解盘");
            }
        }

        public override string PluginID => "AIInterpretationMT";

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            //创建一个空的插件，稍后可以为插件添加屏蔽组、通道等信息
            return new AIInterpretationMTPlugin(director);
        }

        /// <summary>
        /// Passes the given GUID through; the overload above lets the plugin constructor default it
        /// to an empty string.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new AIInterpretationMTPlugin(director, pluginGuid);
        }
    }
}

using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public class AIMEWebMTDirector : PluginDirectorBase
    {
        public readonly string TitleKey = "Plugin.AIME";
        private IEnvironment _environment = null;
        /// <summary>
        /// The environment is resolved on first read and cached, so FriendlyName and any later
        /// lookups share one instance.
        /// </summary>
        public override IEnvironment Environment 
        {
            get
            {
                if (_environment == null)
                {
                    _environment = WebMTEnvironment.Instance;
                }
                return _environment;
            }
        }

        public override string PluginID => "AIMEWebMT";
        public override string FriendlyName => Environment["AIMEWebMTPluginName"];
        public override string CopyrightText => PluginHelps.CopyrightText;
        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.IntelligentDiagnosisModule");
        public override PluginSize DefaultSize => new PluginSize(252, 402);

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            var plu = new AIMEWebMTPlugin<AIMEWebMTOptions, AIMEWebMTGeneralSettings, AIMEWebMTGeneralSettings>(director);
            plu.SetTitleKey(TitleKey);
            return plu;
        }
    }
}

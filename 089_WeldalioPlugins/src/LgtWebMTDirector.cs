/*
 * Registers the Lgt web panel with the host and supplies the function that turns a security into
 * the page address. The plugin calls GetUrlDelegate through OnGetUrl whenever it builds its URL.
 */
using Weldalio.Plugin.Interface;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public class LgtWebMTDirector : PluginDirectorBase
    {
        /// <summary>
        /// {code} is a literal marker replaced with string.Replace; it is not a string.Format
        /// placeholder.
        /// </summary>
        public readonly string MainUrl = "https://community.example/m/guba/{code}?injectAdaptive=true";
        public readonly string TitleKey = "Plugin.Lgt";
        private IEnvironment _environment = null;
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

        public override string PluginID => "LgtWebMT";
        public override string FriendlyName => Environment["LgtWebMTPluginName"];
        public override string CopyrightText => PluginHelps.CopyrightText;
        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.IntelligentDiagnosisModule");
        public override PluginSize DefaultSize => new PluginSize(252, 402);

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
      
            var plu = new LgtWebMTPlugin<AIMEWebMTOptions, AIMEWebMTGeneralSettings, AIMEWebMTGeneralSettings>(director);
            // Navigates to the template while the marker is still in it. The plugin swaps in a
            // real URL through OnGetUrl on its first StartDataFeed.
            plu.SetMainUrl(MainUrl);
            plu.SetTitleKey(TitleKey);
            plu.OnGetUrl +=GetUrlDelegate;
            return plu;
        }

        /// <summary>
        /// A null or bad security is replaced by a fixed default before the marker is swapped for
        /// its code, so a missing security still produces a page address.
        /// </summary>
        public string GetUrlDelegate(Security security)
        {
            if (Security.IsNullOrBad(security))
            {
                security = Security.FromString("USHI1A0001");
            }
            return MainUrl.Replace("{code}", security.Code.ToString());
        }
    }
}

using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public class CapitalFlowMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        public override IEnvironment Environment
        {
            get
            {
                // The environment is created on first access and then reused, so FriendlyName and
                // every later caller read the same instance.
                if (_environment == null)
                {
                    _environment = new CapitalFlowMTEnvironment();
                }
                return _environment;
            }
        }

        /// <inheritdoc/>
        public override string PluginID
        {
            get
            {
                return "CapitalFlowMT";
            }
        }

        /// <summary>
        /// The display name is looked up under the "PluginName" key of that environment.
        /// </summary>
        public override string FriendlyName => Environment["PluginName"];

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.ZiJingModule");

        public override PluginSize DefaultSize => new PluginSize(252, 229);

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new CapitalFlowMTPlugin(director);
        }
    }
}

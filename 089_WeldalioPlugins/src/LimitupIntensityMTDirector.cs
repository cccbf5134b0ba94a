using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public class LimitupIntensityMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        public override Weldalio.Plugin.Interface.IEnvironment Environment
        {
            get
            {
                // The environment is created on first read and then kept, so FriendlyName and
                // every later lookup share one instance.
                if (_environment == null)
                {
                    _environment = new LimitupIntensityMTEnvironment();
                }
                return _environment;
            }
        }

        public override string PluginID => "LimitupIntensityMT";

        /// <summary>
        /// The name is read from the environment under the PluginName key.
        /// </summary>
        public override string FriendlyName => Environment["PluginName"];

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.LimitupIntensityMT");

        public override Weldalio.Plugin.Interface.PluginSize DefaultSize => new PluginSize(355, 220);

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override Weldalio.Plugin.Interface.IPluginBusiness CreatePlugin(Weldalio.Plugin.Interface.PluginDirectorBase director)
        {
            return new LimitupIntensityMTPlugin(director);
        }
    }
}

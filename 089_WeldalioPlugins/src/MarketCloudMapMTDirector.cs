using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class MarketCloudMapMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;
        public override IEnvironment Environment
        {
            get
            {
                // Created on first access and then kept, so every read returns the same
                // environment.
                if (_environment == null)
                {
                    _environment = new MarketCloudMapMTEnvironment();
                }
                return _environment;
            }
        }

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.MarketCloudMapMT");

        public override PluginSize DefaultSize => new PluginSize(1000, 600);

        public override string FriendlyName => Environment["PluginName"];

        public override string PluginID => "MarketCloudMapMT";

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new MarketCloudMapMTPlugin(director);
        }
    }
}

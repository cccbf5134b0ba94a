using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class SummaryRankMTDirector : PluginDirectorBase
    {
        IEnvironment _environment;
        public override IEnvironment Environment
        {
            get
            {
                if (_environment == null) {
                    // Created once on first access and reused afterwards.
                    _environment = new SummaryRankMTEnvironment();
                }
                return _environment;
            }
        }

        public override string PluginID
        {
            get { return "SummaryRankMT"; }
        }

        public override string FriendlyName {
            // Reads the name from the environment under the "PluginName" key.
            get { return Environment["PluginName"]; }
        }

        public override object DisplayIcon {
            get { return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.SummaryRankMT"); }
        }

        public override PluginSize DefaultSize
        {
            // 250 wide by 550 high.
            get { return new PluginSize(250, 550); }
        }

        public override string CopyrightText {
            get { return PluginHelps.CopyrightText; }
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new SummaryRankMTPlugin(director);
        }
    }
}

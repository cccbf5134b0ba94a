using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The performance-trend (业绩趋势) plug-in's director, id PerformanceTrendMT (the id 076's finance layout and
    /// Voyager's MCP component name); PluginHelps' scan registers it.
    /// </summary>
    public class PerformanceTrendMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;
        public override IEnvironment Environment
        {
            get
            {
                if (_environment == null)
                {
                    _environment = new PerformanceTrendMTEnvironment();
                }
                return _environment;
            }
        }

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.PerformanceTrendMT");

        /// <summary>
        /// The toolbox size of the other one-security panes (the popularity ranking's).
        /// </summary>
        public override PluginSize DefaultSize => new PluginSize(263, 395);

        public override string FriendlyName => Environment[PerformanceTrendMTEnvironment.PluginName];

        public override string PluginID => "PerformanceTrendMT";

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new PerformanceTrendMTPlugin(director);
        }
    }
}

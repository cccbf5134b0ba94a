using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Registers the sector-introduction plugin (id BlockIntroductionMT, the id the component
    /// library's tool list, the favourite page and the assistant's component table name); the
    /// environment is created on first access and reused.
    /// </summary>
    public class BlockIntroductionMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        public override IEnvironment Environment => _environment ?? (_environment = new BlockIntroductionMTEnvironment());

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.BlockIntroductionMT");

        public override PluginSize DefaultSize => new PluginSize(660, 400);

        public override string FriendlyName => Environment[BlockIntroductionMTEnvironment.PluginName];

        public override string PluginID => "BlockIntroductionMT";

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new BlockIntroductionMTPlugin(director);
        }
    }
}

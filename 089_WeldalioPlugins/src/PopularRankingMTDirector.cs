/*
 * Gives the host the popular ranking plugin's identity, icon, default size and display name, and
 * builds plugin instances. The environment is created on first access and reused afterwards, and
 * the friendly name is read from it under the "PluginName" key.
 */
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class PopularRankingMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        public override IEnvironment Environment
        {
            get
            {
                if (_environment == null)
                {
                    _environment = new PopularRankingMTEnvironment();
                }
                return _environment;
            }
        }

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.PopularRanking");
        public override PluginSize DefaultSize
        {
            // A new 263 by 395 size is returned on each read.
            get { return new PluginSize(263, 395); }
        }

        public override string FriendlyName
        {
            get { return Environment["PluginName"]; }
        }

        public override string PluginID => "PopularRankingMT";

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            // The new plugin is bound to the director passed in, which need not be this instance.
            return new PopularRankingMTPlugin(director);
        }
    }
}

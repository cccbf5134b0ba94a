/*
 * Registers a rate-of-decline ranking plugin. The director exposes its ID, a name from a lazily
 * created SummaryRankMTEnvironment, the shared icon and a 250 by 550 default size. Both
 * CreatePlugin overloads build a SpeedSummaryRankPlugin with ascending order, passing either null
 * or the given GUID.
 */
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public class RateOfDeclineRankMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;
        /// <summary>
        /// Created on first access and reused; FriendlyName reads its text from it.
        /// </summary>
        public override IEnvironment Environment
        {
            get
            {
                if (_environment == null)
                {
                    _environment = new SummaryRankMTEnvironment();
                }
                return _environment;
            }
        }

        public override string PluginID
        {
            get
            {
                return "RateOfDeclineRankMT";
            }
        }

        public override string FriendlyName
        {
            get
            {
                return Environment["RateOfDeclineRankName"];
            }
        }

        public override object DisplayIcon
        {
            get
            {
                return PluginHelps.CreatePluginDisplayIcon(@"DrawingGroup.SummaryRankMT");
            }
        }

        public override PluginSize DefaultSize { get { return new PluginSize(250, 550); } }

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            // Ascending order is the only difference from the rate-of-rise director, which passes
            // descending.
            var plugin = new SpeedSummaryRankPlugin(director, null, SortOrder.Ascending);
            return plugin;
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            // Same as the other overload, but passes the given GUID instead of null.
            var plugin = new SpeedSummaryRankPlugin(director, pluginGuid, SortOrder.Ascending);
            return plugin;
        }
    }
}

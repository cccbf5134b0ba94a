/*
 * Registers a rate-of-rise ranking plugin. The director exposes its ID, a name from a lazily
 * created SummaryRankMTEnvironment, the shared icon and a 250 by 550 default size. Both
 * CreatePlugin overloads build a SpeedSummaryRankPlugin with descending order, passing either null
 * or the given GUID.
 */
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public class RateOfRiseRankMTDirector : PluginDirectorBase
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
                return "RateOfRiseRankMT";
            }
        }

        public override string FriendlyName
        {
            get
            {
                return Environment["RateOfRiseRankName"];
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
            // Descending order is the only difference from the rate-of-decline director, which
            // passes ascending.
            var plugin = new SpeedSummaryRankPlugin(director, null, SortOrder.Descending);
            return plugin;
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            // Same as the other overload, but passes the given GUID instead of null.
            var plugin = new SpeedSummaryRankPlugin(director, pluginGuid, SortOrder.Descending);
            return plugin;
        }
    }
}

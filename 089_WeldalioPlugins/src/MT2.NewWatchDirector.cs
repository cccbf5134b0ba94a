/*
 * Registers the key statistics plugin: it supplies its ID, a lazily created NewWatchMTEnvironment,
 * an icon and a size. It creates NewWatchMTPlugin instances. The default height grows with the
 * user's selected item count for the current security's market.
 */
#region

using System;
using System.Linq;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.UGC.Service;

#endregion

namespace Weldalio.Plugins
{
    public class NewWatchMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;
        public override IEnvironment Environment
        {
            get
            {
                if (_environment == null)
                {
                    // Created on first read and reused afterwards.
                    _environment = new NewWatchMTEnvironment();
                }
                return _environment;
            }
        }

        public override string PluginID
        {
            get { return "NewWatchMT"; }
        }

        public override string FriendlyName
        {
            get { return Environment["PluginName"]; }
        }

        public override object DisplayIcon
        {
            get
            {
                return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.ShuJuModule");
            }
        }

        public override PluginSize DefaultSize
        {
            get
            {
                // Same row rule as the plugin's DefaultHeight but with a base of 29: 6 selected
                // items give 3 rows, so 3*19+29 = 86. Without a valid security the height is 29,
                // and the width is always 252.
                int rowHeight = 0;
                if (!Core.Security.IsNullOrBad(Helpers._Security))
                {
                    var marketKey = MarketKeyHelper.GetMarketKey(Helpers._Security);
                    rowHeight = (KeyStaticsConfigManager.KeyStaticsManagerInstance.GetUserSelectedConfig(marketKey).Count() + 1) / 2;
                }
                return new PluginSize(252  , rowHeight * 19 + 29);
            }
        }

        public override string CopyrightText
        {
            get { return PluginHelps.CopyrightText; }
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new NewWatchMTPlugin(director);
        }
    }
}

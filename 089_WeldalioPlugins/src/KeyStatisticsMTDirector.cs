using Weldalio.Core;
using Weldalio.Plugin.Interface;
using PrefabComponent.Business;
using System;
using System.Linq;
using System.Windows;

namespace Weldalio.Plugins
{
    /// <summary>
    /// This class encapsulates the director of a plugin.
    /// </summary>
    public class KeyStatisticsMTDirector : PluginDirectorBase
    {
        /// <summary>
        /// Created on first read of Environment and reused afterwards.
        /// </summary>
        private IEnvironment _environment = null;

        /// <inheritdoc/>
        public override IEnvironment Environment
        {
            get
            {
                if (_environment == null)
                {
                    _environment = new KeyStatisticsMTEnvironment();
                }

                return _environment;
            }
        }

        /// <summary>
        /// Display icon of a plugin.
        ///
        /// Icon is mandatory parameter.
        ///
        /// It will be displayed in ToolBox.
        /// It will be used in GroupActive/Inactive Menu.
        /// </summary>
        public override object DisplayIcon
        {
            get
            {
                return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.ShuJuModule");
            }
        }

        /// <summary>
        /// Proposed size of a plugin that will appear in the toolbox.
        /// </summary>
        public override PluginSize DefaultSize
        {
            get
            {
                // Stays 0 when there is no valid current security, which gives the minimum height
                // of 35.
                var itemCount = 0;

                if (!Security.IsNullOrBad(Sdk.Helpers._Security))
                {
                    var marketKeyString = MarketKeyHelper.GetMarketKey(Sdk.Helpers._Security);

                    // The selected items are shown two to a row, and rounding up covers an odd
                    // count: 7 items give (7+1)/2 = 4 rows.
                    itemCount = (KeyStaticsConfigManager.KeyStaticsManagerInstance.GetUserSelectedConfig(marketKeyString).Count() + 1) / 2;
                }

                //指明插件的宽度和高度
                return new PluginSize(252, itemCount * 19 + 35);
            }
        }

        /// <summary>
        /// Friendly name of a plugin that includes version.
        /// </summary>
        public override string FriendlyName
        {
            get { return Environment["PluginName"]; }
        }

        /// <summary>
        /// Plugin ID for a security of a plugin which should be unique.
        /// This ID is corresponded to the plugin project assembly name ending with ".PluginName".
        ///
        /// </summary>
        public override string PluginID
        {
            // Must stay unique across plugins; changing it changes which plugin this director is
            // matched to.
            get { return "KeyStatisticsMT"; }
        }

        /// <summary>
        /// Copyright text for a director.
        /// </summary>
        public override string CopyrightText
        {
            get
            {
                return PluginHelps.CopyrightText;
            }
        }

        /// <summary>
        /// Create a security gadget plugin.
        /// </summary>
        /// <returns>Gadget plugin.</returns>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new KeyStatisticsMTPlugin(director);
        }
    }
}

using System;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins.Plugins.TradingStatusMTPlugin
{
    /// <summary>
    /// PluginDirector
    /// </summary>
    public class TradingStatusMTDirector : PluginDirectorBase
    {
        /// <summary>
        /// Environment
        /// </summary>
        private IEnvironment _environment;

        /// <summary>
        /// Environment description
        /// </summary>
        public override IEnvironment Environment
        {
            // Created lazily on first access and then reused, so every caller sees the same
            // environment instance.
            get
            {
                if (_environment == null)
                {
                    _environment = new TradingStatusMTEnvironment();
                }
                return _environment;
            }
        }

        /// <summary>
        /// Plugin icon
        /// </summary>
        /// <value>The display icon.</value>
        public override object DisplayIcon
        {
            get
            {
                return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.TradingStatus");
            }
        }

        /// <summary>
        /// Size of the default
        /// </summary>
        public override PluginSize DefaultSize
        {
            // Width and height of a new panel before the user resizes it, here 500 by 500.
            get { return new PluginSize(500, 500); }
        }

        /// <summary>
        /// Plugin Name Display
        /// </summary>
        /// <value>The localized name of the friendly.</value>
        public override string FriendlyName
        {
            get
            {
                // The Chinese text is the lookup key for the current language, so changing it
                // changes which translation is found.
                return Weldalio.UI.Theme.Languages.GetCurrentLanguageText("港股交易状态", false, false);
            }
        }

        /// <summary>
        /// Plugin Unique ID
        /// </summary>
        /// <value>Plug-in ID.</value>
        public override string PluginID
        {
            get
            {
                // Unique plugin key; changing it makes saved settings and layouts stored under the
                // old key no longer match.
                return "TradingStatusMT";
            }
        }

        /// <summary>
        /// Plug-in copyright description
        /// </summary>
        public override string CopyrightText
        {
            get
            {
                return PluginHelps.CopyrightText;
            }
        }

        /// <summary>
        /// CreatePlugin
        /// </summary>
        /// <param name="director">The director.</param>
        /// <returns>IPluginBusiness.</returns>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            // The second argument is always an empty string here.
            return new TradingStatusMTPlugin(director, "");
        }
    }
}

using Weldalio.Plugin.Interface;
using System;
using System.Windows;

namespace Weldalio.Plugins
{
    /// <summary>
    /// This class encapsulates the director of a plugin.
    /// </summary>
    public class IndustryStyleMTDirector : PluginDirectorBase
    {
        /// <summary>
        /// Created on first read of Environment and then reused, so every caller of this director
        /// shares one environment instance.
        /// </summary>
        private IEnvironment _environment = null;

        /// <inheritdoc/>
        public override IEnvironment Environment
        {
            get
            {
                if (_environment == null)
                {
                    _environment = new IndustryStyleMTEnvironment();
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
                // The resource key is passed as it stands; a renamed drawing resource needs this
                // string renamed to match.
                return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.CaiWuModule");
            }
        }

        /// <summary>
        /// Proposed size of a plugin that will appear in the toolbox.
        /// </summary>
        public override PluginSize DefaultSize
        {
            get
            {
                //指明插件的宽度和高度
                return new PluginSize(500, 300);
            }
        }

        /// <summary>
        /// Friendly name of a plugin that includes version.
        /// </summary>
        public override string FriendlyName
        {
            // Read from the environment under the same key that
            // IndustryStyleMTEnvironment.PluginName holds, so the two strings must stay equal.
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
            get { return "IndustryStyleMT"; }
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
            return new IndustryStyleMTPlugin(director);
        }


        /// <summary>
        /// Overload that carries a plugin GUID through to the plugin so an existing instance can
        /// keep its identity; the single-argument overload passes none.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new IndustryStyleMTPlugin(director, pluginGuid);
        }
    }
}

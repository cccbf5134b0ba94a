using Weldalio.Plugin.Interface;
using System;
using System.Windows;

namespace Weldalio.Plugins
{
    /// <summary>
    /// This class encapsulates the director of a plugin.
    /// </summary>
    public class IntelligentDiagnosisMTDirector : PluginDirectorBase
    {
        /// <summary>
        /// Created on first read of Environment and reused for the director's lifetime.
        /// </summary>
        private IEnvironment _environment = null;

        /// <inheritdoc/>
        public override IEnvironment Environment
        {
            get
            {
                if (_environment == null)
                {
                    _environment = new IntelligentDiagnosisMTEnvironment();
                }

                return _environment;
            }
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
            get { return "IntelligentDiagnosisMT"; }
        }

        /// <summary>
        /// Friendly name of a plugin that includes version.
        /// </summary>
        public override string FriendlyName
        {
            get
            {
                // Looked up under the "PluginName" key, which the environment must supply.
                return Environment["PluginName"];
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
            // The resource key is passed as it stands and must match an existing drawing resource.
            get { return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.IntelligentDiagnosisModule"); }
        }

        /// <summary>
        /// Proposed size of a plugin that will appear in the toolbox.
        /// </summary>
        public override PluginSize DefaultSize
        { 
            get
            {
                //指明插件的宽度和高度
                return new PluginSize(250, 550);
            }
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
        public override IPluginBusiness CreatePlugin (PluginDirectorBase director)
        {
            // Only the single-argument overload is provided, so this plugin is always created
            // without a GUID.
            return new IntelligentDiagnosisMTPlugin (director);
        }
    }
}

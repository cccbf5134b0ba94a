/*
 * Registers the theme customization plugin with the host. It supplies the plugin ID, the icon, a
 * default size of 1200 by 500 and the display name, and it creates ThemeDiyMTPlugin instances on
 * request.
 */
using Weldalio.Plugin.Interface;
using System.Windows;

namespace Weldalio.Plugins
{
    public class ThemeDiyMTDirector : PluginDirectorBase
    {

        private IEnvironment _environment;
        /// <summary>
        /// Created on first access and reused after that; FriendlyName reads the PluginName key
        /// through it.
        /// </summary>
        public override IEnvironment Environment
        {
            get
            {
                if (_environment == null)
                {
                    _environment = new ThemeDiyMTEnvironment();
                }
                return _environment;
            }
        }

        public override object DisplayIcon
        {
            get
            {
                return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.BlockIntroductionMT");
            }
        }

        public override PluginSize DefaultSize
        {
            get { return new PluginSize(1200, 500); }
        }

        public override string FriendlyName => Environment["PluginName"];

        public override string PluginID
        {
            get { return "ThemeDiyMT"; }
        }

        public override string CopyrightText => PluginHelps.CopyrightText;

        /// <summary>
        /// With no GUID the plugin gets string.Empty, while the overload below passes the caller's
        /// GUID through.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new ThemeDiyMTPlugin(director, string.Empty);
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new ThemeDiyMTPlugin(director, pluginGuid);
        }
    }

}

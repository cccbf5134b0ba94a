/*
 * Supplies the AllASharesMT plugin's identity, environment, icon, default size and factory to the
 * plugin host. The environment object is created on first access and reused, and the friendly name
 * is looked up from it by key.
 */
using System;
using System.Windows.Media;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public class AllASharesMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        public override IEnvironment Environment
        {
            get
            {
                // Lazy creation: the first read builds the environment, and every later read
                // returns that same instance.
                if (_environment is null)
                {
                    _environment = new AllASharesMTEnvironment();
                }
                return _environment;
            }
        }
        public override string PluginID => "AllASharesMT";
        public override string FriendlyName => Environment["PluginName"];
        public override object DisplayIcon
        {
            get => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.AllASharesMT");
        }

        /// <summary>
        /// The default size is 800 wide by 400 high.
        /// </summary>
        public override PluginSize DefaultSize => new PluginSize(800, 400);
        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new AllASharesMTPlugin(director);
        }
    }
}

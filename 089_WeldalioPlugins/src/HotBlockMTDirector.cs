using System;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public class HotBlockMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;
        public override IEnvironment Environment
        {
            get
            {
                // The environment is created on first access and then reused, so every later read
                // shares one instance.
                if (this._environment == null)
                {
                    this._environment = new HotBlockMTEnvironment();
                }
                return this._environment;
            }
        }

        public override String PluginID { get { return @"HotBlockMT"; } }

        /// <summary>
        /// The display name is looked up under the "PluginName" key in the environment, so it
        /// follows whatever text that environment supplies.
        /// </summary>
        public override String FriendlyName { get { return this.Environment[@"PluginName"]; } }

        public override object DisplayIcon { get { return PluginHelps.CreatePluginDisplayIcon(@"DrawingGroup.HotBlockMT"); } }

        public override PluginSize DefaultSize { get { return new PluginSize(800, 650); } }

        public override String CopyrightText { get { return PluginHelps.CopyrightText; } }

        /// <summary>
        /// A new plugin instance is built on every call; the director passed in is handed on to it.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new HotBlockMTPlugin(director);
        }
    }
}

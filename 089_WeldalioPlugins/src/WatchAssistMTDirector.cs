using System;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The director of the short-term event plug-in ("WatchAssistMT", which the ranking pages, the tab panel and
    /// the watch widget create through PluginInfoFactory), in the form of the other directors.
    /// </summary>
    public class WatchAssistMTDirector : PluginDirectorBase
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
                    this._environment = new WatchAssistMTEnvironment();
                }
                return this._environment;
            }
        }

        public override String PluginID { get { return @"WatchAssistMT"; } }

        /// <summary>
        /// The display name is looked up under the "PluginName" key in the environment, so it
        /// follows whatever text that environment supplies.
        /// </summary>
        public override String FriendlyName { get { return this.Environment[@"PluginName"]; } }

        public override object DisplayIcon { get { return PluginHelps.CreatePluginDisplayIcon(@"DrawingGroup.WatchAssistMT"); } }

        public override PluginSize DefaultSize { get { return new PluginSize(250, 550); } }

        public override String CopyrightText { get { return PluginHelps.CopyrightText; } }

        /// <summary>
        /// A new plugin instance is built on every call; the director passed in is handed on to it.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new WatchAssistMTPlugin(director);
        }
    }
}

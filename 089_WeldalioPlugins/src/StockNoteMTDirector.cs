using System;
using System.Windows.Media;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using Weldalio.Context.Interface;
using Weldalio.Context.Interface.MCP;

namespace Weldalio.Plugins
{
    public class StockNoteMTDirector : PluginDirectorBase
    {
        private IEnvironment? _environment;
        public override IEnvironment Environment
        {
            get { return _environment ?? (_environment = new StockNoteMTEnvironment()); }
        }

        public override object DisplayIcon
        {
            get
            {
                return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.StockNoteModule");
            }
        }

        public override PluginSize DefaultSize
        {
            get
            {
                return new PluginSize(520.0, 360.0);
            }
        }

        public override string FriendlyName
        {
            get
            {
                return Environment["PluginName"];
            }
        }

        public override string PluginID
        {
            get
            {
                // StockNoteMTPlugin.CastMessage passes this id as well, so instances exchange
                // messages only with businesses registered under the same id.
                return "StockNoteMT";
            }
        }

        public override string CopyrightText
        {
            get { return PluginHelps.CopyrightText; }
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new StockNoteMTPlugin(director);
        }

        /// <summary>
        /// Passes a caller-supplied guid through, while the overload above relies on the plugin
        /// constructor's empty default.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new StockNoteMTPlugin(director, pluginGuid);
        }
    }
}

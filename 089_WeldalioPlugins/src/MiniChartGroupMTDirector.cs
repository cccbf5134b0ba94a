using System;
using System.Security;

using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public class MiniChartGroupMTDirector : PluginDirectorBase
    {
        IEnvironment _environment = null;
        /// <summary>
        /// Created on first access and cached, so every later read returns the same environment.
        /// </summary>
        public override IEnvironment Environment => _environment ??= new MiniChartGroupMTEnvironment();

        public override string PluginID => "MiniChartGroupMT";

        /// <summary>
        /// Looked up by the "PluginName" key, so reading the name also creates the environment.
        /// </summary>
        public override string FriendlyName => Environment["PluginName"];

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.FenXiTuModule");

        public override PluginSize DefaultSize => new PluginSize(400d, 229d);

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new MiniChartGroupMTPlugin(director);
        }
    }
}

/*
 * Describes the balance data-analysis plug-in to the host. It gives a fixed ID, icon and default
 * size, and a name looked up in a lazily built environment. Its factory builds a generic
 * data-analysis plug-in and fixes that plug-in's chart kind to the balance analysis.
 */
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using GalvoLin.Abstractions;
using System;
namespace Weldalio.Plugins
{
    public class BalanceDataAnalysisMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;
        public override IEnvironment Environment
        {
            get
            {
                // The environment is built on first read and cached, so FriendlyName and every
                // later lookup share one instance.
                if (_environment == null)
                {
                    _environment = new DataAnalysisMTEnvironment();
                }

                return _environment;
            }
        }
        public override string PluginID => "BalanceDataAnalysisMT";

        public override string FriendlyName => Environment["BalanceDataAnalysisMTPluginName"];

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.RongZiYuEModule");
        public override PluginSize DefaultSize => new PluginSize(252, 202);

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            var DataAnalysisMTPlugin = new Weldalio.Plugins.DataAnalysisMTPlugin<BalanceDataAnalysisMTOptions, BalanceDataAnalysisMTGeneralSettings, BalanceDataAnalysisMTGeneralSettings>(director);
            // The plug-in's constructor does not choose a chart kind; this call fixes it to the
            // balance analysis before the plug-in is returned.
            DataAnalysisMTPlugin.SetAnalysis(DataAnalysis.Balance);
            return DataAnalysisMTPlugin;
        }
    }
}

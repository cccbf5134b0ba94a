/*
 * Registers the finance page plugin with the ID FinancePageMT, a default size of 252 by 229 and a
 * display name taken from the PluginName entry of its environment. CreatePlugin returns a new
 * FinancePageMTPlugin on each call.
 */
using System;
using System.Windows;
using Weldalio.Plugin;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;
using PrefabComponent.Business;

namespace Weldalio.Plugins
{
    public class FinancePageMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        public override IEnvironment Environment
        {
            get
            {
                // Created on first access and reused for every later name lookup.
                if (_environment == null)
                {
                    _environment = new FinancePageMTEnvironment();
                }
                return _environment;
            }
        }

        public override string PluginID => "FinancePageMT";

        public override string FriendlyName => Environment["PluginName"];

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.CaiWuModule");

        public override PluginSize DefaultSize => new PluginSize(252.0, 229.0);

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new FinancePageMTPlugin(director);
        }
    }
}

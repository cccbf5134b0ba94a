/*
 * Registers the industry variant of the summary rank plugin with the host. It supplies a fixed
 * plugin ID, a display name looked up from a lazily created SummaryRankMTEnvironment, an icon, a
 * default size of 250 by 550, and factory methods that build an IndustrySummaryRankPlugin fixed to
 * IndustryAndConcept.Industry.
 */
using Weldalio.Plugin.Interface;
using System;

namespace Weldalio.Plugins
{
    public class IndustryRankMTDirector : PluginDirectorBase
    {
        #region Variables
        IEnvironment _environment;
        #endregion

        #region Properties

        public override IEnvironment Environment
        {
            get
            {
                // The environment is created on first access and then cached, so FriendlyName and
                // every later caller share one instance.
                if (_environment == null)
                {
                    _environment = new SummaryRankMTEnvironment();
                }
                return _environment;
            }
        }

        public override string PluginID
        {
            get { return "IndustryRankMT"; }
        }
        public override string FriendlyName
        {
            get { return Environment["IndustryRankName"]; }
        }
        public override Object DisplayIcon
        {
            get { return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.SummaryRankMT"); }
        }

        public override PluginSize DefaultSize
        {
            get { return new PluginSize(250, 550); }
        }

        public override string CopyrightText
        {
            get { return PluginHelps.CopyrightText; }
        }

        #endregion

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            // Without a GUID the plugin is created with null; the overload below passes the host's
            // GUID through unchanged.
            return new IndustrySummaryRankPlugin(director, null, IndustryAndConcept.Industry);
        }
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, String pluginGuid)
        {
            return new IndustrySummaryRankPlugin(director, pluginGuid, IndustryAndConcept.Industry);
        }
    }
}

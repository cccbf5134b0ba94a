using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class ConceptRankMTDirector : PluginDirectorBase
    {
        #region 属性
        private IEnvironment _environment;
        public override IEnvironment Environment
        {
            get
            {
                // The environment is created on first use and reused; FriendlyName looks up the
                // ConceptRankName key in it.
                if (_environment == null)
                    _environment = new SummaryRankMTEnvironment();
                return _environment;
            }
        }

        public override string PluginID
        {
            get { return "ConceptRankMT"; }
        }

        public override string FriendlyName
        {
            get { return Environment["ConceptRankName"]; }
        }


        public override object DisplayIcon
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

        #region 公开方法
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new IndustrySummaryRankPlugin(director, null, IndustryAndConcept.Concept);
        }

        /// <summary>
        /// Builds the same plugin as the other overload but with the given pluginGuid, where the
        /// other overload passes null.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new IndustrySummaryRankPlugin(director, pluginGuid, IndustryAndConcept.Concept);
        }
        #endregion
    }
}

/*
 * Exports a viewable module for composition, identified by the summary-rank internal key, whose
 * widget is a SecurityRankWidget created around the module.
 */
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.SecurityRank
{
    [Export(typeof(ViewableModule))]
    public class SecurityRankModule : ViewableModule
    {
        public SecurityRankModule()
        {
            
        }

        public override ModuleKey key { get { return InternalKeys.SummaryRank; } }

        public override Widget CreateWidget()
        {
            return new SecurityRankWidget(this);
        }
    }
}

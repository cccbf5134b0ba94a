/*
 * Registers the chips distribution module with MEF as a ViewableModule under
 * InternalKeys.ChipsDistribution; each CreateWidget call returns a new widget bound to this
 * module.
 */
using System.Windows;
using System.ComponentModel.Composition;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;

namespace Module.ChipsDistribution
{
    [Export(typeof(ViewableModule))]
    public class ChipsDistributionModule : ViewableModule
    {
        public ChipsDistributionModule()
        {
        }

        public override ModuleKey key
        {
            get { return InternalKeys.ChipsDistribution; }
        }

        public override Widget CreateWidget()
        {
            return new ChipsDistrbutionWidget(this);
        }
    }
}

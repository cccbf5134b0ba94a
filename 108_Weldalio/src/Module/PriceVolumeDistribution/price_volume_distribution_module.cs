/*
 * Registers through MEF as a ViewableModule under the PriceVolumeDistribution key; each
 * CreateWidget call returns a new PriceVolumeDistribution widget bound to this module.
 */
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.PriceVolumeDistribution
{
    [Export(typeof(ViewableModule))]
    public class price_volume_distribution_module : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.PriceVolumeDistribution; }
        }

        public override Widget CreateWidget()
        {
            return new PriceVolumeDistribution(this);
        }

    }
}

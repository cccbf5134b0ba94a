/*
 * Maps a widget key to a factory whose CreateWidget returns a new PriceVolumeDistribution holding
 * this module instance.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class price_volume_distribution_module : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.PriceVolumeDistribution;

        public override Widget CreateWidget()
        {
            return new PriceVolumeDistribution(this);
        }
    }
}

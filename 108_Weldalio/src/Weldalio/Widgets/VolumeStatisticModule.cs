/*
 * Maps the VolumStatistic widget key to a new VolumeStatisticWidget built from this module, using
 * the implicit default constructor.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class VolumeStatisticModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return WidgetKeys.VolumStatistic; }
        }

        public override Widget CreateWidget()
        {
            return new VolumeStatisticWidget(this);
        }
    }
}

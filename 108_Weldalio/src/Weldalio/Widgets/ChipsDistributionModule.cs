/*
 * Ties the chips distribution widget to WidgetKeys.ChipsDistribution: the module reports that key
 * and returns a new ChipsDistrbutionWidget bound to itself from CreateWidget.
 */
namespace Weldalio.Widgets
{
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk;
    using Weldalio.Core;

    public class ChipsDistributionModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.ChipsDistribution;
            }
        }

        public override Widget CreateWidget()
        {
           return new ChipsDistrbutionWidget(this);
        }
    }
}

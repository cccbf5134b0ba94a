/*
 * Registers the price-volume table widget under its key and returns a new PartPriceWidget bound to
 * this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 分价表组件
    /// </summary>
    public class PartPriceModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.PartPrice;
        public override Widget CreateWidget()
        {
            return new PartPriceWidget(this);
        }
    }
}

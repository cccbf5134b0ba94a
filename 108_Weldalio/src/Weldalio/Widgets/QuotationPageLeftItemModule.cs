/*
 * Binds the QuotationPageLeftItem widget key to a factory that creates QuotationPageLeftItemWidget
 * for this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class QuotationPageLeftItemModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.QuotationPageLeftItem;
        public override Widget CreateWidget() => new QuotationPageLeftItemWidget(this);
    }
}

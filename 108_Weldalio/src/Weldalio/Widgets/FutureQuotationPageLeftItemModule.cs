/*
 * A module that ties the widget key to the future-quotation left-item widget; CreateWidget builds
 * that widget.
 */
using Weldalio.Sdk.ModuleModel;


namespace Weldalio.Widgets
{
    public class FutureQuotationPageLeftItemModule : ViewableModule
    {
        public FutureQuotationPageLeftItemModule()
        {
        }

        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.FutureQuotationPageLeftItem;
            }
        }

        /// <summary>
        /// Returns a new widget on each call; nothing is cached or shared between callers.
        /// </summary>
        public override Widget CreateWidget()
        {
            return new FutureQuotationPageLeftItemWidget();
        }
    }
}

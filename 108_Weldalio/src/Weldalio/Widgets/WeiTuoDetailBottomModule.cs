/*
 * Registers the bottom commission-detail view as a viewable module, creating a
 * WeiTuoDetailBottomWidget for itself and reporting WidgetKeys.WeiTuoDetailBottom as its key.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class WeiTuoDetailBottomModule : ViewableModule
    {
        public WeiTuoDetailBottomModule() : base()
        {
        }

        public override Widget CreateWidget()
        {
            return new WeiTuoDetailBottomWidget(this);
        }

        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.WeiTuoDetailBottom;
            }
        }
    }
}

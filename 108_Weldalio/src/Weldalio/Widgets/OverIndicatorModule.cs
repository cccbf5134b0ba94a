/*
 * Registers the widget that overlays main-chart indicators under its widget key, and builds an
 * OverIndicatorWidget bound to this module on request.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
namespace Weldalio.Widgets
{
    /// <summary>
    /// 叠加k线主图指标组件
    /// </summary>
    public class OverIndicatorModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.OverIndicator;
        public override Widget CreateWidget()
        {
            return new OverIndicatorWidget(this);
        }

    }
}

/*
 * Registers the heat rectangle map widget under its key and builds a new one on each CreateWidget
 * call.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class HeatRectangleMapModule : ViewableModule
    {
        public HeatRectangleMapModule() { }

        public override string WidgetKey => WidgetKeys.HeatRectangleMap;

        public override Widget CreateWidget() => new HeatRectangleMapWidget();
    }
}

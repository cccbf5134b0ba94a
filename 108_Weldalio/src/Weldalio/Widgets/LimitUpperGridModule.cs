/*
 * Registers a bottom-positioned viewable module of type LimitUpperGrid, whose CreateWidget returns
 * a new LimitUpperGridWidget bound to this module.
 */
using Weldalio.Context;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    [Autowire(typeof(IViewableModule))]
    [ModuleDefinition(Name = "qs_infoexlimitup", Position = LayoutPosition.Bottom, ModuleType = ModuleTypes.LimitUpperGrid)]
    public class LimitUpperGridModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.LimitUpperGrid;

        public override Widget CreateWidget()
        {
            return new LimitUpperGridWidget(this);
        }
    }

}

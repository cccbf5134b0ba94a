/*
 * Ties a widget key to a module whose CreateWidget returns a new grid widget, built with this
 * module, on each call.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets;
public class EvenPlateLadderGridModule : ViewableModule
{
    public override string WidgetKey => WidgetKeys.EvenPlateLadder;

    public override Widget CreateWidget()
    {
        return new EvenPlateLadderGridWidget(this);
    }
}

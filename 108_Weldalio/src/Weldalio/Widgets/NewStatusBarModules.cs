/*
 * Registers the status bar widget key and creates a NewStatusBarWidget bound to this module.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets;


internal class NewStatusBarModules : ViewableModule
{
    public override string WidgetKey => WidgetKeys.StatusBar;

    public override Widget CreateWidget() => new NewStatusBarWidget(this);
}

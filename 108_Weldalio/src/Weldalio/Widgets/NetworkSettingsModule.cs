/*
 * Module that supplies the network settings widget under its widget key.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets;

public class NetworkSettingsModule:ViewableModule
{
    public override string WidgetKey => WidgetKeys.NetworkSettings;
    public override Widget CreateWidget() => new NetworkSettingsWidget(this);
}

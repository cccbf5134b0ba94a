/*
 * Registers under the LightChartGroup widget key and builds a LightChartGroupWidget that belongs
 * to this module.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets {

  public class LightChartGroupModule : ViewableModule {
    public LightChartGroupModule() {

    }
    public override string WidgetKey => WidgetKeys.LightChartGroup;

    public override Widget CreateWidget() {
      return new LightChartGroupWidget(this);
    }
  }
}

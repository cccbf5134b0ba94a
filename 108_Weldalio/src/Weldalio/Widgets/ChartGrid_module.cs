/*
 * Module registered under the ChartGrid widget key; each CreateWidget call returns a new
 * ChartGridWidget bound to this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// K线Modal
    /// </summary>
    public class ChartGrid_module : ViewableModule
    {
        public override string WidgetKey
        {
            get { return Weldalio.Sdk.ModuleModel.WidgetKeys.ChartGrid; }
        }

        public override Widget CreateWidget()
        {
            return new ChartGridWidget(this);
        }
    }
}

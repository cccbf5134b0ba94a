/*
 * Registers the soft data grid widget key and builds a SoftDataGridWidget bound to this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class SoftDataGridModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.SoftDataGrid;

        public override Widget CreateWidget()
        {
            return new SoftDataGridWidget(this);
        }
    }
}

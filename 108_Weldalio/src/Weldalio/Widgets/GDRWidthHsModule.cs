/*
 * Registers the GDR link widget under its widget key and creates a GDRWidthHsWidget bound to this
 * module.
 */
using Weldalio.Sdk.ModuleModel;
namespace Weldalio.Widgets
{
    public class GDRWidthHsModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return Weldalio.Sdk.ModuleModel.WidgetKeys.GDRWidthHs; }
        }

        public override Sdk.ModuleModel.Widget CreateWidget()
        {
            return new GDRWidthHsWidget(this);
        }
    }
}

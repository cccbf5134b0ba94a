/*
 * Registers a viewable module under the auto-import watch list widget key, and each CreateWidget
 * call builds a new AutoAndManualImportSecurityWidget.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets.B2B
{
    using Module = Weldalio.Sdk.ModuleModel.ViewableModule;

    class AutoAndManualImportSecurityModule : Module
    {
        public AutoAndManualImportSecurityModule()
        {
        }

        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.AutoImportWatchList;
            }
        }

        public override Widget CreateWidget()
        {
            // The widget is built without a reference back to this module.
            return new AutoAndManualImportSecurityWidget();
        }
    }
}

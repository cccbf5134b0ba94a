/*
 * Ties the key WidgetKeys.ShowImporWindows to this module, and on each CreateWidget call builds a
 * new ShowImportWindowsWidget that is given this module.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class ShowImportWindowsModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.ShowImporWindows;
            }
        }

        public override Widget CreateWidget()
        {
            return new ShowImportWindowsWidget(this);
        }
    }
}

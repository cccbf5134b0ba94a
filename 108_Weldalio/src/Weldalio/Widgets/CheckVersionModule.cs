/*
 * Supplies the version-check widget key and builds a new CheckVersionWidget bound to this module
 * on each call.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class CheckVersionModule : ViewableModule
    {
        public override string WidgetKey
        {
            get => WidgetKeys.CheckVersion;
        }

        public override Widget CreateWidget()
        {
            return new CheckVersionWidget(this);
        }
    }
}

/*
 * Ties the header-tag widget key to a module whose CreateWidget builds a new HeaderTagWidget
 * holding this module.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets;

namespace Weldalio.Widgets {
    public class HeaderTagModule : ViewableModule {
        public override string WidgetKey { get => WidgetKeys.HeaderTag; }

        public override Widget CreateWidget() {
            return new HeaderTagWidget(this);
        }
    }
}

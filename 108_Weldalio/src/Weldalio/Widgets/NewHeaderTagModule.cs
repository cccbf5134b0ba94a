/*
 * Ties the new-header-tag widget key to a module whose CreateWidget builds a new
 * NewHeaderTagWidget holding this module.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets;

namespace Weldalio.Widgets {
    public class NewHeaderTagModule : ViewableModule {
        public override string WidgetKey { get => WidgetKeys.NewHeaderTag; }

        public override Widget CreateWidget() {
            return new NewHeaderTagWidget(this);
        }
    }
}

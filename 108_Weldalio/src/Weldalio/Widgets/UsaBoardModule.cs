/*
 * Supplies the UsaBoard widget key and creates a UsaBoardWidget that is given this module
 * instance.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets {
	public class UsaBoardModule : ViewableModule {
		public override string WidgetKey {
			get { return WidgetKeys.UsaBoard; }
		}
		public override Widget CreateWidget() {
			return new UsaBoardWidget(this);
		}
	}
}

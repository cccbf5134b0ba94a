/*
 * Module tied to the MultitrayStockPool widget key; CreateWidget returns a new
 * MultitrayStockPoolWidget owned by this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets {
	public class MultitrayStockPoolModule : ViewableModule {

		public override string WidgetKey => WidgetKeys.MultitrayStockPool;

		public MultitrayStockPoolModule() {
		}

		public override Widget CreateWidget() {
			return new MultitrayStockPoolWidget(this);
		}
	}
}

/*
 * Module tied to the NegativeStockPool widget key; CreateWidget returns a new
 * NegativeStockPoolWidget owned by this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets {
	public class NegativeStockPoolModule : ViewableModule {

		public override string WidgetKey => WidgetKeys.NegativeStockPool;

		public NegativeStockPoolModule() {
		}

		public override Widget CreateWidget() {
			return new NegativeStockPoolWidget(this);
		}
	}
}

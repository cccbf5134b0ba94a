/*
 * Module tied to the BlockStrategyHelperBar widget key; each CreateWidget call returns a new
 * BlockStrategyHelperBarWidget owned by this module.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets {
	public class BlockStrategyHelperBarModule : ViewableModule {

		public override string WidgetKey => WidgetKeys.BlockStrategyHelperBar;

		public BlockStrategyHelperBarModule() {
		}

		public override Widget CreateWidget() {
			return new BlockStrategyHelperBarWidget(this);
		}
	}
}

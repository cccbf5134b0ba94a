/*
 * Module tied to the BlockStrategyFilterBorad widget key; each CreateWidget call returns a new
 * BlockStrategyFilterBoardWidget owned by this module.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets {
	public class BlockStrategyFilterBoardModule : ViewableModule {

		public override string WidgetKey => WidgetKeys.BlockStrategyFilterBorad;

		public BlockStrategyFilterBoardModule() {}

		public override Widget CreateWidget() {
			return new BlockStrategyFilterBoardWidget(this);
		}
	}
}

using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
	/// <summary>
	/// The local strategy picks' grid under WidgetKeys.LocalStrategyGrid, the key the strategy
	/// block widget (StategyBlockWidget) asks for its local strategy page.
	/// </summary>
	internal class LocalStrategyGridModule : ViewableModule
	{
		public override string WidgetKey
		{
			get
			{
				return WidgetKeys.LocalStrategyGrid;
			}
		}

		public override Widget CreateWidget()
		{
			return new LocalStrategyGridWidget(this);
		}
	}
}

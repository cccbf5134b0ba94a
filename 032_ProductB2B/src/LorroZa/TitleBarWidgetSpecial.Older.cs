using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.LorroZa
{
	/// <summary>
	/// Empty subclass kept so the factory can return an edition-specific type.
	/// </summary>
	internal class TitleBarWidgetSpecial : TitleBarWidget
	{
		public TitleBarWidgetSpecial(ViewableModule model) : base(model)
		{
		}
	}
}

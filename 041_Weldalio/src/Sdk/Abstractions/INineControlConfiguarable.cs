/*
 * Holds one settable visibility flag, IsNineFilterStockVisible, for a control.
 */
namespace Weldalio.Sdk.Abstractions
{
	public interface INineControlConfiguarable
	{
		bool IsNineFilterStockVisible { get; set; }
	}
}

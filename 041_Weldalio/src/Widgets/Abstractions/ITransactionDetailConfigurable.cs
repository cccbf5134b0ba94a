/*
 * Nests the detail control settings as a settable property.
 */
namespace Weldalio.Widgets.Abstractions
{

	public interface ITransactionDetailConfigurable
	{
		IDetailCtrolConfigurable DetailCtrolConfigure { get; set; }
	}
}

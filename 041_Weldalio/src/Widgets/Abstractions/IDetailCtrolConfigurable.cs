/*
 * Nests the big-trade analysis settings as a settable property.
 */
namespace Weldalio.Widgets.Abstractions
{

	public interface IDetailCtrolConfigurable
	{
		INewBigTradeAnlysisConfigurable NewBigTradeAnlysisConfigure { get; set; }
	}
}

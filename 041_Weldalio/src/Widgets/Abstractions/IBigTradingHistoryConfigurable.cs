/*
 * Nests the transaction detail configuration as a settable property.
 */
namespace Weldalio.Widgets.Abstractions
{
	public interface IBigTradingHistoryConfigurable
	{
		ITransactionDetailConfigurable TransactionDetailConfigure { get; set; }
	}
}

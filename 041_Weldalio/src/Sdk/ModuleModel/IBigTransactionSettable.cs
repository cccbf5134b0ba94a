/*
 * Exposes a settable integer CurrentIndex for a big-transaction view.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public interface IBigTransactionSettable
	{
		int CurrentIndex { get; set; }
	}
}

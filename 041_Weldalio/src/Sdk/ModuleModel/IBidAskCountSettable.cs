/*
 * Exposes BidAskCount, a settable integer read and written by callers.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public interface IBidAskCountSettable
	{
		int BidAskCount { get; set; }
	}
}

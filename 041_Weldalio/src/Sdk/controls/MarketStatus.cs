/*
 * Market states: Unkown is 0, Closed 1, CallAuction 2.
 */
namespace Weldalio.Sdk.Controls
{
	public enum MarketStatus
	{
		Unkown,
		Closed,
		CallAuction
	}
}

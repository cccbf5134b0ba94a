/*
 * Four navigation operations numbered 0 to 3 in declaration order.
 */
namespace Weldalio.Sdk.Controls
{

	public enum NavigationOperationType
	{
		HideControl,
		ShowControl,
		SkyChart,
		SelfStockRecommend
	}
}

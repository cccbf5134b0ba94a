using System.ComponentModel;
namespace Weldalio.Sdk.FuturePro
{

	/// <summary>
	/// Description attributes hold display text; the values are 0 to 3 in declaration order.
	/// </summary>
	public enum WatchListType
	{
		[Description("期货通自选")]
		FuturesWatchList,
		[Description("汇盈自选")]
		StockWatchList,
		[Description("全部自选")]
		BothWatchList,
		Custom
	}
}

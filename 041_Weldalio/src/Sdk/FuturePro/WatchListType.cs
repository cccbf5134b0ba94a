using System.ComponentModel;
namespace Weldalio.Sdk.FuturePro
{

	/// <summary>
	/// Description attributes hold display text; the values are 0 upwards in declaration order.
	/// </summary>
	public enum WatchListType
	{
		[Description("期货通自选")]
		FuturesWatchList,
		[Description("汇盈自选")]
		StockWatchList,
		[Description("全部自选")]
		BothWatchList,
		Custom,
		// The self-stock lists the paint grid's jump to the quotation page tells apart (the positions, the
		// current list, my own list, the newer list; Ruling 3: the next free numbers).
		Position,
		Current,
		Self,
		VS3,
		// The DIY block grid's watch types (108 DiyBlockSecurityGridListWidget: its favourites split into the futures
		// ones, the others, and the recent list; Ruling 3: the next free numbers).
		MyFolltow,
		HKFolltow,
		MyRecent,
	}
}

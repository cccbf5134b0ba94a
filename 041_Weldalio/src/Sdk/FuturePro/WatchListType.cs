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
		// current list, my own list, the newer list).
		Position,
		Current,
		Self,
		VS3,
		// The DIY block grid's watch types (108 DiyBlockSecurityGridListWidget: its favourites split into the futures
		// ones, the others, and the recent list).
		MyFolltow,
		HKFolltow,
		MyRecent,
		// The DIY watch-list grid's kinds (108 DiyWatchListSecurityGridListWidget):
		// the custom arbitrage combinations (its text the name the arbitrage page goes by), the futures and the
		// stock favourites (the texts of the two lists above; not their aliases, since FuturesWatchList is 0, the
		// kind of every grid that sets none, and the favourites' requests split the list by these two).
		[Description("自定义套利")]
		DiyArbitrage,
		[Description("期货通自选")]
		Futures,
		[Description("汇盈自选")]
		Stock,
	}
}

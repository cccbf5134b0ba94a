namespace Weldalio.Sdk.ModuleModel
{

	/// <summary>
	/// Normal is 0; appending keeps existing numbers, while inserting shifts every later member.
	/// </summary>
	public enum datetime_axis_type
	{
		Normal,
		Hongkong,
		Usa,
		Foreign,
		SHGold,
		Future,
		UK,
		Option,
		CommodityIndex,
		IndexFuture,
		UsaIndex,
		// The chart engine of 108's Weldalio.Widgets names these axis types.
		days,
		future_real_day,
		future_real_year_day,
		minutes15,
		minutes5,
		no_trade_times,
		twelve_hours,
		week,
		weeks,
		year
	}
}

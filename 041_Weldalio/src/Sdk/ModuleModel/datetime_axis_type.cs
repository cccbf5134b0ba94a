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
		UsaIndex
	}
}

namespace Weldalio.DataVisualization.Interface
{
	/// <summary>
	/// Kind of change applied to a saved drawline. The numeric values are explicit and must stay
	/// stable.
	/// </summary>
	public enum OperationType
	{
		/// <summary>
		/// 新建
		/// </summary>
		New = 0,
		/// <summary>
		/// 修改
		/// </summary>
		Modify = 1,
		/// <summary>
		/// 刪除
		/// </summary>
		Delete = 2,

	}
}

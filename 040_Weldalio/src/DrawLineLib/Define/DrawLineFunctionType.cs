namespace Weldalio.DrawLineLib.Define
{
	/// <summary>
	/// Bit flags that are combined in DrawLineControler.FunctionTypes. Each new member needs its
	/// own single bit.
	/// </summary>
	public enum DrawLineFunctionType
	{
		/// <summary>
		/// 二進制：0
		/// </summary>
		NotExist = 0,

		/// <summary>
		/// 二進制：1
		/// </summary>
		EnableFeedBack = 1,

		/// <summary>
		/// 二進制：10
		/// </summary>
		Enable_Drawline_Share_Function = 1 << 1,

		/// <summary>
		/// Binary 100.
		/// </summary>
		Enable_Drawline_Async = 1 << 2,

		/// <summary>
		/// The vertical-line tool, which the Voyager main widget enables.
		/// </summary>
		VerticalLine = 1 << 3,

	}
}

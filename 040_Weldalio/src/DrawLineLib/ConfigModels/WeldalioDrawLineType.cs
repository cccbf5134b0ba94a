namespace Weldalio.DrawLineLib.ConfigModels
{
	/// <summary>
	/// The two-point straight lines whose extend and arrow attributes DrawLineCommon reads by line
	/// type. The values are the tool IDs that the other DrawLineCommon copy (UniversalComponent/Util)
	/// tests in the same places: 49 extends both ways, 16 none, 48 its end, 62 none with an end
	/// arrow, 54 both ways and 55 up and down.
	/// </summary>
	public enum WeldalioDrawLineType
	{
		DLTYPE_HORIZONTALLINE = (int)ToolType.Line,
		DLTYPE_HORIZONTALRAYLINE = (int)ToolType.HalfLine,
		DLTYPE_VERTICALLINE = (int)ToolType.StraightLine,
		DLTYPE_TRENDLINE = (int)ToolType.HorizonLine,
		DLTYPE_PRICECHANNELLINE = (int)ToolType.VerticalLine,
		DLTYPE_RAYLINE = (int)ToolType.ArrowLine,
	}
}

using Weldalio.DrawLineLib.ConfigModels;

namespace Weldalio.DrawLineLib.Graphics
{
	/// <summary>
	/// The IDs of the two-point lines whose extension and arrow defaults the property window sets
	/// by name. Its switches list the line IDs in rising order (..., 47, trend, ray, cross, time,
	/// 56, ..., 61, arrows, 92, ...), and each name's defaults match that tool: the trend line
	/// extends its end (HalfLine), the ray both ends (StraightLine), the cross line left and right
	/// (HorizonLine), the time line up and down (VerticalLine), the arrow line has an end arrow.
	/// </summary>
	public static class GraphicIDs
	{
		public const int TrendLineID = (int)ToolType.HalfLine;
		public const int RayLineID = (int)ToolType.StraightLine;
		public const int CrossLineID = (int)ToolType.HorizonLine;
		public const int TimeLineID = (int)ToolType.VerticalLine;
		public const int ArrowsLineID = (int)ToolType.ArrowLine;
	}
}

using Weldalio.DrawLineLib.ConfigModels;

namespace Weldalio.DrawLineLib.Graphics
{
	/// <summary>
	/// Tool IDs that GraphicsBase tests by name. The four lines are the two-point lines whose
	/// start/end extension and arrows DrawLineCommon turns into the saved left/right sides and back
	/// (WeldalioDrawLineType's horizontal, horizontal ray, vertical and ray lines); GraphicsBase tests
	/// them only together. 外盘主连 and 内盘主连 are kept from cloud sync: no graphic
	/// of this code carries them, so they lie past ToolType.Max, where no tool is.
	/// </summary>
	public enum FtnPredefined
	{
		横线 = (int)WeldalioDrawLineType.DLTYPE_HORIZONTALLINE,
		线段飞 = (int)WeldalioDrawLineType.DLTYPE_HORIZONTALRAYLINE,
		直线 = (int)WeldalioDrawLineType.DLTYPE_VERTICALLINE,
		射线 = (int)WeldalioDrawLineType.DLTYPE_RAYLINE,
		外盘主连 = (int)ToolType.Max + 1,
		内盘主连 = (int)ToolType.Max + 2,
	}
}

using Weldalio.DrawLineLib.ConfigModels;

namespace Weldalio.DrawLineLib
{
	/// <summary>
	/// Command IDs of the drawing tools, as NewLinePropertyManger switches on a graphic's ID.
	/// </summary>
	public static class DrawlineServiceCommandCommon
	{
		/// <summary>
		/// Each tool's ID, which is the ToolType its graphic returns as ID: NewLinePropertyManger
		/// pairs every ID with that tool's default style.
		/// </summary>
		public static class MessageCommandID
		{
			public const int 箭头线 = (int)ToolType.ArrowLine;
			public const int 轨道线 = (int)ToolType.ChannelLine;
			public const int 斐波那契时间周期线 = (int)ToolType.FibPeriodLine;
			public const int 黄金分割线 = (int)ToolType.HalfLine;
			public const int 水平线 = (int)ToolType.HorizonLine;
			public const int 移动均线3 = (int)ToolType.Lang3Line;
			public const int 移动均线5 = (int)ToolType.Lang5Line;
			public const int 移动均线8 = (int)ToolType.Lang8Line;
			public const int 线段 = (int)ToolType.Line;
			public const int 平行线 = (int)ToolType.ParallelLine;
			public const int 周期线 = (int)ToolType.PeriodLine;
			public const int 射线 = (int)ToolType.StraightLine;
			public const int 垂直线 = (int)ToolType.VerticalLine;
			public const int 折线 = (int)ToolType.PathLine;
			public const int 围栏 = (int)ToolType.FenceLine;
			public const int 涂鸦笔 = (int)ToolType.Graffiti;
			public const int 线性回归线 = (int)ToolType.RegressionTrend;
			public const int 振幅尺 = (int)ToolType.AmplitudeRuler;
			public const int 椭圆 = (int)ToolType.Ellipse;
			public const int 矩形 = (int)ToolType.Rectangle;
			public const int 时间尺 = (int)ToolType.TimeRuler;
			public const int 盒形 = (int)ToolType.NewBoxLine;
			public const int 正圆 = (int)ToolType.TrueCircle;
			public const int 三角形 = (int)ToolType.Triangle;
			public const int 旗形 = (int)ToolType.FlagChannelLine;
			public const int 文本 = (int)ToolType.Text;
			public const int 引出 = (int)ToolType.Callout;
			public const int 上箭头 = (int)ToolType.ArrowMarkUp;
			public const int 路标 = (int)ToolType.ArrowMarker;
			public const int 下箭头 = (int)ToolType.ArrowMarkDown;
			public const int 波浪尺 = (int)ToolType.WaveRuler;
			public const int 江恩角度线 = (int)ToolType.JiangEnAngleLine;
			public const int 黄金分割尺 = (int)ToolType.GoldenSectionLine;
			public const int 速度阻力线 = (int)ToolType.SpeedResistance;
			public const int 安德鲁音叉线 = (int)ToolType.AndrewPichforkLine;
			public const int 阻力弧线 = (int)ToolType.ResistanceArchLine;
			public const int 目标测量线 = (int)ToolType.TargetMeasureLine;
			public const int 百分比线 = (int)ToolType.PercentageLine;
			public const int 多头止盈止损 = (int)ToolType.BullProfitLine;
			public const int 空头止盈止损 = (int)ToolType.BearProfitLine;
		}
	}
}

namespace Weldalio.DrawLineLib.ConfigModels {
	/// <summary>
	/// 繪線工具類型
	/// </summary>
	public enum ToolType {
		/// <summary>指針</summary>
		Pointer = 0,
		/// <summary>
		/// 線段
		/// </summary>
		Line = 16,
		/// <summary>
		/// 圓
		/// </summary>
		Ellipse = 18,
		/// <summary>
		/// 矩形
		/// </summary>
		Rectangle = 20,

		/// <summary>
		/// Values are explicit and not contiguous; they act as identifiers. Never renumber an
		/// existing member.
		/// </summary>
		ArrowMarkUp = 21,

		/// <summary>
		/// 黃金分割線
		/// </summary>
		GoldenSectionLine = 23,

		PeriodLine = 26,

		FibPeriodLine = 27,

		ParallelLine = 36,

		/// <summary>
		/// 百分比线
		/// </summary>
		PercentageLine = 39,

		ArrowMarkDown = 40,

		/// <summary>
		/// 通道线
		/// </summary>
		ChannelLine = 47,

		/// <summary>
		/// 半直线
		/// </summary>
		HalfLine = 48,

		/// <summary>
		/// 全直线
		/// </summary>
		StraightLine = 49,

		HorizonLine = 54,

		VerticalLine = 55,

		Lang8Line = 56,

		Lang5Line = 57,

		Lang3Line = 58,

		PathLine = 61,

		/// <summary>
		/// 箭头线段
		/// </summary>
		ArrowLine = 62,

		/// <summary>
		/// 回归趋势线
		/// </summary>
		RegressionTrend = 66,

		Text = 67,

		Callout = 68,

		/// <summary>
		/// 正圆线
		/// </summary>
		TrueCircle = 70,

		ResistanceArchLine = 72,

		TimeRuler = 79,

		SpeedResistance = 81,

		JiangEnAngleLine = 82,

		Triangle = 83,

		/// <summary>
		/// 目标测量线
		/// </summary>
		TargetMeasureLine = 87,

		/// <summary>
		/// 振幅尺
		/// </summary>
		AmplitudeRuler = 88,

		WaveRuler = 89,

		FenceLine = 92,

		AndrewPichforkLine = 93,

		NewBoxLine = 97,

		ArrowMarker = 103,

		Graffiti = 105,//涂鴉

		BullProfitLine = 106,

		BearProfitLine = 107,

		FlagChannelLine = 108,

		StepLine = 109,//階梯線

		DiamondStepLine = 110,//菱形階梯線

		CrossPointLine = 111,//交叉點

		AreaChart = 112,

		DottedLine = 113,//虚线边框矩形

		BrokenLine = 114,//折线

		BrokenAreaChart = 115, // 区间线

		/// <summary>
		/// Delete and Max lie inside the numeric range but are not drawing tools. Max is 150.
		/// </summary>
		Delete = 100,

		Max = 150,

		/// <summary>
		/// These two sit between 97 and 100 even though they are declared last.
		/// </summary>
		IWC_Press_line = 98,

		IWC_Gold_line = 99,

		/// <summary>
		/// 063's interval statistics tools name the pointer so (an alias).
		/// </summary>
		Point = Pointer
	}
}

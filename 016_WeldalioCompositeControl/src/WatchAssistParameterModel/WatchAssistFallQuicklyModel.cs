namespace Weldalio.CompositeControl.WatchAssistParameterModel
{
	/// <summary>
	/// 急剧大跌监控参数
	/// </summary>
	public class WatchAssistFallQuicklyModel
	{
		/// <summary>
		/// Starts at 0, not at the LeftLimit defaults below. Those defaults are only field
		/// initializers.
		/// </summary>
		public double LeftChangeValue
		{
			get;
			set;
		}
		/// <summary>
		/// Also starts at 0, independent of RightLimit and RightLimitOption.
		/// </summary>
		public double RightChangeValue
		{
			get;
			set;
		}

		//是分成规模成交金额和涨跌幅的
		//上限左边规模成交金额
		public double LeftLimit = 0.005;
		//下限左边规模成交金额
		public double LeftLimitOption = 0.1;
		//上限右边涨跌幅值
		public double RightLimit = 0.1;
		//下限右边涨跌幅值
		public double RightLimitOption = 1.0;
	}

	/// <summary>
	/// 有异动
	/// </summary>
	public class WatchAssistFallThanModel
	{
		/// <summary>
		/// The three percent models each hold their own ChangePercent, and each starts at 0.
		/// </summary>
		public double ChangePercent
		{
			get;
			set;
		}
	}

	/// <summary>
	/// 快速下跌
	/// </summary>
	public class WatchAssistFastFallModel
	{
		public double ChangePercent
		{
			get;
			set;
		}
	}

	/// <summary>
	/// 快速上涨
	/// </summary>
	public class WatchAssistFastRiseModel
	{
		public double ChangePercent
		{
			get;
			set;
		}
	}
}

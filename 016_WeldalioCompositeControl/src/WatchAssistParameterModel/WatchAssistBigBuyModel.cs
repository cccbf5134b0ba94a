namespace Weldalio.CompositeControl.WatchAssistParameterModel
{
	/// <summary>
	/// 大笔买入
	/// </summary>
	public class WatchAssistBigBuyModel
	{
		/// <summary>
		/// 手的大小
		/// </summary>
		public double HandVolumn
		{
			get;
			set;
		}

		/// <summary>
		/// 倍量大小
		/// </summary>
		public double MultipleVolumn
		{
			get;
			set;
		}

		/// <summary>
		/// 手数按钮选择
		/// </summary>
		public bool HandRadio
		{
			// Nothing ties HandRadio and MultipleRadio together, so both may be true or false at
			// once. Both start false.
			get;
			set;
		}

		/// <summary>
		/// 倍量按钮选择
		/// </summary>
		public bool MultipleRadio
		{
			get;
			set;
		}
	}


	/// <summary>
	/// 大笔卖出
	/// </summary>
	public class WatchAssistBigSellModel
	{
		/// <summary>
		/// 手的大小
		/// </summary>
		public double HandVolumn
		{
			// Same members as the buy model, but a separate type with no shared base, so a change
			// here must be repeated there.
			get;
			set;
		}

		/// <summary>
		/// 倍量大小
		/// </summary>
		public double MultipleVolumn
		{
			get;
			set;
		}

		/// <summary>
		/// 手数按钮选择
		/// </summary>
		public bool HandRadio
		{
			get;
			set;
		}

		/// <summary>
		/// 倍量按钮选择
		/// </summary>
		public bool MultipleRadio
		{
			get;
			set;
		}
	}
}

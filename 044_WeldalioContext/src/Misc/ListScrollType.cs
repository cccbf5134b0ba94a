namespace Weldalio.Context.Misc
{
		/// <summary>
		/// NoWatchList = 0 is the default value; the member named Default is 5, not 0.
		/// </summary>
		public enum ListScrollType
		{
				//使用当前股票
				NoWatchList = 0,

				//H轴
				HAxis = 1,

				//10秒
				TenSeconds=2,

				//1分
				OneMin=3,

				//3分
				ThreeMin=4,

				//默认
				Default=5
		}
}

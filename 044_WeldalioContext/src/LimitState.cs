namespace Weldalio.Context
{
		/// <summary>
		/// None is 0 and the default; Up and Down come after All, so their values are 6 and 7.
		/// </summary>
		public enum LimitState
		{
				None,
				Upwarp,
				UpwarpFall,
				Bomb,
				BombFall,
				All,
				/// <summary>
				/// 涨停
				/// </summary>
				Up,
				/// <summary>
				/// 跌停
				/// </summary>
				Down,
		};
}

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
				// The states below are named by the chart's price-limit marks (ChartHelpers,
				// CandlePriceLimits and the candle data handlers); only their names are used.
				UpLimit,
				DownLimit,
				BombBoard,
				BombHole,
				UpWarp,
				DownWarp,
				UpWarpLimit,
				MiddleUpLimit,
				OpenUpLimit,
				PreUpLimit,
				Rise,
				Fall,
				UpLoop,
				DownLoop,
				UpLimitFirstSealed,
				DownLimitFirstSealed,
				UpUnCover,
				DownUnCover,
				Upperlimit,
				UpperFall,
				Lowerlimit,
				LowerFall,
				PremarketStart,
				PremarketEnd,
				FistContinuousAuction,
				SecondContinuousAuction,
				AfterHoursBiddingStart,
				AfterHoursBiddingEnd,
				// The AI context's names of the realtime states (the same states).
				Raised = Up,
				Drop = Down,
				Blown = Bomb,
				Tilt = Upwarp,
		};
}

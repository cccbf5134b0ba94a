/*
 * Provides named integer sub-IDs for unusual-movement events, and the trailing Chinese comments
 * label each one. Blank lines split them into groups. The values sit in separate numeric ranges:
 * ten-digit values near 1074269400, a pair near 1074137996, and six-digit values near 133990 and
 * 592572. Order of declaration is not numeric order, so code cannot treat a group as a contiguous
 * range. No two fields share a value, and any new ID must keep that, or two events would become
 * indistinguishable.
 */
namespace Weldalio.Widgets
{
    /// <summary>
    /// The fields are static readonly, not const. They are fixed at type initialisation and cannot
    /// serve as switch case labels or attribute arguments.
    /// </summary>
    public static class UnusualSubIDs
    {
		public static readonly int LockTopRise = 1074269400;//封涨停板
		public static readonly int UnlockTopRise = 1074269401;//打开涨停板
		public static readonly int LockTopFall = 1074269402;//封跌停板
		public static readonly int UnlockTopFall = 1074269403;//打开跌停板
		public static readonly int BigBuy = 1074269398;//回封涨停板
		public static readonly int BigSell = 1074269399;//回封跌停板
		public static readonly int RiseQuickly = 1074269404;//大笔买入 
		/// <summary>
		/// The numbered RiseQuickly variants run 1074269423 to 1074269427 in steps of one, apart
		/// from the base value 1074269404.
		/// </summary>
		public static readonly int RiseQuickly1 = 1074269423;//大笔买入 
		public static readonly int RiseQuickly2 = 1074269424;//大笔买入 
		public static readonly int RiseQuickly3 = 1074269425;//大笔买入 
		public static readonly int RiseQuickly4 = 1074269426;//大笔买入 
		public static readonly int RiseQuickly5 = 1074269427;//大笔买入 
		public static readonly int FallQuickly = 1074269405;//大笔卖出 
		/// <summary>
		/// Likewise, FallQuickly1 to FallQuickly5 are 1074269428 to 1074269432, apart from the base
		/// value 1074269405.
		/// </summary>
		public static readonly int FallQuickly1 = 1074269428;//大笔卖出 
		public static readonly int FallQuickly2 = 1074269429;//大笔卖出 
		public static readonly int FallQuickly3 = 1074269430;//大笔卖出 
		public static readonly int FallQuickly4 = 1074269431;//大笔卖出 
		public static readonly int FallQuickly5 = 1074269432;//大笔卖出 
                                                                                    
		public static readonly int SuperBigBuyInitiative = 592572;
		public static readonly int SuperBigBuyPassive = 592573;
		public static readonly int SuperBigSellInitiative = 592574;
		public static readonly int SuperBigSellPassive = 592575;
		public static readonly int SuperBigBidPassive = 133990;                         
		public static readonly int SuperBigAskInitiative = 133991;
		public static readonly int TractorBid = 133794;//牵引买盘 - SecurityMsgAssist.csv line:350
		public static readonly int TractorAsk = 133795;//牵引卖盘 - SecurityMsgAssist.csv line:475
		public static readonly int VeryLowBid = 133796;//量价齐升 - SecurityMsgAssist.csv line:517
		public static readonly int VeryHighAsk = 133797;//量价齐跌 - SecurityMsgAssist.csv line:207

		public static readonly int SingleRushUp = 1074269396;//快速上涨 - SecurityMsgAssist.csv line:207
		public static readonly int SingleRushDown = 1074269397;//快速下跌 - SecurityMsgAssist.csv line:332

		public static readonly int IntervarAmountUp = 1074269393;//急速上涨 - SecurityMsgAssist.csv line:332
		public static readonly int IntervarAmountDown = 1074269394;//急速下跌 - SecurityMsgAssist.csv line:457
		public static readonly int IntervarAmountFlat = 1074269395;

		public static readonly int UpMinus = 1074269410;//向下穿越均线 - SecurityMsgAssist.csv line:443
		public static readonly int DownMinus = 1074269411;//向上穿越均线 - SecurityMsgAssist.csv line:569
		public static readonly int CloseUp = 1074269408;//带量站上均线 - SecurityMsgAssist.csv line:305
		public static readonly int CloseDown = 1074269409;//带量跌破均线 - SecurityMsgAssist.csv line:431

		public static readonly int UpPriceBuy = 133994;//加大买价 - SecurityMsgAssist.csv line:524
		public static readonly int UpPriceSell = 133995;//加大卖价 - SecurityMsgAssist.csv line:649
					    					 	          
		public static readonly int StrengthLockUp = 1074269412;
		public static readonly int StrengthLockDown = 1074269422;

		public static readonly int WithdrawSuperBigBuy = 133996;
		public static readonly int WithdrawSuperBigSell = 133998;
		/// <summary>
		/// WithdrawUpBuy (133997) lies numerically between the two super-big values, so the four
		/// withdraw IDs 133996 to 133999 interleave buy and sell.
		/// </summary>
		public static readonly int WithdrawUpBuy = 133997;
		public static readonly int WithdrawDownSell = 133999;
		public static readonly int StocksUp = 1074137996;
		public static readonly int StocksDown = 1074137997;

		public static readonly int RapidUp = 1074269435;
		public static readonly int RapidDown = 1074269436;
		public static readonly int MainIn = 1074269433;
		public static readonly int MainOut = 1074269434;

    }
}

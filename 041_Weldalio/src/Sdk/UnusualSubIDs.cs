/*
 * Names the integer IDs of market signals, such as limit locks, large orders, quick moves and cage
 * prompts, and maps each ID to a text key under the WatchAssist prefix. Callers compare incoming
 * IDs against the named constants and use DictIdName to turn an ID into its key. Several IDs share
 * one key, so the table can only be read from ID to key, not back from key to ID.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Each value is const, so it is copied into the code that uses it; a changed number here
    /// reaches other assemblies only after they are rebuilt.
    /// </summary>
    public static class UnusualSubIDs
    {
        /// <summary>
        /// The IDs from 1074269393 to 1074269436 are spread over many groups in this class, so a
        /// numeric range test cannot pick out one kind of signal. Compare against the named
        /// constants, or look the ID up in DictIdName.
        /// </summary>
        public const int LockTopRise = 1074269400;    //锁涨停
        public const int UnlockTopRise = 1074269401;  //解涨停
        public const int LockTopFall = 1074269402;    //锁跌停
        public const int UnlockTopFall = 1074269403;  //解跌停
        public const int BigBuy = 1074269398;         //ID_BigBuy  大买入
        public const int BigSell = 1074269399;        //ID_BigSell 大卖出

        public const int RiseQuickly = 1074269404;    // 快速上涨
        /// <summary>
        /// The five numbered variants map to the same key as RiseQuickly, so the key alone does not
        /// tell which of the six IDs arrived. Their values, 1074269423 to 1074269427, do not follow
        /// on from RiseQuickly's value.
        /// </summary>
        public const int RiseQuickly1 = 1074269423;    // 快速上涨
        public const int RiseQuickly2 = 1074269424;    // 快速上涨
        public const int RiseQuickly3 = 1074269425;    // 快速上涨
        public const int RiseQuickly4 = 1074269426;    // 快速上涨
        public const int RiseQuickly5 = 1074269427;    // 快速上涨
        /// <summary>
        /// The falling group follows the same pattern: FallQuickly and FallQuickly1 to FallQuickly5
        /// share one key, and the numbered ones take 1074269428 to 1074269432.
        /// </summary>
        public const int FallQuickly = 1074269405;    // 快速下跌
        public const int FallQuickly1 = 1074269428;    // 快速下跌
        public const int FallQuickly2 = 1074269429;    // 快速下跌
        public const int FallQuickly3 = 1074269430;    // 快速下跌
        public const int FallQuickly4 = 1074269431;    // 快速下跌
        public const int FallQuickly5 = 1074269432;    // 快速下跌

        //ID_SuperBigBuyInitiative  特大主动买
        public const int SuperBigBuyInitiative = 592572;
        //ID_SuperBigBuyPassive 特大被动买
        public const int SuperBigBuyPassive = 592573;
        //ID_SuperBigSellInitiative 特大主动卖
        public const int SuperBigSellInitiative = 592574;
        //ID_SuperBigSellPassive    特大被动卖
        public const int SuperBigSellPassive = 592575;
       
        //ID_SuperBigBidPassive 托单
        public const int SuperBigBidPassive = 133990;
        //ID_SuperBigAskInitiative  压单
        public const int SuperBigAskInitiative = 133991;

        //ID_TractorBid 拖拉机买单
        public const int TractorBid = 133794;
        //ID_TractorAsk 拖拉机卖单
        public const int TractorAsk = 133795;

        //ID_VeryLowBid 托底(涨停板入买委由买多比例)
        public const int VeryLowBid = 133796;
        //ID_VeryHighAsk    压顶(跌停断入卖委由卖多比例)
        public const int VeryHighAsk = 133797;

        //ID_SingleRushUp   单子抢筹
        public const int SingleRushUp = 1074269396;
        //ID_SingleRushDown 单子砸盘
        public const int SingleRushDown = 1074269397;

        //ID_IntervarAmountUp   区间成交量急速上涨
        public const int IntervarAmountUp = 1074269393;
        //ID_IntervarAmountDown 区间成交量急速下跌
        public const int IntervarAmountDown = 1074269394;
        //ID_IntervarAmountFlat 区间成交量急速平盘
        public const int IntervarAmountFlat = 1074269395;

        //ID_UpMinus    高位下跌
        public const int UpMinus = 1074269410;
        //ID_DownMinus  低位下跌
        public const int DownMinus = 1074269411;

        //ID_CloseSpace_Up  均线上涨
        public const int CloseUp = 1074269408;
        //ID_CloseSpace_Down    均线下跌
        public const int CloseDown = 1074269409;

        //ID_UpPriceBuy 价值挂买
        public const int UpPriceBuy = 133994;
        //ID_UpPriceSell    价值卖出
        public const int UpPriceSell = 133995;

        /// <summary>
        /// Paired IDs are not a fixed distance apart. These two differ by 10, while CloseUp and
        /// CloseDown differ by 1, so one member of a pair must never be computed from the other.
        /// </summary>
        public const int StrengthLockUp = 1074269412;   //强力绑定上涨
        public const int StrengthLockDown = 1074269422;   //强力绑定下跌

        /// <summary>
        /// Declaration order is not numeric order here: the buy-side IDs are 133996 and 133997, and
        /// the sell-side IDs are 133998 and 133999.
        /// </summary>
        public const int WithdrawSuperBigBuy = 133996;    // 特大单买入撤回
        public const int WithdrawSuperBigSell = 133998;  //特大单卖出撤回
        public const int WithdrawUpBuy = 133997; //价值买入撤回
        public const int WithdrawDownSell = 133999;  //价值卖出撤回

        public const int StocksUp = 1074137996;  //领涨指数个股上涨预警
        public const int StocksDown = 1074137997;  //跟跌指数个股下跌预警

        public const int RapidUp = 1074269435;  //急速反弹
        public const int RapidDown = 1074269436;  //急速回落

        public const int MainIn = 1074269433;  //主力抢筹
        public const int MainOut = 1074269434;  //主力抛筹

        /// <summary>
        /// The six cage prompts take the consecutive values 4132267 to 4132272, in the order they
        /// are declared.
        /// </summary>
        public const int CageUpLimit = 4132267;         //涨停笼子提示
        public const int CageDownLimit = 4132268;       //跌停笼子提示
        public const int CageTopBuy = 4132269;          //最高价买入笼子提示
        public const int CageTopSell = 4132270;         //最高价卖出笼子提示
        public const int CageBottomBuy = 4132271;       //最低价买入笼子提示
        public const int CageBottomSell = 4132272;      //最低价卖出笼子提示

        public const int RiseBreak = 723865;                // 上涨破盘 是否用额参数控制发信号
        public const int FallBreak = 723866;                // 下跌破盘

        /// <summary>
        /// Holds one entry for every constant above, 59 in all. Each key is the prefix plus the
        /// constant's name, except the numbered quick-move variants, which reuse their base name.
        /// The initializer runs once, when the class is first used, and a repeated ID in it would
        /// throw there and leave the class unusable. The indexer throws KeyNotFoundException for an
        /// unlisted ID, while TryGetValue returns false. The setter is public, so any code can
        /// replace the table; the constants keep their values either way.
        /// </summary>
        public static Dictionary<int, string> DictIdName { get; set; } = new Dictionary<int, string>
        {
            { LockTopRise,"WatchAssist.LockTopRise"},
            { UnlockTopRise,"WatchAssist.UnlockTopRise" },
            { LockTopFall,"WatchAssist.LockTopFall" },
            { UnlockTopFall,"WatchAssist.UnlockTopFall" },
            { BigBuy,"WatchAssist.BigBuy" },
            { BigSell,"WatchAssist.BigSell" },
            { RiseQuickly,"WatchAssist.RiseQuickly" },
            { RiseQuickly1,"WatchAssist.RiseQuickly" },
            { RiseQuickly2,"WatchAssist.RiseQuickly" },
            { RiseQuickly3,"WatchAssist.RiseQuickly" },
            { RiseQuickly4,"WatchAssist.RiseQuickly" },
            { RiseQuickly5,"WatchAssist.RiseQuickly" },
            { FallQuickly,"WatchAssist.FallQuickly" },
            { FallQuickly1,"WatchAssist.FallQuickly" },
            { FallQuickly2,"WatchAssist.FallQuickly" },
            { FallQuickly3,"WatchAssist.FallQuickly" },
            { FallQuickly4,"WatchAssist.FallQuickly" },
            { FallQuickly5,"WatchAssist.FallQuickly" },
            { SuperBigBuyInitiative,"WatchAssist.SuperBigBuyInitiative" },
            { SuperBigBuyPassive,"WatchAssist.SuperBigBuyPassive" },
            { SuperBigSellInitiative,"WatchAssist.SuperBigSellInitiative" },
            { SuperBigSellPassive,"WatchAssist.SuperBigSellPassive" },
            { SuperBigBidPassive,"WatchAssist.SuperBigBidPassive" },
            { SuperBigAskInitiative,"WatchAssist.SuperBigAskInitiative" },
            { TractorBid,"WatchAssist.TractorBid" },
            { TractorAsk,"WatchAssist.TractorAsk" },
            { VeryLowBid,"WatchAssist.VeryLowBid" },
            { VeryHighAsk,"WatchAssist.VeryHighAsk" },
            { SingleRushUp,"WatchAssist.SingleRushUp" },
            { SingleRushDown,"WatchAssist.SingleRushDown" },
            { IntervarAmountUp,"WatchAssist.IntervarAmountUp" },
            { IntervarAmountDown,"WatchAssist.IntervarAmountDown" },
            { IntervarAmountFlat,"WatchAssist.IntervarAmountFlat" },
            { UpMinus,"WatchAssist.UpMinus" },
            { DownMinus,"WatchAssist.DownMinus" },
            { CloseUp,"WatchAssist.CloseUp" },
            { CloseDown,"WatchAssist.CloseDown" },
            { UpPriceBuy,"WatchAssist.UpPriceBuy" },
            { UpPriceSell,"WatchAssist.UpPriceSell" },
            { StrengthLockUp,"WatchAssist.StrengthLockUp" },
            { StrengthLockDown,"WatchAssist.StrengthLockDown" },
            { WithdrawSuperBigBuy,"WatchAssist.WithdrawSuperBigBuy" },
            { WithdrawSuperBigSell,"WatchAssist.WithdrawSuperBigSell" },
            { WithdrawUpBuy,"WatchAssist.WithdrawUpBuy" },
            { WithdrawDownSell,"WatchAssist.WithdrawDownSell" },
            { StocksUp,"WatchAssist.StocksUp" },
            { StocksDown,"WatchAssist.StocksDown" },
            { RapidUp,"WatchAssist.RapidUp" },
            { RapidDown,"WatchAssist.RapidDown" },
            { MainIn,"WatchAssist.MainIn" },
            { MainOut,"WatchAssist.MainOut" },
            { CageUpLimit,"WatchAssist.CageUpLimit" },
            { CageDownLimit,"WatchAssist.CageDownLimit" },
            { CageTopBuy,"WatchAssist.CageTopBuy" },
            { CageTopSell,"WatchAssist.CageTopSell" },
            { CageBottomBuy,"WatchAssist.CageBottomBuy" },
            { CageBottomSell,"WatchAssist.CageBottomSell" },
            { RiseBreak,"WatchAssist.RiseBreak" },
            { FallBreak,"WatchAssist.FallBreak" }
        };
    }
}

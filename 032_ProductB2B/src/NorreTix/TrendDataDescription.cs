/*
 * Sets the chart options for six security sub-page types. Each class passes its key to the base
 * constructor and overrides four flag properties: the components and the menu items of the trend
 * chart and of the candle chart. Every getter returns a fixed OR-combination of enum values. The
 * setter writes to the base property, but reading through the subclass still yields the fixed
 * combination, so these sets change only by editing the code.
 */
using Weldalio.Common;

namespace Product.B2B.NorreTix
{
    /// <summary>
    /// This is the leanest set in the file: it has no OrderBook on the trend chart, and both menus
    /// offer only StockInfo and Indicator.
    /// </summary>
    public class HsgtSubPageSpecial : HsgtSubPage
    {
        /// <summary>
        /// Passes Key straight to HsgtSubPage and sets up nothing else.
        /// </summary>
        public HsgtSubPageSpecial(string Key) : base(Key)
        {
        }

        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.MinuteChart | TrendComponentTypes.MultiDayChart | TrendComponentTypes.NineDaysMinutesChart; set => base.TrendComponentTypes = value; }
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.StockInfo | TrendMenuItemsTypes.Indicator; set => base.TrendMenuItemsTypes = value; }

        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.KLines | CandleComponentTypes.Indicator | CandleComponentTypes.HotSpot; set => base.CandleComponentTypes = value; }
        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.StockInfo | CandleMenuItemsTypes.Indicator; set => base.CandleMenuItemsTypes = value; }
    }

    /// <summary>
    /// The only class here whose menus use Begin, KLine and End. It also adds OrderBook to the
    /// trend chart and ShuangRen to the candle chart.
    /// </summary>
    public class NewThreeBoardSubPageSpecial : NewThreeBoardSubPage
    {
        public NewThreeBoardSubPageSpecial(string Key) : base(Key)
        {
        }

        /// <summary>
        /// Like the two REITs pages, this has four trend components, but unlike them it keeps
        /// HotSpot on the candle chart.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.MinuteChart | TrendComponentTypes.MultiDayChart | TrendComponentTypes.NineDaysMinutesChart | TrendComponentTypes.OrderBook; set => base.TrendComponentTypes = value; }
        /// <summary>
        /// Begin and KLine appear in no other trend menu in this file.
        /// </summary>
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.StockInfo | TrendMenuItemsTypes.Begin | TrendMenuItemsTypes.KLine; set => base.TrendMenuItemsTypes = value; }

        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.KLines | CandleComponentTypes.Indicator | CandleComponentTypes.ShuangRen | CandleComponentTypes.HotSpot; set => base.CandleComponentTypes = value; }
        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.StockInfo | CandleMenuItemsTypes.Indicator | CandleMenuItemsTypes.End; set => base.CandleMenuItemsTypes = value; }
    }

    /// <summary>
    /// Level2REITsSubPageSpecial and REITsSubPageSpecial return the same four sets, so a change
    /// meant for both must be made in each.
    /// </summary>
    public class Level2REITsSubPageSpecial : Level2REITsSubPage
    {
        public Level2REITsSubPageSpecial(string Key) : base(Key)
        {
        }

        /// <summary>
        /// OrderBook is listed before NineDaysMinutesChart here, but because the values are
        /// combined with OR, the order has no effect on the result.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.MinuteChart | TrendComponentTypes.MultiDayChart | TrendComponentTypes.OrderBook | TrendComponentTypes.NineDaysMinutesChart; set => base.TrendComponentTypes = value; }
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.StockInfo | TrendMenuItemsTypes.Indicator | TrendMenuItemsTypes.RealTick; set => base.TrendMenuItemsTypes = value; }

        /// <summary>
        /// HotSpot is left out of this candle chart, while every other class in this file except
        /// REITsSubPageSpecial includes it.
        /// </summary>
        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.KLines | CandleComponentTypes.Indicator | CandleComponentTypes.ShuangRen; set => base.CandleComponentTypes = value; }
        /// <summary>
        /// This is the largest candle menu in the file, with five items: RealTick, RankBoard and
        /// More added to StockInfo and Indicator.
        /// </summary>
        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.StockInfo | CandleMenuItemsTypes.Indicator | CandleMenuItemsTypes.RealTick | CandleMenuItemsTypes.RankBoard | CandleMenuItemsTypes.More; set => base.CandleMenuItemsTypes = value; }
    }

    /// <summary>
    /// Matches Level2REITsSubPageSpecial flag for flag; only the base class differs.
    /// </summary>
    public class REITsSubPageSpecial : REITsSubPage
    {
        public REITsSubPageSpecial(string Key) : base(Key)
        {
        }

        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.MinuteChart | TrendComponentTypes.MultiDayChart | TrendComponentTypes.OrderBook | TrendComponentTypes.NineDaysMinutesChart; set => base.TrendComponentTypes = value; }
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.StockInfo | TrendMenuItemsTypes.Indicator | TrendMenuItemsTypes.RealTick; set => base.TrendMenuItemsTypes = value; }

        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.KLines | CandleComponentTypes.Indicator | CandleComponentTypes.ShuangRen; set => base.CandleComponentTypes = value; }
        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.StockInfo | CandleMenuItemsTypes.Indicator | CandleMenuItemsTypes.RealTick | CandleMenuItemsTypes.RankBoard | CandleMenuItemsTypes.More; set => base.CandleMenuItemsTypes = value; }
    }

    /// <summary>
    /// The only internal class among the six; the other five are public.
    /// </summary>
    internal class ChinaMarketStockSubPageSpecial : ChinaMarketStockSubPage
    {
        public ChinaMarketStockSubPageSpecial(string Key) : base(Key)
        {
        }

        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.MinuteChart | TrendComponentTypes.MultiDayChart | TrendComponentTypes.NineDaysMinutesChart; set => base.TrendComponentTypes = value; }
        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.KLines | CandleComponentTypes.Indicator | CandleComponentTypes.HotSpot; set => base.CandleComponentTypes = value; }

        /// <summary>
        /// The trend menu pairs StockInfo with Rise and More instead of Indicator.
        /// </summary>
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.StockInfo | TrendMenuItemsTypes.Rise | TrendMenuItemsTypes.More; set => base.TrendMenuItemsTypes = value; }
        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.StockInfo | CandleMenuItemsTypes.Indicator | CandleMenuItemsTypes.More; set => base.CandleMenuItemsTypes = value; }
    }

    /// <summary>
    /// Matches ChinaMarketStockSubPageSpecial except on the trend chart, which swaps
    /// NineDaysMinutesChart for OrderBook.
    /// </summary>
    public class Level2ChinaMarketStockSubPageSpecial : Level2ChinaMarketStockSubPage
    {
        /// <summary>
        /// Key is passed through unchanged, and the class keeps no state of its own.
        /// </summary>
        public Level2ChinaMarketStockSubPageSpecial(string Key) : base(Key)
        {
        }

        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.MinuteChart | TrendComponentTypes.MultiDayChart | TrendComponentTypes.OrderBook; set => base.TrendComponentTypes = value; }
        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.KLines | CandleComponentTypes.Indicator | CandleComponentTypes.HotSpot; set => base.CandleComponentTypes = value; }


        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.StockInfo | TrendMenuItemsTypes.Rise | TrendMenuItemsTypes.More; set => base.TrendMenuItemsTypes = value; }

        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.StockInfo | CandleMenuItemsTypes.Indicator | CandleMenuItemsTypes.More; set => base.CandleMenuItemsTypes = value; }
    }
}

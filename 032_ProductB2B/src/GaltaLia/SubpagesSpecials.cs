/*
 * Ten sub-page classes for the GaltaLia product each hand their key straight to the base
 * constructor and override four flag properties: trend components, candle components, trend menu
 * items and candle menu items. Every getter ORs that enum's DefaultType with one extra member and
 * returns this fixed value. Every setter forwards to the base property, so an assignment is stored
 * in the base but never changes what these getters report. Product picks among these classes by
 * quotation layout key in its ordinary and Level2 maps. Several pairs here carry identical flags,
 * so keeping them alike means editing both.
 */
using Weldalio.Sdk;
using Weldalio.Common;

namespace Product.B2B.GaltaLia
{
    /// <summary>
    /// Bond pages add ZhankeDetails to trend components, candle components and the trend menu, but
    /// add Trend to the candle menu. Level2BondsSubPageSpecial repeats these four values.
    /// </summary>
    public class BondsSubPageSpecial : BondsSubPage
    {
        /// <summary>
        /// The key is passed straight through, and no check is made here on null or empty keys.
        /// </summary>
        public BondsSubPageSpecial(string Key) : base(Key)
        {

        }
        /// <summary>
        /// For example, setting this property to DefaultType alone stores that value in the base,
        /// yet this getter still returns DefaultType | ZhankeDetails.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.DefaultType | TrendComponentTypes.ZhankeDetails; set => base.TrendComponentTypes = value; }
        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.DefaultType | CandleComponentTypes.ZhankeDetails; set => base.CandleComponentTypes = value; }
        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.DefaultType | CandleMenuItemsTypes.Trend; set => base.CandleMenuItemsTypes = value; }
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.DefaultType | TrendMenuItemsTypes.ZhankeDetails; set => base.TrendMenuItemsTypes = value; }
    }
    /// <summary>
    /// Product maps the Bonds key to this class only in its Level2 map.
    /// </summary>
    public class Level2BondsSubPageSpecial : Level2BondsSubPage
    {
        public Level2BondsSubPageSpecial(string Key) : base(Key)
        {

        }
        /// <summary>
        /// This follows the same pattern as the Bonds class: the setter writes to the base but
        /// cannot change what this getter returns.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.DefaultType | TrendComponentTypes.ZhankeDetails; set => base.TrendComponentTypes = value; }
        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.DefaultType | CandleComponentTypes.ZhankeDetails; set => base.CandleComponentTypes = value; }
        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.DefaultType | CandleMenuItemsTypes.Trend; set => base.CandleMenuItemsTypes = value; }
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.DefaultType | TrendMenuItemsTypes.ZhankeDetails; set => base.TrendMenuItemsTypes = value; }
    }

    /// <summary>
    /// Fund pages add FundDetails to all four properties, the same values as
    /// Level2FundSubPageSpecial.
    /// </summary>
    public class FundSubPageSpecial : FundSubPage
    {
        public FundSubPageSpecial(string Key) : base(Key)
        {

        }
        /// <summary>
        /// The result here is DefaultType | FundDetails, whatever value was last assigned.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.DefaultType | TrendComponentTypes.FundDetails; set => base.TrendComponentTypes = value; }
        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.DefaultType | CandleComponentTypes.FundDetails; set => base.CandleComponentTypes = value; }
        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.DefaultType | CandleMenuItemsTypes.FundDetails; set => base.CandleMenuItemsTypes = value; }
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.DefaultType | TrendMenuItemsTypes.FundDetails; set => base.TrendMenuItemsTypes = value; }
    }
    /// <summary>
    /// Product uses this class for the Fund key in its Level2 map.
    /// </summary>
    public class Level2FundSubPageSpecial : Level2FundSubPage
    {
        public Level2FundSubPageSpecial(string Key) : base(Key)
        {

        }
        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.DefaultType | TrendComponentTypes.FundDetails; set => base.TrendComponentTypes = value; }
        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.DefaultType | CandleComponentTypes.FundDetails; set => base.CandleComponentTypes = value; }
        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.DefaultType | CandleMenuItemsTypes.FundDetails; set => base.CandleMenuItemsTypes = value; }
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.DefaultType | TrendMenuItemsTypes.FundDetails; set => base.TrendMenuItemsTypes = value; }
    }
    /// <summary>
    /// Product's Level2 map sends the hongkong key here. The four values match
    /// HongkongSubPageSpecial and HsgtSubPageSpecial: KeLianGu for both trend properties and the
    /// candle menu, and HongkongDetails for candle components.
    /// </summary>
    public class HongkongSubPageL2Special : HongkongSubPageL2
    {
        public HongkongSubPageL2Special(string Key) : base(Key)
        {

        }
        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.DefaultType | TrendComponentTypes.KeLianGu; set => base.TrendComponentTypes = value; }
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.DefaultType | TrendMenuItemsTypes.KeLianGu; set => base.TrendMenuItemsTypes = value; }

        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.DefaultType | CandleComponentTypes.HongkongDetails; set => base.CandleComponentTypes = value; }
        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.DefaultType | CandleMenuItemsTypes.KeLianGu; set => base.CandleMenuItemsTypes = value; }
        
    }

    /// <summary>
    /// Product's ordinary map chooses this class for the hongkong key, and it carries the same
    /// flags as its Level2 twin.
    /// </summary>
    public class HongkongSubPageSpecial : HongkongSubPage
    {
        public HongkongSubPageSpecial(string Key) : base(Key)
        {

        }
        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.DefaultType | TrendComponentTypes.KeLianGu; set => base.TrendComponentTypes = value; }
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.DefaultType | TrendMenuItemsTypes.KeLianGu; set => base.TrendMenuItemsTypes = value; }

        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.DefaultType | CandleComponentTypes.HongkongDetails; set => base.CandleComponentTypes = value; }
        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.DefaultType | CandleMenuItemsTypes.KeLianGu; set => base.CandleMenuItemsTypes = value; }
    }
    /// <summary>
    /// Both Product maps use this class for the HSGT key, so ordinary and Level2 HSGT pages get the
    /// same flags.
    /// </summary>
    public class HsgtSubPageSpecial : HsgtSubPage
    {
        public HsgtSubPageSpecial(string Key) : base(Key)
        {

        }
        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.DefaultType | TrendComponentTypes.KeLianGu; set => base.TrendComponentTypes = value; }
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.DefaultType | TrendMenuItemsTypes.KeLianGu; set => base.TrendMenuItemsTypes = value; }

        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.DefaultType | CandleComponentTypes.HongkongDetails; set => base.CandleComponentTypes = value; }
        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.DefaultType | CandleMenuItemsTypes.KeLianGu; set => base.CandleMenuItemsTypes = value; }
    }
    /// <summary>
    /// Both Product maps send NewThreeBoard, NewThreeBoardIndex and NewThreeBoardT here, so a
    /// change to these flags reaches all six entries.
    /// </summary>
    public class NewThreeBoardSubPageSpecial : NewThreeBoardSubPage
    {
        public NewThreeBoardSubPageSpecial(string Key) : base(Key)
        {

        }
        /// <summary>
        /// Trend components and the trend menu add LimitGuess, candle components add
        /// GanggubianDetails, and the candle menu adds Kline.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.DefaultType | TrendComponentTypes.LimitGuess; set => base.TrendComponentTypes = value; }
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.DefaultType | TrendMenuItemsTypes.LimitGuess; set => base.TrendMenuItemsTypes = value; }
        
        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.DefaultType | CandleComponentTypes.GanggubianDetails; set => base.CandleComponentTypes = value; }
        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.DefaultType | CandleMenuItemsTypes.Kline; set => base.CandleMenuItemsTypes = value; }
    }
    /// <summary>
    /// REITs pages add ExceedWarn to trend components, Finance to the trend menu, HKValueRank to
    /// candle components and VerticalDividends to the candle menu. REITsSubPageSpecial repeats
    /// these values.
    /// </summary>
    public class Level2REITsSubPageSpecial : Level2REITsSubPage
    {
        public Level2REITsSubPageSpecial(string Key) : base(Key)
        {

        }
        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.DefaultType | TrendComponentTypes.ExceedWarn; set => base.TrendComponentTypes = value; }
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.DefaultType | TrendMenuItemsTypes.Finance; set => base.TrendMenuItemsTypes = value; }

        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.DefaultType | CandleComponentTypes.HKValueRank; set => base.CandleComponentTypes = value; }
        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.DefaultType | CandleMenuItemsTypes.VerticalDividends; set => base.CandleMenuItemsTypes = value; }
    }
    /// <summary>
    /// Product's ordinary map uses this class for the REITs key, paired with
    /// Level2REITsSubPageSpecial in the Level2 map.
    /// </summary>
    public class REITsSubPageSpecial : REITsSubPage
    {
        public REITsSubPageSpecial(string Key) : base(Key)
        {

        }
        /// <summary>
        /// This holds the same value as the Level2 REITs page, so the two REITs classes return the
        /// same trend components.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.DefaultType | TrendComponentTypes.ExceedWarn; set => base.TrendComponentTypes = value; }
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.DefaultType | TrendMenuItemsTypes.Finance; set => base.TrendMenuItemsTypes = value; }
        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.DefaultType | CandleComponentTypes.HKValueRank; set => base.CandleComponentTypes = value; }
        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.DefaultType | CandleMenuItemsTypes.VerticalDividends; set => base.CandleMenuItemsTypes = value; }
    }
}

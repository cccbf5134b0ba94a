using Weldalio.Core;
namespace Weldalio.Sdk
{
    /// <summary>
    /// Only static fields; the class holds no instance state and is never constructed here.
    /// </summary>
    public sealed class releated_securites
    {
        /// <summary>
        /// Fixed index securities; get_releated_market_security returns these instances, so callers
        /// compare against them with == rather than by reference.
        /// </summary>
        public static readonly Security sh_index = new Security(Market.Parse("USHI"), new Code("1A0001"));
        public static readonly Security hs300_index = new Security(Market.Parse("USZI"), new Code("399300"));
        public static readonly Security sz_index = new Security(Market.Parse("USZI"), new Code("399001"));
        public static readonly Security sz_small_market = new Security(Market.Parse("USZI"), new Code("399005"));
        public static readonly Security sz_cyb_market = new Security(Market.Parse("USZI"), new Code("399006"));       
        public static readonly Security usa_index = new Security(Market.Parse("UFII"), new Code("DJI"));
        public static readonly Security UsaIndexIXIC = new Security(Market.Parse("UFII"), new Code("IXIC"));
        public static readonly Security UsaIndexSpx = new Security(Market.Parse("UFII"), new Code("SPX"));
        public static readonly Security hongkong_index = new Security(Market.Parse("UHKI"), new Code("HSI"));
        public static readonly Security three_board_make_market_index = new Security(Market.Parse("USTI"), new Code("899002"));
        public static readonly Security uk_market_index = new Security(Market.Parse("UFII"), new Code("FTSE"));

    }
}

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
        public static readonly Security sh_index = new Security(new Market("USHI"), new Code("1A0001"));
        public static readonly Security hs300_index = new Security(new Market("USZI"), new Code("399300"));
        public static readonly Security sz_index = new Security(new Market("USZI"), new Code("399001"));
        public static readonly Security sz_small_market = new Security(new Market("USZI"), new Code("399005"));
        public static readonly Security sz_cyb_market = new Security(new Market("USZI"), new Code("399006"));       
        public static readonly Security usa_index = new Security(new Market("UFII"), new Code("DJI"));
        public static readonly Security UsaIndexIXIC = new Security(new Market("UFII"), new Code("IXIC"));
        public static readonly Security UsaIndexSpx = new Security(new Market("UFII"), new Code("SPX"));
        public static readonly Security hongkong_index = new Security(new Market("UHKI"), new Code("HSI"));
        public static readonly Security three_board_make_market_index = new Security(new Market("USTI"), new Code("899002"));

    }
}

namespace Weldalio.Sdk
{
    /// <summary>
    /// The big-trade warning switches the chart menus toggle and the analytics read: whether big
    /// trades are pushed and whether unusual big trades are shown. Both start off.
    /// </summary>
    public class BigTradeWaring_instance
    {
        public static readonly BigTradeWaring_instance instance = new BigTradeWaring_instance();

        public static BigTradeWaring_instance get_instance()
        {
            return instance;
        }

        public bool IsOpenBigTradePush { get; set; }

        public bool IsOpenUnusualBigTrade { get; set; }

        /// <summary>
        /// The web side's grant of the unusual big trades to users without Level-2 (063's big-trade chart function and
        /// menu item read it beside the Level-2 check). It stays off, so the Level-2 check decides.
        /// </summary>
        public bool IsWebOpenUnusualBigTrade { get; set; }

        /// <summary>The full-market big-trade push widget the chart grid's tools menu makes once and reuses.</summary>
        public Weldalio.Sdk.ModuleModel.Widget big_trade_waring { get; set; }

        /// <summary>Tells the big-trade push widget, once made, that the market changed (the main widget's market-change handler calls it).</summary>
        public void MarketChanged(string market)
        {
            big_trade_waring?.MarketChanged(market);
        }
    }
}

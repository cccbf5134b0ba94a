/*
 * A Level2 stock sub-page that supplies this assembly's Level2 edit page and fixes which chart
 * parts and menu items its trend and candle charts show.
 */
using Weldalio.Common;

namespace Product.B2B
{
    /// <summary>
    /// Level2行情
    /// </summary>
    public class Level2ChinaMarketStockSubPage : Weldalio.NanoApps.LegacyPages.Level2ChinaMarketStockSubPage
    {
        private Level2ChinaMarketCustomEditPage _editPage;
        protected override Weldalio.NanoApps.LegacyPages.Level2ChinaMarketCustomEditPage _level2ChinaMarketCustomEditPage
        {
            get
            {
                // The edit page is created once on first access, so every later read returns the
                // same instance.
                if (_editPage == null)
                {
                    _editPage = new Level2ChinaMarketCustomEditPage();
                }
                return _editPage;
            }
        }

        public Level2ChinaMarketStockSubPage(string Key) : base(Key) { }
        /// <summary>
        /// The getters return fixed flag sets; the setters forward to the base class, but what they
        /// store is never read back here.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes
        {
            get => TrendComponentTypes.ShowStockName | TrendComponentTypes.ShowScale | TrendComponentTypes.ShowVolume;
            set => base.TrendComponentTypes = value;
        }
        public override CandleComponentTypes CandleComponentTypes
        {
            get => CandleComponentTypes.ShowStockName | CandleComponentTypes.ShowScale | CandleComponentTypes.ShowVolume;
            set => base.CandleComponentTypes = value;
        }
        public override TrendMenuItemsTypes TrendMenuItemsTypes
        {
            get => TrendMenuItemsTypes.Volume | TrendMenuItemsTypes.Amount | TrendMenuItemsTypes.Ma | TrendMenuItemsTypes.AutoCycle;
            set => base.TrendMenuItemsTypes = value;
        }
        public override CandleMenuItemsTypes CandleMenuItemsTypes
        {
            get => CandleMenuItemsTypes.Volume | CandleMenuItemsTypes.Amount | CandleMenuItemsTypes.Skip;
            set => base.CandleMenuItemsTypes = value;
        }
    }
}

/*
 * A stock sub-page that plugs in this assembly's custom edit page and fixes which chart parts,
 * menu items and tools its trend and candle charts offer.
 */
using Weldalio.Common;
using Weldalio.Core.Interfaces;

namespace Product.B2B
{
    /// <summary>
    /// 行情->沪深股票
    /// </summary>
    public class ChinaMarketStockSubPage : Weldalio.NanoApps.LegacyPages.ChinaMarketStockSubPage
    {
        private ChinaMarketCustomEditPage _chinaMarketCustomEditPage;
        /// <summary>
        /// Created on first read and reused afterwards, so the base class always gets the same edit
        /// page instance.
        /// </summary>
        protected override Weldalio.NanoApps.LegacyPages.ChinaMarketCustomEditPage editPage => _chinaMarketCustomEditPage ?? (_chinaMarketCustomEditPage = new ChinaMarketCustomEditPage());
        public ChinaMarketStockSubPage(string Key) : base(Key) { }

        public override TrendComponentTypes TrendComponentTypes
        {
            // Each getter returns a fixed flag set and never reads base, so a value passed to the
            // setter reaches the base class but is not what this property reads back.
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
        public override TrendMenuToolTypes TrendMenuToolTypes
        {
            // Only this page overrides the trend tool set; the Level2 sub-page leaves it to its
            // base class.
            get => TrendMenuToolTypes.MasterslaveTrend | TrendMenuToolTypes.Decliningtrend | TrendMenuToolTypes.PanicIndex;
            set => base.TrendMenuToolTypes = value;
        }
    }
}

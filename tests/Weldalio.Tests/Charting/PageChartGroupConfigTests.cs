using System;
using System.Linq;
using Weldalio.Common;
using Weldalio.DataVisualization.Interface;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The chart pages' configuration (092 SubPageChartGroupConfig reading the embedded PageConfig.xml, which
    /// FuncComponentConfigManager hands to the component factory): every page the code asks has its entry (None asks nothing), each of known names.
    /// </summary>
    public class PageChartGroupConfigTests
    {
        [Fact]
        public void EveryPageHasItsComponentsAndMenuItems()
        {
            var config = new SubPageChartGroupConfig();

            foreach (TrendComponentTypes page in Enum.GetValues(typeof(TrendComponentTypes)).Cast<TrendComponentTypes>().Where(p => p.ToString() != "None"))
            {
                Assert.NotNull(config.GetTrendComponent(page));
            }
            foreach (CandleComponentTypes page in Enum.GetValues(typeof(CandleComponentTypes)).Cast<CandleComponentTypes>().Where(p => p.ToString() != "None"))
            {
                Assert.NotNull(config.GetCandleComponent(page));
            }
            foreach (TrendMenuItemsTypes page in Enum.GetValues(typeof(TrendMenuItemsTypes)).Cast<TrendMenuItemsTypes>().Where(p => p.ToString() != "None"))
            {
                Assert.NotNull(config.GetTrendMenuItems(page));
            }
            foreach (CandleMenuItemsTypes page in Enum.GetValues(typeof(CandleMenuItemsTypes)).Cast<CandleMenuItemsTypes>().Where(p => p.ToString() != "None"))
            {
                Assert.NotNull(config.GetCandleMenuItems(page));
            }
            foreach (TrendMenuToolTypes page in Enum.GetValues(typeof(TrendMenuToolTypes)).Cast<TrendMenuToolTypes>().Where(p => p.ToString() != "None"))
            {
                Assert.NotNull(config.GetTrendToolMenuItems(page));
            }
            foreach (CandleMenuToolTypes page in Enum.GetValues(typeof(CandleMenuToolTypes)).Cast<CandleMenuToolTypes>().Where(p => p.ToString() != "None"))
            {
                Assert.NotNull(config.GetCandleToolMenuItems(page));
            }

            Assert.True(config.GetTrendComponent(TrendComponentTypes.SHSZ).SequenceEqual(new[] { ComponentType.FLOAT_WINDOW, ComponentType.INDICATORTITLECOMPONENT, ComponentType.LAST_PRICE_TAG, ComponentType.STOCK_INFO,
                ComponentType.F10BOX, ComponentType.DANMAKU_CONTROL, ComponentType.POSITIONLINE, ComponentType.TRADELINE, ComponentType.QUICK_TRADE_FEATURE,
                ComponentType.LWPLINE, ComponentType.BTS_POINT, ComponentType.TREND_ORDER_LINE_COMPONENT, ComponentType.TREND_BIG_TRADE,
                ComponentType.DELEGATE_DETAIL_COMPONENT, ComponentType.COURIR_BOX, ComponentType.TREND_AI_TOP_BOTTOM, ComponentType.LIMIT_UP_DOWN_AND_NOTICE_MANAGEMENT }));
            Assert.True(config.GetTrendComponent(TrendComponentTypes.MiniTrendWithoutFloatWindow).SequenceEqual(new[] { ComponentType.IndicatorTitle }));
            Assert.True(config.GetCandleMenuItems(CandleMenuItemsTypes.SHSZ).SequenceEqual(new[] { IMenuItemsTypecs.ADD_BLOCK_SIMPLE, IMenuItemsTypecs.MENU_OVERLAP, IMenuItemsTypecs.ShowCap, IMenuItemsTypecs.KXYDMERIGE_ITEM,
                IMenuItemsTypecs.CANDLE_REPORT, IMenuItemsTypecs.STOCK_NOTES, IMenuItemsTypecs.STOCK_WARN_ITEM }));
            Assert.Contains(IMenuItemsTypecs.TrendPlayBack, config.GetTrendMenuItems(TrendMenuItemsTypes.SHSZ));
            Assert.DoesNotContain(IMenuItemsTypecs.TrendPlayBack, config.GetTrendMenuItems(TrendMenuItemsTypes.Mini));
        }
    }
}

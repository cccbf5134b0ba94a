/*
 * Turns the embedded page configuration into chart function components and menu controls through
 * one shared manager. Each getter maps its enum argument through SubPageChartGroupConfig to a list
 * of component or menu enum values, then hands that list and a chart family to ComponentsHelpers.
 * In most getters the None value returns an empty list before the configuration is read. Menu
 * getters take the already built chart functions, so components have to be obtained before their
 * menus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows.Controls;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Common
{
    /// <summary>
    /// 走势图 K线图 各种子图中使用了那些功能组件配置管理
    /// </summary>
    public class FuncComponentConfigManager
    {
        private static readonly object _lock = new object();

        private static FuncComponentConfigManager _manager = null;
        /// <summary>
        /// Created lazily with double-checked locking: the outer test skips the lock once the
        /// manager exists, and the inner test stops two threads that both passed the outer test
        /// from each creating a manager.
        /// </summary>
        public static FuncComponentConfigManager Instance
        {
            get
            {
                if (_manager == null)
                {
                    lock (_lock)
                    {
                        if (_manager == null)
                        {
                            _manager = new FuncComponentConfigManager();
                        }
                    }
                }

                return _manager;
            }
        }

        public FuncComponentConfigManager()
        {
            // The configuration is loaded here, so the embedded XML is read once for each manager
            // that is constructed.
            PageChartGroupConfig = new SubPageChartGroupConfig();
        }

        public SubPageChartGroupConfig PageChartGroupConfig { get; private set; }

        #region 获取全部Trend,Candle 功能组件
        public List<IChartFunction> GetTrendComponents(TrendComponentTypes type)
        {
            if (type == TrendComponentTypes.None)
                return new List<IChartFunction>();

            return ComponentsHelpers.GeneratorComponents(ChartFamily.Trend, PageChartGroupConfig.GetTrendComponent(type));
        }

        /// <summary>
        /// There is no None check here, so the type is always looked up in the configuration.
        /// </summary>
        public List<IChartFunction> GetSuperTrendComponents(TrendComponentTypes type)
        {
            return ComponentsHelpers.GeneratorComponents(ChartFamily.SuperTrend, PageChartGroupConfig.GetTrendComponent(type));
        }
        public List<IChartFunction> GetCandleComponents(CandleComponentTypes type)
        {
            if (type == CandleComponentTypes.None)
                return new List<IChartFunction>();

            return ComponentsHelpers.GeneratorComponents(ChartFamily.Candle, PageChartGroupConfig.GetCandleComponent(type));
        }


        /// <summary>
        /// The configuration returns a new list on each call, so EnsureTradeMarkMenuItem can insert
        /// into it without changing the stored configuration.
        /// </summary>
        public List<Control> GetTrendMenuItems(TrendMenuItemsTypes type, List<IChartFunction> chartFunctions)
        {
            if (type == TrendMenuItemsTypes.None)
                return new List<Control>();

            var menuItems = PageChartGroupConfig.GetTrendMenuItems(type);

            EnsureTradeMarkMenuItem(menuItems, chartFunctions);

            return ComponentsHelpers.GeneratorMenuItems(ChartFamily.Trend, menuItems, chartFunctions);
        }


        public List<Control> GetCandleMenuItems(CandleMenuItemsTypes type, List<IChartFunction> chartFunctions)
        {
            if (type == CandleMenuItemsTypes.None)
                return new List<Control>();

            var menuItems = PageChartGroupConfig.GetCandleMenuItems(type);

            EnsureTradeMarkMenuItem(menuItems, chartFunctions);

            return ComponentsHelpers.GeneratorMenuItems(ChartFamily.Candle, menuItems, chartFunctions);
        }

        /// <summary>
        /// Adds TradeMark only when some function has componentType TradeMark and the list holds
        /// neither TradeMark nor TradeMarkClose. The entry goes right after the first SaleStrength
        /// or Hongtou, or at the front if neither is present: for [A, SaleStrength, B] FindIndex
        /// returns 1, so TradeMark is inserted at 2, giving [A, SaleStrength, TradeMark, B].
        /// </summary>
        static void EnsureTradeMarkMenuItem(List<IMenuItemsTypecs> menuItems, List<IChartFunction> chartFunctions)
        {
            var enabled = chartFunctions.Any(function => function.componentType == ComponentType.TradeMark) &&
                !menuItems.Contains(IMenuItemsTypecs.TradeMark) && !menuItems.Contains(IMenuItemsTypecs.TradeMarkClose);

            if (!enabled)
                return;

            var insertIndex = menuItems.FindIndex(item => item == IMenuItemsTypecs.SaleStrength || item == IMenuItemsTypecs.Hongtou);

            menuItems.Insert(insertIndex >= 0 ? insertIndex + 1 : 0, IMenuItemsTypecs.TradeMark);
        }

        /// <summary>
        /// Tool items skip the TradeMark step and go straight from the configured list to controls.
        /// </summary>
        public List<Control> GetTrendToolsItems(TrendMenuToolTypes type, List<IChartFunction> chartFunctions, bool isTool)
        {
            if (type == TrendMenuToolTypes.None)
                return new List<Control>();

            return ComponentsHelpers.GeneratorMenuItems(ChartFamily.Trend, PageChartGroupConfig.GetTrendToolMenuItems(type), chartFunctions);
        }


        public List<Control> GetCandleToolsItems(CandleMenuToolTypes type, List<IChartFunction> chartFunctions, bool isTool)
        {
            if (type == CandleMenuToolTypes.None)
                return new List<Control>();

            return ComponentsHelpers.GeneratorMenuItems(ChartFamily.Trend, PageChartGroupConfig.GetCandleToolMenuItems(type), chartFunctions);
        }
        #endregion





    }
}

using Weldalio.DataVisualization.Interface;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Weldalio.Common
{
    /// <summary>
    /// The component lists and context-menu items of ChartGroupFactory that read the embedded page configuration
    /// through FuncComponentConfigManager; moved from ChartGroupFactory.cs, as they stood, so that the indicator
    /// presets build while FuncComponentConfigManager waits on its components.
    /// </summary>
    public partial class ChartGroupFactory
    {
        /// <summary>
        /// Mini版走势图功能组件
        /// </summary>
        public List<IChartFunction> MiniTrendComponents
        {
            // Each read builds a new component list from the configuration instead of returning a
            // cached one.
            get { return FuncComponentConfigManager.Instance.GetTrendComponents(TrendComponentTypes.MiniTrendWithoutTool); }
        }


        /// <summary>
        /// Mini版K线图功能组件
        /// </summary>
        public List<IChartFunction> MiniCandleComponents
        {
            get { return FuncComponentConfigManager.Instance.GetCandleComponents(CandleComponentTypes.MiniCandleWithoutTool); }
        }

        /// <summary>
        /// Mini版走势图功能组件(去除浮窗)
        /// </summary>
        public List<IChartFunction> MiniTrendComponentsWithoutFloatWindow
        {
            get { return FuncComponentConfigManager.Instance.GetTrendComponents(TrendComponentTypes.MiniTrendWithoutFloatWindow); }
        }


        /// <summary>
        /// Mini版K线图 功能组件(去除浮窗)
        /// </summary>
        public List<IChartFunction> MiniCandleComponentsWithoutFloatWindow
        {
            get { return FuncComponentConfigManager.Instance.GetCandleComponents(CandleComponentTypes.MiniCandleWithoutFloatWindow); }
        }

        /// <summary>
        /// Mini版 走势图 右键菜单项
        /// </summary>
        /// <returns></returns>
        public List<Control> MiniTrendMunuItems(List<IChartFunction> list)
        {
            return FuncComponentConfigManager.Instance.GetTrendMenuItems(TrendMenuItemsTypes.MiniTrend, list);
        }


        /// <summary>
        /// Mini版 K线图 右键菜单项
        /// </summary>
        /// <returns></returns>
        public List<Control> MiniCandleMunuItems(List<IChartFunction> list)
        {
            return FuncComponentConfigManager.Instance.GetCandleMenuItems(CandleMenuItemsTypes.MiniCandle, list);
        }




    }
}

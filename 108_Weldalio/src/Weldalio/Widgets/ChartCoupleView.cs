/*
 * One cell of the multi-stock comparison view. It is a bordered two-column grid with a chart group
 * widget on the left and, on the right, a dock holding two plugin panels that appear only when the
 * watch-tool flag is on and the security's market passes IsOneOfSHSZ. Setting CurPeriod is what
 * first creates ChartGroup, so it has to run before Security, the indicator setters or a mouse
 * click reach the chart. Security and IsShowWatchTools each push the current security down and
 * then re-decide whether the right column is shown. Mouse presses make this cell the current one
 * in the shared CompareManager and can switch on linked cross lines across cells.
 */
using Weldalio.Api.Quotes;
using Weldalio.Common;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 每个股票组合gridview
    /// </summary>
    public class ChartCoupleView : Border, IChartGroupDataViewModel, ISecuritySettable
    {
        #region 声明变量
        /// <summary>
        /// Built in the constructor with a 3:1 pair of star columns and an auto/star pair of rows.
        /// ShowWatchTool and HideWatchTool resize only column 1.
        /// </summary>
        private readonly Grid grid;
        /// <summary>
        /// 48、49两个插件面板
        /// </summary>
        private readonly DockPanel RightDock;

        private Period _CurPeriod;
        private bool _IsShowWatchTools;
        private bool _IsLinkageCrossLine;

        /// <summary>
        /// Stays null until CurPeriod is first assigned. Any member that dereferences it before
        /// then throws.
        /// </summary>
        public Widget ChartGroup;
        /// <summary>
        /// 买卖五档panel
        /// </summary>
        private Widget maimaiwudang, chengjiaomingxi;
        #endregion

        #region 实现接口
        /// <summary>
        /// The backing _security starts as Security.BadSecurity, so the getter has a value to test
        /// before any real security arrives.
        /// </summary>
        public Security Security
        {
            get => _security;
            set
            {
                // Bad or unchanged values leave the chart and panels untouched, so reassigning the
                // same security does no work.
                if (Security.IsNullOrBad(value) || _security.Equals(value))
                {
                    return;
                }
                // ID:62837  当141对比界面设置沪深混合的分笔图表组时，down不显示扩展信息
                Security newSecurity = value;
                if (_security.Market.IsOneOfSHSZ() && !(newSecurity.Market.IsOneOfSHSZ()))
                {
                    _security = value;
                }
                else if (!(_security.Market.IsOneOfSHSZ()) && newSecurity.Market.IsOneOfSHSZ())
                {
                    _security = value;
                }
                else
                {
                    _security = value;
                }




                // Both period cases hand the security to the chart group, which must already exist
                // through CurPeriod.
                if (CurPeriod.Equals(Periods.trend))
                {
                    ChartGroup.As<ISecuritySettable>().Security = Security;
                }
                else
                {
                    ChartGroup.As<ISecuritySettable>().Security = Security;
                }
                // Follows the same rule as IsShowWatchTools. For example, moving this cell from a
                // market that passes IsOneOfSHSZ to one that doesn't collapses the right column,
                // even with the flag on.
                if (IsShowWatchTools && Security.Market.IsOneOfSHSZ())
                {
                    ShowWatchTool();
                }
                else
                {
                    HideWatchTool();
                }
            }
        }

        /// <summary>
        /// Each assignment re-sends the security, both indicator lists and the period to the chart
        /// group, not only the first one.
        /// </summary>
        public Period CurPeriod
        {
            get { return _CurPeriod; }

            set
            {
                _CurPeriod = value;
                // The chart group is created lazily here, once, and placed in the grid. Later
                // period changes reuse it.
                if (ChartGroup is null)
                {
                    ChartGroup = Helpers.MakeChartNumber01(Sdk.ChartGroupBarTypes.DEAL);
                    ChartGroup.PreviewMouseLeftButtonDown += (s, e) =>
                    {
                        // A double click in trend period with a valid security goes to
                        // MouseDoubleClickAction, with the position taken relative to the chart
                        // group. A true result stops further handling of the click.
                        if (e.ClickCount >= 2)
                        {
                            if (!Security.IsNullOrBad(Security) && CurPeriod == Periods.trend)
                            {
                                e.Handled = MouseDoubleClickAction(e.GetPosition(s as Widget));
                            }
                        }
                    };
                    grid.AddChild(ChartGroup, 0, 1);
                }

                ChartGroup.As<ISecuritySettable>().Security = Security;
                // ToList gives the chart group its own list built from CompareManager's current
                // sets at this moment.
                ChartGroup.As<IIndicatorSettable>().MiniTrendIndicator = CompareManager.Instance.TrendHasSetUpIndicator.ToList();
                ChartGroup.As<IIndicatorSettable>().MiniCandleIndicator = CompareManager.Instance.CandleHasSetUpIndicator.ToList();

                // The period is set last, after the security and indicator lists are already in
                // place.
                ChartGroup.As<IPeriodSettable>().module_period = value;

            }
        }
        #endregion

        #region 自定义属性
        /// <summary>
        /// Turning the flag on creates both plugin panels on first use. Each call then decides
        /// visibility from the current security's market; turning it off always hides them.
        /// </summary>
        public bool IsShowWatchTools
        {
            get => _IsShowWatchTools;
            set
            {
                _IsShowWatchTools = value;
                if (value)
                {
                    // Both panels are created together, so checking that both are null means this
                    // block runs at most once per cell.
                    if (maimaiwudang is null && chengjiaomingxi is null)
                    {
                        maimaiwudang = PluginInfoFactory.CreatePlugin("NewBidAskBoardMT").AsWidget();
                        maimaiwudang.As<IMultiStockController>().IsMultiStock = true;
                        maimaiwudang.As<ISetFields>().SetFields("");
                        RightDock.AddChild(maimaiwudang, Dock.Top);
                        maimaiwudang.SetBorderBrushKey(BrushKeys.L2);
                        maimaiwudang.As<ISecuritySettable>().Security = Security;
                        maimaiwudang.As<IMultiStockController>().ControlPanelVisible();

                        maimaiwudang.BorderThickness = new Thickness(1, 0, 0, 1);
                        maimaiwudang.SetBorderBrushKey(BrushKeys.L2);

                        chengjiaomingxi = PluginInfoFactory.CreatePlugin("TradingHistoryMT").AsWidget();

                        chengjiaomingxi.BorderThickness = new Thickness(1, 0, 0, 0);
                        chengjiaomingxi.SetBorderBrushKey(BrushKeys.L2);

                        chengjiaomingxi.As<ISecuritySettable>().Security = Security;
                        // The trade-history panel starts collapsed. Visibility is settled right
                        // after by ShowWatchTool or HideWatchTool.
                        chengjiaomingxi.Visibility = Visibility.Collapsed;
                        RightDock.AddChild(chengjiaomingxi, Dock.Top);
                    }

                    if (_IsShowWatchTools && Security.Market.IsOneOfSHSZ())
                    {
                        ShowWatchTool();
                    }
                    else
                    {
                        HideWatchTool();
                    }
                }
                else
                {
                    HideWatchTool();
                }



            }
        }
        /// <summary>
        /// 隐藏监控面板
        /// </summary>
        private void HideWatchTool()
        {
            // MinWidth must drop to 0 as well, since ShowWatchTool sets it to 200 and would
            // otherwise hold the column open.
            grid.ColumnDefinitions[1].MinWidth = 0;
            grid.ColumnDefinitions[1].Width = new GridLength(0);
            RightDock.Visibility = Visibility.Collapsed;
            // The panels exist only after IsShowWatchTools has once been true, so before that only
            // the dock is collapsed.
            if (chengjiaomingxi is not null && maimaiwudang is not null)
            {
                chengjiaomingxi.Visibility = Visibility.Collapsed;
                maimaiwudang.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 显示监控面板
        /// </summary>
        private void ShowWatchTool()
        {
            // Column 1 takes one star against column 0's three, bounded by this 200 minimum and
            // the constructor's 400 maximum. For example, a 1200 px cell gives 1200/4 = 300 px to
            // the panels.
            grid.ColumnDefinitions[1].MinWidth = 200;
            grid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
            RightDock.Visibility = Visibility.Visible;
            if (chengjiaomingxi is not null && maimaiwudang is not null)
            {
                chengjiaomingxi.Visibility = Visibility.Visible;
                maimaiwudang.Visibility = Visibility.Visible;
                // The panels are re-sent the current security because Security may have changed
                // while they were hidden.
                chengjiaomingxi.As<ISecuritySettable>().Security = Security;
                maimaiwudang.As<ISecuritySettable>().Security = Security;
                maimaiwudang.As<IMultiStockController>().ControlPanelVisible();
            }
        }


        public bool IsLinkageCrossLine
        {
            // Reports false for any market that fails IsOneOfSHSZ, whatever flag was stored.
            get => Security.Market.IsOneOfSHSZ() && _IsLinkageCrossLine;
            set
            {
                if (_IsLinkageCrossLine == value)
                {
                    return;
                }
                _IsLinkageCrossLine = value;
                // The flag reaches the chart's menu only if the chart group already exists.
                // Unchanged values return early above.
                if (ChartGroup is not null)
                {
                    ChartGroup.Child.As<IChartGroupGetable>().CurrentChartGroup.menu_is_show_cross_line = _IsLinkageCrossLine;
                }
            }
        }
        /// <summary>
        /// Id:57467
        /// 是否显示悬浮窗口
        /// </summary>
        public bool IsShowFloatWindow { get; set; }

        private HashSet<string> _TrendHasSetUpIndicator = new HashSet<string>();
        /// <summary>
        /// Acts only in trend period. Each trend indicator key known to ChartGroupFactory is shown
        /// if it is in the new set and removed otherwise. Keys in the set that the factory doesn't
        /// list are ignored.
        /// </summary>
        public HashSet<string> TrendHasSetUpIndicator
        {
            get => _TrendHasSetUpIndicator;
            set
            {
                _TrendHasSetUpIndicator = value;
                if (CurPeriod.Equals(Periods.trend))
                {
                    foreach (string key in ChartGroupFactory.GetIntance().Trendindicators)
                    {
                        if (!value.Contains(key))
                        {
                            ChartGroup.Child.As<IChartGroupGetable>().CurrentChartGroup.RemoveChart(key, key, false);
                        }
                        else
                        {
                            ChartGroup.Child.As<IChartGroupGetable>().CurrentChartGroup.ShowChart(key, key, false);
                        }
                    }
                }
            }

        }

        private HashSet<string> _CandleHasSetUpIndicator = new HashSet<string>();
        /// <summary>
        /// Runs in any period. Each candle indicator key is shown or removed depending on whether
        /// the new set contains it.
        /// </summary>
        public HashSet<string> CandleHasSetUpIndicator
        {
            get => _CandleHasSetUpIndicator;
            set
            {
                _CandleHasSetUpIndicator = value;
                var HasSetUpMainInd = value;
                var IndexNotSetUp = ChartGroupFactory.GetIntance().Candleindicators;
                foreach (string key in IndexNotSetUp)
                {
                    if (!HasSetUpMainInd.Contains(key))
                    {
                        // Keys that have an entry in DicKeyToMainPackName are passed with that
                        // pack name and true. Other keys are passed as their own pack name with
                        // false.
                        if (system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(key, out string mainPackName))
                        {
                            ChartGroup.Child.As<IChartGroupGetable>().CurrentChartGroup.RemoveChart(key, mainPackName, true);
                        }
                        else
                        {
                            ChartGroup.Child.As<IChartGroupGetable>().CurrentChartGroup.RemoveChart(key, key, false);
                        }
                    }
                    else
                    {
                        if (system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(key, out string mainPackName))
                        {
                            ChartGroup.Child.As<IChartGroupGetable>().CurrentChartGroup.ShowChart(key, mainPackName, true);
                        }
                        else
                        {
                            ChartGroup.Child.As<IChartGroupGetable>().CurrentChartGroup.ShowChart(key, key, false);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 证券组合图表
        /// </summary>
        public Security _security { get; set; } = Security.BadSecurity;
        #endregion

        #region 构造函数
        public ChartCoupleView()
        {
            grid = new();
            RightDock = new();
            ModuleBlock moduleBlock = new();
            this.SetBorderBrushKey(BrushKeys.L2);
            BorderThickness = new Thickness(1);
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), MaxWidth = 400 });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The auto-height top row holds the module block; the star row below holds the chart
            // group.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100, GridUnitType.Star) });
          
            grid.AddChild(RightDock, 1, 1, 0, 2);
            grid.AddChild(moduleBlock, 0, 0);
            // PreviewMouseDown tunnels, so the cell is selected even when the chart inside handles
            // the press. MouseDown bubbles and fires only if nothing handled it first.
            PreviewMouseDown += ChartCoupleView_PreviewMouseDown;
            MouseDown += ChartMouseDown;
            Child = grid;
        }
        #endregion
        /// <summary>
        /// 点击转移光标
        /// </summary>
        private void ChartCoupleView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            
            // Only one cell is highlighted at a time: the previously current cell goes back to L2
            // and this one becomes L4.
            var oldChartCoupleView = CompareManager.Instance.CurMouseOverGroupView;
            if (oldChartCoupleView is not null)
            {
                oldChartCoupleView.SetBorderBrushKey(BrushKeys.L2);
            }
            CompareManager.Instance.CurMouseOverGroupView = this;
            this.SetBorderBrushKey(BrushKeys.L4);
            //只修改最底层交易图表的当前证券，上层图表的当前证券会被覆盖
            Helpers._Security = Security;
        }

        /// <summary>
        /// Set by the owning widget and invoked from the chart group's double-click handler. A true
        /// return marks the click as handled.
        /// </summary>
        public Func<Point, bool> MouseDoubleClickAction { get; set; }

        #region 全局联动关联线
        /// <summary>
        /// 点击分时图开启全局联通联动画线，被联动模块出现十字架
        /// ID:57108 3.2.2 - 【量价指数热度条】联动十字光标存在异常
        /// </summary>
        private void ChartMouseDown(object sender, MouseButtonEventArgs e)
        {
            // ChartGroup为 TrendAveragepriceAndVolumeTogether
            // ChartGroup的Child为 [分时 分时图]
            if (ChartGroup.IsMouseOver)
            {
                // Linked cross lines start only when this cell's linkage flag is on (which also
                // needs an IsOneOfSHSZ market) and the press lands inside the plot range. Nothing
                // here sets the shared flag back to false.
                if (IsLinkageCrossLine)
                {
                    var con = ChartGroup.Child.As<IChartGroupForMultiChart>().IsOutPlotRange();
                    if (!(con))
                    {
                        CompareManager.Instance.IsLinkageCrossLine = true;
                    }
                }
            }
        }
        #endregion

    }
}

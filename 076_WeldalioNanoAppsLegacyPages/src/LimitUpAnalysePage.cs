/*
 * Builds a limit-up analysis page from a two-row grid: a slim title bar with a screenshot button,
 * a market selector and a trade-date widget, above a review component that fills the rest. The
 * constructor builds the title bar through MakeTitlePanel, which creates the calendar and selector
 * fields, so the constructor's later visibility changes depend on that call happening first.
 * SetRightTopWidget stores a host widget, then puts a minute-K mini chart and a single-stock
 * analysis widget into it. Clicking the screenshot button saves an image of the whole grid and
 * sends a click statistic.
 */
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// 涨停分析Page
    /// </summary>
    public class LimitUpAnalysePage : UserControl
    {
        /// <summary>
        /// 涨停复盘组件
        /// </summary>
        private ReviewLimitUp _gridReview = new();

        /// <summary>
        /// Root content of the page; it holds the title bar in row 0 and the review component in
        /// row 1.
        /// </summary>
        private Grid _gridMain = new() { VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch };

        /// <summary>
        /// 右上角Widget
        /// </summary>
        public Weldalio.Sdk.ModuleModel.Widget RightTopWidget;
        /// <summary>
        /// Null until MakeTitlePanel assigns it, so it must not be touched before that call.
        /// </summary>
        private Weldalio.Sdk.ModuleModel.Widget tradeDayCalendar;
        private MarketSelection marketSelection;

        private readonly Label Screenshot = new()
        {
            Content = new WeldalioIcon("DrawingGroup.PrintScreen"),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };

        /// <summary>
        /// 实例化LimitUpAnalysePage
        /// </summary>
        public LimitUpAnalysePage()
        {
            // Row 0 is a fixed 25-pixel title bar, and row 1 takes all remaining height for the
            // review component.
            this._gridMain.AddRows(new GridLength(25, GridUnitType.Pixel), new GridLength(1, GridUnitType.Star));

            this._gridReview.Visibility = Visibility.Visible;
            this.Screenshot.Visibility = Visibility.Collapsed;
            var title = this.MakeTitlePanel();

            Grid.SetRow(this._gridReview, 1);
            Grid.SetRow(title, 0);
            this._gridMain.Children.Add(title);
            this._gridMain.Children.Add(this._gridReview);

            Content = _gridMain;

            // 默认显示涨停模块
            this._gridReview.Visibility = Visibility.Visible;
            // This works only because MakeTitlePanel has already created the calendar; without
            // that call it would throw a null reference.
            this.tradeDayCalendar.Visibility = Visibility.Collapsed;
            // MakeTitlePanel collapses the button, so setting it visible here is the state that
            // takes effect.
            this.Screenshot.Visibility = Visibility.Visible; //方案三涨停复盘显示一键截图
        }

        /// <summary>
        /// 创建聚焦涨停右上角K线Widget
        /// </summary>
        public Weldalio.Sdk.ModuleModel.Widget SetTrendChart(Weldalio.Sdk.ModuleModel.Widget widget)
        {
            // Widgets lacking either interface are returned unchanged, and a null widget fails
            // both checks and comes back as null.
            if (widget is IChartGuidSettable chartIWidget)
            {
                chartIWidget.ChartPointsTag = Helpers.GetChartGuid(ChartPostions.TopRight, true);
            }
            if (widget is IChangeTrendCanldeSettable changeIWidget)
            {
                changeIWidget.CurrentChartTypes = ChartGroupBarTypes.MinuteK;
            }

            return widget;
        }

        /// <summary>
        /// 创建标题栏
        /// </summary>
        public DockPanel MakeTitlePanel()
        {
            // Sends a display statistic each time the title panel is built.
            WeldalioBratenor.Current.SendShow(25380, "自选", "涨停分析", "涨停聚焦");

            var panel = new DockPanel { LastChildFill = false };
            panel.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);
            panel.SetBackgroundKey(BrushKeys.F3);

            this.Screenshot.ToolTip = "一键截图";
            this.Screenshot.Visibility = Visibility.Collapsed; //方案三涨停复盘显示一键截图
            this.Screenshot.Margin = new Thickness(10, 3, 10, 3); //上下3修改，兼容旧版本标题栏
            this.Screenshot.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.PrintScreen);

            this.marketSelection = new MarketSelection();
            this.tradeDayCalendar = ModuleHost.CreateWidget(WidgetKeys.TradeDateWidget);

            // With LastChildFill off, right-docked children line up from the right edge in add
            // order, so the screenshot button ends up outermost.
            panel.AddChild(this.Screenshot, Dock.Right);
            panel.AddChild(this.marketSelection, Dock.Right);
            panel.AddChild(tradeDayCalendar, Dock.Right);

            return panel;
        }

        private void PrintScreen(object sender, RoutedEventArgs e)
        {
            // The capture target is the root grid, so both the title bar and the review area
            // appear. The date-only file name means captures taken on the same day share a name.
            WindowHelpers.PrintScreen("涨停复盘_" + DateTime.Now.ToString("yyyy-MM-dd") + ".png", this._gridMain);
            //点击统计
            WeldalioBratenor.Current.SendActionNew(25165, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "自选", "涨停分析", "涨停复盘.一键截图");
        }

        /// <summary>添加右上角Widget。
        /// </summary>
        /// <param name="widget">右上角Widget</param>
        /// <param name="widgetKey">唯一标识</param>
        internal Weldalio.Sdk.ModuleModel.Widget AddRightTopWidget(string widgetKey, Weldalio.Sdk.ModuleModel.Widget widget)
        {
            // Returns null when no host is set or the host is not a LimitUpRightTopWidget.
            return (this.RightTopWidget as LimitUpRightTopWidget)?.AddWidgets(widgetKey, widget);
        }
        /// <summary> 设置右上角显示
        /// </summary>
        /// <param name="widgetKey">widget唯一标识</param>
        internal void SetRightTopWidgetShow(string widgetKey)
        {
            (this.RightTopWidget as LimitUpRightTopWidget)?.SetShowWidget(widgetKey);
        }
        /// <summary>
        /// 设置右上角Widget
        /// </summary>
        /// <param name="rightTopUserControl">右上角Widget</param>
        internal void SetRightTopWidget(Weldalio.Sdk.ModuleModel.Widget rightTopUserControl)
        {
            // Must be assigned first, because the add and show helpers below read this field.
            this.RightTopWidget = rightTopUserControl;

            //MiniChartGroup Plugin
            var miniChartWidget = this.AddRightTopWidget("MiniChartGroupMT", PluginInfoFactory.CreatePlugin("MiniChartGroupMT").AsWidget());

            // If the host could not accept the plugin, this receives null and simply passes it
            // through.
            this.SetTrendChart(miniChartWidget);

            //个股分析
            this.AddRightTopWidget(WidgetKeys.SingleStockAnalysis, ModuleHost.CreateWidget(WidgetKeys.SingleStockAnalysis));
            // Both keys are shown in turn, and the mini chart is set last.
            this.SetRightTopWidgetShow(WidgetKeys.SingleStockAnalysis);
            this.SetRightTopWidgetShow("MiniChartGroupMT");
        }
    }
}

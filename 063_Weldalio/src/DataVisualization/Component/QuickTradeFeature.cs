/*
 * Draws a small add-order icon at the right edge of a trend chart's plot area, level with the
 * cross line or the mouse, and opens a trading context menu when the icon is clicked. The host
 * forwards events to OnNotifyCustomizedEvent, which stores the current security, attaches the
 * visual the first time the chart becomes visible, and redraws the icon on mouse, theme, range and
 * cross-time events. PlotIcon rebuilds the single reused SvgParameter on every call, and
 * IsMouseInIcon hit-tests against whatever PlotIcon last added, so hover and click detection
 * follow the most recent draw. Opening the menu captures the price under the cross line as text,
 * and each item passes that price, or one derived from the position's cost, to trade_commands and
 * sends a tracking action.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.TradeData;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;

namespace Weldalio.DataVisualization.Component
{
    public class QuickTradeFeature : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.QuickTrade;
        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public ChartFamily chartFamily { get; set; }
        public bool IsNeedReverseNotify { get; set; } = true;
        public bool IsTrend => chartFamily == ChartFamily.Trend;

        /// <summary>
        /// The icon is enabled only on trend charts of Shanghai/Shenzhen A shares, bonds other than
        /// USTD, funds, or USTM. Every draw and click path checks this first.
        /// </summary>
        public bool IsEnabled => (_security.Market.IsOneOfShanghaiShenzhenStockA()
            || (_security.Market.IsOneofBonds() && !_security.Market.Equals(Markets.USTD))
            || _security.Market.IsOneOfFund()
            || _security.Market.IsOneOf(Markets.USTM)
            ) && IsTrend;

        /// <summary>
        /// Condition-order items are left out for securities that SecurityToBlock classifies as
        /// Beijing A shares.
        /// </summary>
        public bool IsConditionOrderMenu => !SecurityToBlock.instance.IsBeiJingA(_security);

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return null;
        }

        /// <summary>
        /// Starts as BadSecurity until a SecurityChanged event arrives. IsEnabled reads its Market.
        /// </summary>
        Security _security { get; set; } = Security.BadSecurity;
        /// <summary>
        /// One visual and one parameter are reused for the component's lifetime. The parameter is
        /// removed and re-added on each plot instead of being recreated.
        /// </summary>
        SvgVisual _svgVisual = new SvgVisual();
        SvgParameter _svgParameter = new SvgParameter();

        /// <summary>
        /// Makes InitVisual run its setup only once, however many times visibility turns on.
        /// </summary>
        bool _bInited;

        /// <summary>
        /// Events the host should forward here. Only some of them have a case in
        /// OnNotifyCustomizedEvent, and the rest fall through with no effect.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.SecurityChanged,
            EventType.MouseMove,
            EventType.Scroll,
            EventType.IsVisibleChanged,
            EventType.ChartChanged,
            EventType.KLineColorSettingChanged,
            EventType.KLinePriceNumericalTagChanged,
            EventType.KLinePriceValueOnYAxisChanged,
            EventType.KLinePriceNewHighLowLineChanged,
            EventType.MouseDown,
            EventType.MouseLeave,
            EventType.MouseWheel,
            EventType.DraggingChanged,
            EventType.RangeChanged,
            EventType.ThemeChanged,
            EventType.KLineRangeChanged,
            EventType.TrendCrossTimeChanged
        };

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            switch (type)
            {
                case EventType.ThemeChanged:
                    PlotIcon();
                    break;
                case EventType.KLineRangeChanged:
                    // A K-line range change draws the icon even when the cross line is hidden,
                    // through forceShow.
                    PlotIcon(true);
                    break;
                case EventType.MouseDown:
                    // The hit-test uses the rectangle from the previous PlotIcon, so a click only
                    // counts where the icon was last drawn. Marking the event Handled stops the
                    // chart from also acting on the click.
                    if (IsMouseInIcon() && IsEnabled)
                    {
                        ShowTradeContextMenu();
                        (e as MouseButtonEventArgs).Handled = true;

                        string strChartFamily = IsTrend ? "分时" : "K线";
                        int bratenorId = IsTrend ? 24987 : 24988;
                        WeldalioBratenor.Current.SendActionNew(bratenorId, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", strChartFamily, "添加菜单" });
                    }
                    // Redraws after every mouse-down, whether or not it hit the icon, so the hover
                    // image stays current.
                    PlotIcon();
                    break;
                case EventType.MouseWheel:
                case EventType.MouseMove:
                    PlotIcon();
                    break;

                case EventType.IsVisibleChanged:
                    // Only becoming visible triggers setup. Becoming hidden does nothing here.
                    bool isVisible = (e as IsVisibleChangedArgs).IsVisible;
                    if (isVisible)
                    {
                        InitVisual();
                    }
                    break;
                case EventType.SecurityChanged:
                    // Only stores the new security. The icon changes on the next event that calls
                    // PlotIcon.
                    _security = (e as SecurityChangedArgs).NewSecurity;
                    break;

                case EventType.TrendCrossTimeChanged:
                    OnCrossTimeChanged(e);
                    break;
            }
        }

        private void OnCrossTimeChanged(EventArgs e)
        {
            // Other argument types are ignored. For the two accepted types, the icon follows the
            // cross line's current Y rather than the mouse Y.
            if (e is TrendCrossDateArgs || e is CrossDateChangedArgs)
            {
                Point currentPoint = Containers.CrossLineController.GetCurrentPoint();
                PlotIcon(false, currentPoint.Y);
            }
        }

        public void InitVisual()
        {
            if (!_bInited)
            {
                _bInited = true;
                // The z-index puts the icon in the MouseOnPrice layer. The visual is registered
                // with the main area once, and the parameter starts with the normal image.
                CanvasLayered.SetZIndex(_svgVisual.AsDrawingVisual(), TrendCandleZIndexValue.MouseOnPrice);
                Containers.AdjustVisuals(_svgVisual, VisualType.TwoPartsRightScrollInMainArea, CurdType.SVG);
                _svgVisual.svgParameters.Add(_svgParameter);
                _svgParameter.imageSource = Theme.Drawings["DrawingGroup.AddOrder"];
            }
        }

        void PlotIcon(bool forceShow = false, double recommendedY = double.NaN)
        {
            // Clearing first means that when any check below fails, DoPlot draws nothing and
            // IsMouseInIcon finds no rectangle.
            _svgVisual.svgParameters.Clear();

            var crossLine = Containers.CrossLineController;
            bool isCrossLineShow = crossLine.IsShowCrossLine() || forceShow;

            if (IsEnabled && isCrossLineShow)
            {
                // The icon is placed only while the mouse is over the chart's mask canvas.
                if (Containers.GetElementMask().AsCanvas().IsMouseOver)
                {
                    double width = 16;
                    double height = 16;
                    Point mousePos = Mouse.GetPosition(Containers.GetChartCanvas().AsPanel());
                    // X right-aligns the 16-pixel icon with a 2-pixel margin. For example, left
                    // axis 50 + right tag 60 + plot 800 − 16 − 2 = 892. Y centres the icon on
                    // recommendedY when given, otherwise on the mouse: mouse Y 200 gives 192.
                    _svgParameter.rect = new Rect()
                    {
                        X = Containers.GetPlotAreaData().GetLeftYAxisArea().Width + Containers.GetPlotAreaData().GetRightTagArea().Width + Containers.GetPlotAreaData().GetPlotArea().Width - width - 2,
                        Y = double.IsNaN(recommendedY) ? mousePos.Y - height / 2 : recommendedY - height / 2,
                        Width = width,
                        Height = height
                    };
                    _svgVisual.svgParameters.Add(_svgParameter);

                    // This check runs after the parameter is re-added, so it tests the new
                    // rectangle and picks the hover drawing when the mouse is inside it.
                    string styleKey = IsMouseInIcon() ? "DrawingGroup.AddOrderHover" : "DrawingGroup.AddOrder";
                    _svgParameter.imageSource = Theme.Drawings[styleKey];
                }
            }
            _svgVisual.DoPlot();
        }

        bool IsMouseInIcon()
        {
            // Returns true if any drawn parameter's rectangle contains the mouse. With no
            // parameters (icon hidden) it returns false.
            Point mousePos = Mouse.GetPosition(Containers.GetChartCanvas().AsPanel());
            foreach (SvgParameter para in _svgVisual.svgParameters)
            {
                if (para.rect.Contains(mousePos))
                {
                    return true;
                }
            }
            return false;
        }

        private ContextMenu _contextMenu;

        /// <summary>
        /// Set when the menu opens, so each item uses the price from that moment and not a later
        /// cursor position.
        /// </summary>
        string _priceOnClickMenu = string.Empty;
        private void ShowTradeContextMenu()
        {
            _priceOnClickMenu = GetCurrentPrice();

            // A fresh menu is built on every click. The previous one is simply replaced in the
            // field.
            _contextMenu = new ContextMenu();
            _contextMenu.StaysOpen = true;

            var buyItem = new MenuItem();
            buyItem.set_header_text("Charting.Bid");
            buyItem.Click += OnBuyItemClick;
            // Buy and sell appear only on trend charts.
            buyItem.Visibility = IsTrend ? Visibility.Visible : Visibility.Collapsed;
            _contextMenu.Items.Add(buyItem);

            var sellItem = new MenuItem();
            sellItem.set_header_text("Charting.Ask");
            sellItem.Click += OnSellItemClick;
            sellItem.Visibility = IsTrend ? Visibility.Visible : Visibility.Collapsed;
            _contextMenu.Items.Add(sellItem);

            if (IsConditionOrderMenu)
            {
                var condOrderItem = new MenuItem();
                // The header carries the captured price text, for example "创建条件单 @12.34".
                condOrderItem.Header = Theme.Languages.GetCurrentLanguageText("创建条件单 @" + _priceOnClickMenu, false, false);
                condOrderItem.Click += OnCondOrderClick;
                _contextMenu.Items.Add(condOrderItem);

                // Take-profit and stop-loss items are added only when PositionManager holds a
                // position for this security.
                if (PositionManager.FindPositionData(_security) != null)
                {
                    var zhiyingItem = new MenuItem();
                    zhiyingItem.Header = "创建条件单 @止盈线";
                    zhiyingItem.set_header_text("Charting.CreateConditionOrderZY");
                    zhiyingItem.Click += OnZhiYingClick;
                    _contextMenu.Items.Add(zhiyingItem);

                    var zhisunItem = new MenuItem();
                    zhisunItem.Header = "创建条件单 @止损线";
                    zhisunItem.set_header_text("Charting.CreateConditionOrderZS");
                    zhisunItem.Click += OnZhiSunClick;
                    _contextMenu.Items.Add(zhisunItem);
                }
            }

            _contextMenu.IsOpen = true;
        }

        private void OnBuyItemClick(object sender, RoutedEventArgs e)
        {
            // Sends a buy at the price captured when the menu opened. The tracking id is fixed to
            // the trend chart.
            trade_commands.instance.DoPriceLineXiadan("XD_MAIRU", _security, _priceOnClickMenu);
            WeldalioBratenor.Current.SendActionNew(28289, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "添加菜单", "买入" });
        }

        private void OnSellItemClick(object sender, RoutedEventArgs e)
        {
            // Same as buy but with the sell command and its own tracking id.
            trade_commands.instance.DoPriceLineXiadan("XD_MAICHU", _security, _priceOnClickMenu);
            WeldalioBratenor.Current.SendActionNew(28290, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "添加菜单", "卖出" });

        }

        private void OnCondOrderClick(object sender, RoutedEventArgs e)
        {
            // Opens a condition order at the captured price. The tracking id depends on the chart
            // family.
            trade_commands.instance.DoConditionXiadan(_security, _priceOnClickMenu);
            string strChartFamily = IsTrend ? "分时" : "K线";
            int bratenorId = IsTrend ? 28291 : 28292;
            WeldalioBratenor.Current.SendActionNew(bratenorId, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", strChartFamily, "添加菜单", "创建条件单@价格" });
        }

        private void OnZhiYingClick(object sender, RoutedEventArgs e)
        {
            // Looks the position up again at click time. If it is gone, nothing is sent.
            PositionData positionData = PositionManager.FindPositionData(_security);
            if (positionData != null)
            {
                // The take-profit price is 2% above cost: cost 10.00 gives 10.2, then formatted
                // with the chart's digit format string.
                double value = positionData.CostPrice * 1.02;
                string price = value.ToString(GetPriceDigit());
                trade_commands.instance.DoPositionConditionXiadan(_security, price);

                int bratenorId = IsTrend ? 28293 : 28294;
                WeldalioBratenor.Current.SendActionNew(bratenorId, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", GetChartName(), "添加菜单", "创建条件单@止盈线" });
            }
        }

        private void OnZhiSunClick(object sender, RoutedEventArgs e)
        {
            PositionData positionData = PositionManager.FindPositionData(_security);
            if (positionData != null)
            {
                // The stop-loss price is 2% below cost: cost 10.00 gives 9.8, formatted the same
                // way.
                double value = positionData.CostPrice * 0.98;
                string price = value.ToString(GetPriceDigit());
                trade_commands.instance.DoPositionConditionXiadan(_security, price);

                int bratenorId = IsTrend ? 28295 : 28296;
                WeldalioBratenor.Current.SendActionNew(bratenorId, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", GetChartName(), "添加菜单", "创建条件单@止损线" });
            }
        }

        private string GetChartName()
        {
            if (!IsTrend) return "K线";
            else return "分时";
        }

        string GetCurrentPrice()
        {
            // Converts the cross line's Y into a price. Trend data maps the Y itself. For candles,
            // the ratio is measured upward from the plot area's top: with top 20, height 400 and Y
            // 120, yRate = 1 − 100/400 = 0.75, which the Y axis turns into a price.
            Point currentPoint = Containers.CrossLineController.GetCurrentPoint();
            double yValue = 0;
            if (DataProvider.IsTrend)
            {
                yValue = DataProvider.trendDataCollection.GetYValueByMouseY(currentPoint.Y);
            }
            else
            {
                double yRate = 1 - (currentPoint.Y - Containers.GetPlotAreaData().GetPlotArea().TopLeft.Y) / Containers.GetPlotAreaData().PlotAreaHeight;
                yValue = DataProvider.candleDataCollection.GetYAxis().ConvertRatioToPrice(yRate);
            }

            string digit = GetPriceDigit();
            return yValue.ToString(digit);
        }

        /// <summary>
        /// Returns the format string from whichever data collection matches the chart family. Every
        /// price text here is produced with it.
        /// </summary>
        string GetPriceDigit()
        {
            string digit;
            if (DataProvider.IsTrend)
                digit = DataProvider.trendDataCollection.GetDigit();
            else
                digit = DataProvider.candleDataCollection.GetDigit();

            return digit;
        }

        /// <summary>
        /// No registration work. The visual is attached lazily in InitVisual instead.
        /// </summary>
        public void RegistComponent()
        {
        }

        /// <summary>
        /// No teardown is done here.
        /// </summary>
        public void RemoveComponent()
        {
        }
    };
}

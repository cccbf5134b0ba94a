/*
 * Draws buy and sell markers for the main broker account's trades on the current security onto the
 * intraday trend chart, and shows a trade-details panel when the mouse or crosshair reaches a
 * marker. Host events, trade-data changes, trader changes and the enable-setting subscription all
 * lead to the inherited ReloadBSMarks. LoadBSMark filters the case, fetches and converts
 * transactions, and hands the resulting models to LoadMarkControls. That method places a point,
 * line and text per mark on the master chart's mask canvas and appends them, with the model, to
 * lists that stay index-aligned. RegistComponent must run before any of the trade or config
 * callbacks fire, and RemoveComponent undoes it and clears the marks.
 */
namespace Weldalio.DataVisualization.Component
{
    using Flight.Base;
    using Weldalio.Core;
    using Weldalio.Interface;
    using Weldalio.DataVisualization.Interface;
    using Weldalio.Sdk;
    using Weldalio.UI;
    using Weldalio.UI.Controls;
    using Jalsavan.Sdk;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// 分时买卖盈亏标记:成交订单买卖用图表点来进行标识
    /// </summary>
    internal class TrendBuySellMarkFunction : BuySellMark, IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        /// <summary>
        /// Models of the marks actually drawn, added in the same order as the point, line and text
        /// lists, so an index here finds that mark's controls; created lazily on the first drawn
        /// mark.
        /// </summary>
        private List<BSMarkModel> _BSMarkModels = null;

        public bool IsNeedReverseNotify { get; set; }

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        /// <summary>
        /// Every mark control and the details panel are children of this canvas, read fresh from
        /// the master chart on each access.
        /// </summary>
        public Canvas ParentPanel { get { return Containers.MasterChart.GetElementMask().AsCanvas(); } }

        /// <summary>
        /// Bounds used both to reject marks whose coordinates fall outside the chart and to clamp
        /// label and panel positions.
        /// </summary>
        protected override Rect PlotArea { get { return Containers.MasterChart.GetPlotAreaData().GetPlotArea(); } }		

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public ComponentType componentType { get; } = ComponentType.TrendBuySellMarkFunction;

        /// <summary>
        /// Event kinds this component asks the host to forward to OnNotifyCustomizedEvent.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>
        {
            EventType.ChartRealMouseMove,
            EventType.MouseMove,
            EventType.SecurityChanged,
            EventType.PeriodChanged,
            EventType.DataChanged,
            EventType.TrendMarkHidden,
            EventType.CrossHide,
            EventType.TrendCrossMarkChanged,
            EventType.CloseTradeDetailsPanel
        };
        /// <summary>
        /// Stays BadSecurity until the first SecurityChanged event arrives, and is used to filter
        /// both the trades and the converted marks.
        /// </summary>
        private Security _security = Security.BadSecurity;

        /// <summary>
        /// This component needs no quote fields, so it always returns an empty list.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            switch (type)
            {
                case EventType.ChartRealMouseMove:
                    {
                        // The chart event wraps the WPF mouse arguments, which the hover hit test
                        // needs for a position.
                        var mouseEventArgs = (e as ChartEventArgs).RealEventArgs;
                        HandleMouseMove(mouseEventArgs as MouseEventArgs);
                    }
                    break;
                case EventType.SecurityChanged:
                    _security = (e as SecurityChangedArgs).NewSecurity;
                    break;
                // All four cases rebuild the marks from current data rather than adjusting the
                // existing controls.
                case EventType.MouseMove:
                case EventType.DataChanged:
                case EventType.CrossHide:
                case EventType.PeriodChanged:
                    ReloadBSMarks();
                    break;
                case EventType.TrendCrossMarkChanged:
                    var newTime = (e as CrossDateChangedArgs).time;
                    // Crosshair time is matched exactly against each drawn mark's rounded time, so
                    // only marks that were actually drawn can open the panel.
                    var bSMarkModels = _BSMarkModels?.Find(p => p.RoundTime == newTime);
                    if (bSMarkModels != null && bSMarkModels.Transactions != null && bSMarkModels.Transactions.Any())
                    {
                        ShowTradeDetails(bSMarkModels);
                    }
                    else
                    {
                        CloseTradeDetailsPanel();
                    }
                    break;
                case EventType.CloseTradeDetailsPanel:
                    CloseTradeDetailsPanel();
                    break;
                case EventType.TrendMarkHidden:
                    // With more than one day of trend shown the marks are removed instead of
                    // reloaded, matching the check at the top of LoadBSMark.
                    if (DataProvider.trendDataCollection.GetGlobalMultipleTrendCount() > 1)
                    {
                        ClearMark();
                    }
                    else
                    {
                        ReloadBSMarks();
                    }
                    break;
            }
        }

        public void RegistComponent()
        {
            // Removing first keeps a repeated registration from subscribing the same handlers
            // twice.
            RemoveComponent();
            AppService.TradeDataCenter.TransactionDataChanged += OnTransactionChanged;
            AppService.GetService<ITradeCallerManagerService>().TraderChanged += OnTraderChanged;
            AppService.ConfigAccessor.Subscribe<ChartShowConfig,bool>(s=>s.IsTrendBSMarkEnabled,OnTrendBSMarkEnabled);
        }

        /// <summary>
        /// Unsubscribes the same three sources RegistComponent subscribes to, after removing the
        /// drawn marks.
        /// </summary>
        public void RemoveComponent()
        {
            ClearMark();
            AppService.TradeDataCenter.TransactionDataChanged -= OnTransactionChanged;
            AppService.GetService<ITradeCallerManagerService>().TraderChanged -= OnTraderChanged;
            AppService.ConfigAccessor.Unsubscribe<ChartShowConfig,bool>(s=>s.IsTrendBSMarkEnabled,OnTrendBSMarkEnabled);
        }

        /// <summary>
        /// Removes each point, line and text from the canvas before emptying the lists, so no
        /// orphan elements stay on the chart; the details panel is not touched here.
        /// </summary>
        protected override void ClearMark()
        {
            for (int i = 0; i < _markLineList.Count; i++)
            {
                ParentPanel.Children.Remove(_markLineList[i]);
            }
            for (int i = 0; i < _markPointList.Count; i++)
            {
                ParentPanel.Children.Remove(_markPointList[i]);
            }
            for (int i = 0; i < _markTextList.Count; i++)
            {
                ParentPanel.Children.Remove(_markTextList[i]);
            }
            _markLineList.Clear();
            _markPointList.Clear();
            _markTextList.Clear();
            _BSMarkModels?.Clear();
        }

        /// <summary>
        /// Each early return leaves the chart with no new marks: not a trend view, a multi-day
        /// trend, a filtered security, no main broker account, the setting off, or no transactions.
        /// </summary>
        protected override async Task LoadBSMark()
        {
            if (!DataProvider.IsTrend) return;
            if (DataProvider.trendDataCollection.GetGlobalMultipleTrendCount() > 1) return;//多日分时量时，不显示分时买卖盈亏(按需求修改)
            if (SecurityHelper.IsNeedFilterSecurity(_security)) return;
            if (AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()==null)
                return;
            if (!AppService.ConfigAccessor.Get<ChartShowConfig>().IsTrendBSMarkEnabled)
                return;
            var transactions = AppService.TradeDataCenter.GetTransactionInfos(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            if (transactions == null || !transactions.Any()) return;
            // Trades are matched by the instrument id parsed from the order code for the current
            // security, then converted marks are filtered again by security.
            var code = await FutureHelper.GetQuamevikOrderCode(_security);
            Code_F code_F = new Code_F(code);
            var trades = transactions.FindAll(r => r.Symbol==code_F.InstrumentId);
            if (!trades.Any()) return;
            var bsMarks = await trades.ConvertTransactionsToTrendMarks(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            //按合约代码隔离标记
            bsMarks = bsMarks.FindAll(r => r.Security == _security);
            LoadMarkControls(bsMarks);
        }

        /// <summary>
        /// A mark is kept only when its coordinate is inside the plot area and
        /// TryGetAdjustPositionArg accepts it; skipped marks add nothing to any list.
        /// </summary>
        private void LoadMarkControls(List<BSMarkModel> bSMarkModels)
        {
            // The argument list is rebuilt from empty so that TryGetAdjustPositionArg only weighs
            // marks placed during this pass.
            _markArgList.Clear();
            for (int i = 0; i < bSMarkModels.Count; i++)
            {
                var item = bSMarkModels[i];
                if (item == null)
                    continue;
                var markPoint = GetMarkPoint(item, true);
                var markLine = GetMarkLine(item, false);
                var markText = GetMarkText(item);
                if (TryGetMarkPointCoordinate(item, out MarkPositionArg arg))
                {
                    arg.MarkTextHeight = markText.Height;
                    // The label starts 8 units left of the point, e.g. a point at x 100 puts the
                    // label at 92.
                    arg.MarkTextXPosition = arg.XPosition - 8;//标签默认显示在标记的左侧
                    if (IsOutLeftBound(arg.XPosition))
                    {
                        // Near either edge the label is clamped inside the plot area; with X 0 and
                        // Width 500 a right-edge label sits at 484.
                        arg.MarkTextXPosition = PlotArea.X;
                    }
                    if (IsOutRightBound(arg.XPosition))
                    {
                        arg.MarkTextXPosition = PlotArea.X + PlotArea.Width - 16;
                    }
                    if (TryGetAdjustPositionArg(ref arg))
                    {
                        ParentPanel.Children.Add(markPoint);
                        ParentPanel.Children.Add(markLine);
                        ParentPanel.Children.Add(markText);
                        // Earlier items get higher z-order: with 3 marks, item 0 gets 3 and item 2
                        // gets 1, so the first mark draws on top of later overlapping ones.
                        Panel.SetZIndex(markPoint, bSMarkModels.Count - i);
                        Panel.SetZIndex(markLine, bSMarkModels.Count - i);
                        Panel.SetZIndex(markText, bSMarkModels.Count - i);
                        // The point's top-left is offset by 3 on each axis so its 6-unit hit box
                        // used by GetIsMouseOverPoint is centred on the price coordinate.
                        Canvas.SetLeft(markPoint, arg.XPosition - 3);
                        Canvas.SetTop(markPoint, arg.LineYPosition - 3);

                        // Top placement draws the line upward from the point and puts the text
                        // above its end; otherwise both go below, each starting 3 units from the
                        // centre.
                        if (arg.PlacementMode == System.Windows.Controls.Primitives.PlacementMode.Top)
                        {
                            markLine.X1 = arg.XPosition;
                            markLine.Y1 = arg.LineYPosition - 3;
                            markLine.X2 = arg.XPosition;
                            markLine.Y2 = arg.LineYPosition - arg.LineLength;
                            double yPositionBS = arg.LineYPosition - arg.LineLength - markText.Height;
                            Canvas.SetLeft(markText, arg.MarkTextXPosition);
                            Canvas.SetTop(markText, yPositionBS);
                        }
                        else
                        {
                            markLine.X1 = arg.XPosition;
                            markLine.Y1 = arg.LineYPosition + 3;
                            markLine.X2 = arg.XPosition;
                            markLine.Y2 = arg.LineYPosition + arg.LineLength;
                            Canvas.SetLeft(markText, arg.MarkTextXPosition);
                            Canvas.SetTop(markText, arg.LineYPosition + arg.LineLength);
                        }
                        _markPointList.Add(markPoint);
                        _markLineList.Add(markLine);
                        _markTextList.Add(markText);
                        _markArgList.Add(arg);
                        // The model is added only here, after its controls, which keeps
                        // _BSMarkModels aligned with the control lists.
                        if (_BSMarkModels == null)
                        {
                            _BSMarkModels = new List<BSMarkModel>();
                        }
                        _BSMarkModels.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for a null mark, missing trend data, a time not found on the axis, a price
        /// with no y coordinate, or a point outside the plot area.
        /// </summary>
        private bool TryGetMarkPointCoordinate(BSMarkModel bsMark, out MarkPositionArg arg)
        {
            arg = new MarkPositionArg();
            if (bsMark == null || DataProvider?.trendDataCollection == null)
                return false;
            var index = DataProvider.trendDataCollection.GetIndexByDatetime(bsMark.RoundTime);
            var count = DataProvider.trendDataCollection.GetXAxisCount();
            if (index < 0)
            {
                return false;
            }
            else
            {
                // An index past the axis is clamped to the last column, e.g. index 250 with 240
                // columns maps to 239.
                if (index >= count)
                    index = count - 1;
                var x = DataProvider.trendDataCollection.GetMouseXByIndex(index);
                if (!DataProvider.trendDataCollection.GetMouseYbyYValue(bsMark.Price, out double y))
                    return false;
                arg.XPosition = x;
                arg.LineYPosition = y;                
                if (!PlotArea.Contains(new Point(x, y)))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// The first point under the mouse wins, in drawing order; if none is hit the panel is
        /// closed.
        /// </summary>
        private void HandleMouseMove(MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(ParentPanel);
            if (!PlotArea.Contains(mousePos))
                return;
            foreach (var item in _markPointList)
            {
                if (GetIsMouseOverPoint(item))
                {
                    ShowTradeDetails(item.DataContext as BSMarkModel);
                    return;
                }
            }
            CloseTradeDetailsPanel();
        }

        /// <summary>
        /// The hit box is the 6 by 6 square from the point's canvas left and top, read from the
        /// current mouse position rather than the event.
        /// </summary>
        private bool GetIsMouseOverPoint(Ellipse markPoint)
        {
            Point mousePos = Mouse.GetPosition(ParentPanel);
            double left = Canvas.GetLeft(markPoint);
            double top = Canvas.GetTop(markPoint);
            if (mousePos.X >= left && mousePos.X <= left + 6 &&
                mousePos.Y >= top && mousePos.Y <= top + 6)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void ShowTradeDetails(BSMarkModel bsMark)
        {
            if (bsMark == null || bsMark.Transactions == null || !bsMark.Transactions.Any())
                return;
            // Any previous panel is removed before a new one is built, so at most one details
            // panel is on the canvas.
            ParentPanel.Children.Remove(_stackTradeDetails);
            _stackTradeDetails = new StackPanel() { Orientation = Orientation.Vertical };
            _stackTradeDetails.Loaded += OnDetailStackLoaded;
            
            // Fills are grouped by offset and side together, giving one row per combination such
            // as open-buy or close-sell.
            var transGroups = bsMark.Transactions.GroupBy(r => r.Offset.ToString() + r.OrderSide.ToString());
            foreach (var item in transGroups)
            {
                var transaction = item.First();
                var totalVolume = item.Sum(r => r.Volume);
                // Volume-weighted average price: fills of 10 at 100 and 30 at 104 give (1000 +
                // 3120) / 40 = 103, rounded to 3 decimals.
                var price = item.Sum(r => r.Price * r.Volume) / totalVolume;
                price = Math.Round(price, 3);
                var border = new Border
                {
                    CornerRadius = new CornerRadius(1.5),
                    BorderThickness = new Thickness(1)
                };
                BorderExtension.SetBackgroundKey(border, BrushKeys.F1);

                var markBorder = new Border
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    CornerRadius = new CornerRadius(1.5),
                    BorderThickness = new Thickness(0)
                };
                var markType = BSMarkHelper.GetBSMarkType(transaction.OrderSide, transaction.Offset);
                var tbMarkContent = new TextBlock
                {
                    Margin = new Thickness(3, 0, 3, 0),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                };
                TextBlockExtension.SetFontSizeKey(tbMarkContent, FontKeys.Smaller);
                // Row text is the average price, the open or close label and the total volume
                // followed by the lots unit.
                tbMarkContent.Text = $"{price} {GetDetailShowText(transaction.Offset, transaction.OrderSide)}{totalVolume}手";
                tbMarkContent.Foreground = GetForegroudBrush(markType);

                markBorder.Background = GetBackgroundBrush(markType);
                markBorder.Child = tbMarkContent;
                border.BorderBrush = GetBorderThinessBrush(markType);
                border.Child = markBorder;
                _stackTradeDetails.Children.Add(border);
            }
            // The model is stored on the panel so the Loaded handler can find the mark's
            // coordinate again.
            _stackTradeDetails.DataContext = bsMark;
            ParentPanel.Children.Add(_stackTradeDetails);
            Panel.SetZIndex(_stackTradeDetails, 99);
        }

        /// <summary>
        /// Positioning waits for Loaded because the panel's actual width and height are only known
        /// after layout.
        /// </summary>
        private void OnDetailStackLoaded(object sender, RoutedEventArgs e)
        {
			StackPanel panel = sender as StackPanel;
            BSMarkModel model = panel.DataContext as BSMarkModel;
            if (!TryGetMarkPointCoordinate(model, out MarkPositionArg arg))return;
            double showPanelWidth = _stackTradeDetails.ActualWidth;
            double showPanelHeight = _stackTradeDetails.ActualHeight;
            // The panel is centred on the mark; with x 100 and width 80 left is 60, raised to the
            // plot's X when that is larger.
            double left = arg.XPosition - showPanelWidth / 2;
            if (left < PlotArea.X)
            {
                left = PlotArea.X;
            }
            // When the centred panel would pass the right edge it is aligned flush to that edge
            // instead.
            if (arg.XPosition + showPanelWidth / 2 > PlotArea.X + PlotArea.Width)
            {
                left = PlotArea.X + PlotArea.Width - showPanelWidth;
            }
            double space = 15;
            // Preferred spot is 15 above the mark; with y 50, height 40 and plot top 0 this gives
            // -5, so it moves to 65 below the mark.
            double top = arg.LineYPosition - showPanelHeight - space;
            if (top < PlotArea.Y)
            {
                top = arg.LineYPosition + space; 
            }
            // A panel whose top would start below the plot area is removed rather than shown.
            if (top > PlotArea.Y + PlotArea.Height)
            {
                ParentPanel.Children.Remove(_stackTradeDetails);
                return;
            }
            Canvas.SetLeft(_stackTradeDetails, left);
            Canvas.SetTop(_stackTradeDetails, top);
            // The shown mark's own text and line are hidden so the panel does not overlap them;
            // CloseTradeDetailsPanel restores them.
            var idx = _BSMarkModels.IndexOf(model);
            if (idx >= 0 && idx < _markTextList.Count)
            {
                _markTextList[idx].Visibility = Visibility.Hidden;
                _markLineList[idx].Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Open trades map to open-long or open-short labels by side; every other offset maps to a
        /// close label.
        /// </summary>
        private string GetDetailShowText(Offset offset, OrderSide side)
        {
            switch (offset)
            {
                case Offset.Open:
                    return side == OrderSide.Buy ? "买多" : "卖空";
                default:
                    return side == OrderSide.Buy ? "平空" : "平多";
            }
        }

        /// <summary>
        /// Removes the panel and makes every mark text and line visible again, undoing the hiding
        /// done when a panel was placed.
        /// </summary>
        private void CloseTradeDetailsPanel()
        {
            if (_stackTradeDetails == null)
                return;
            ParentPanel.Children.Remove(_stackTradeDetails);
            for (var i = 0; i < _markTextList.Count; i++)
            {
                _markTextList[i].Visibility = Visibility.Visible;
                _markLineList[i].Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Only changes for the main broker account trigger a reload, since that is the only
        /// account whose trades are drawn.
        /// </summary>
        private void OnTransactionChanged(BrokerAccount brokerAccount, TransactionInfo transactionInfo)
        {
            if(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()==brokerAccount)
            {
                // The reload is posted to the application dispatcher so canvas changes happen on
                // the UI thread.
                Application.Current.Dispatcher.InvokeAsync(() => ReloadBSMarks());
            }
            
        }

        /// <summary>
        /// Any trader added or removed reloads, since the main broker account may have changed.
        /// </summary>
        private void OnTraderChanged(BrokerAccount account, bool isAdd)
        {
            Application.Current.Dispatcher.InvokeAsync(() => ReloadBSMarks());
        }

        /// <summary>
        /// Turning the setting off reloads too, and LoadBSMark's config check then adds no marks.
        /// </summary>
        private void OnTrendBSMarkEnabled()
        {
            Application.Current.Dispatcher.InvokeAsync(() => ReloadBSMarks());
        }
    }
}

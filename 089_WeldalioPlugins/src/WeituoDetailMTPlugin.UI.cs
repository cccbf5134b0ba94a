/*
 * Assembles the widget and keeps the scroll position, progress bars and pause tips in step with
 * the order cache. CreateWeiTuoDetailWidget builds the title bar, the order side and the CheDan
 * side, and adds the order header as the first grid child. It subscribes to the cache's change and
 * push events, to load and size events, and to the 2-second timer. The cache change handlers reset
 * each manager's maximum from the list for the current filter and move its value. Scroll-bar
 * changes set FirstOrderIndex or FirstCheDanIndex and, at the top, page in older rows. The JIhe
 * region follows the stop_brand code and the best bid and ask, and CreateL1Layout draws the mask
 * shown over demo mode.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.LayoutManager.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using Weldalio.CompositeControl;
using Weldalio.Table;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Weldalio.Plugins
{
    public partial class WeiTuoDetailMTPlugin
    {
        /// <summary>
        /// The tip beside the order title; the StopBrand setter sets its text by market.
        /// </summary>
        private Label clickTipLab;

        public UserControl CreateWeiTuoDetailWidget()
        {
            // CreateDefaultLayout runs first, since it sets _mainDoc as the control's content.
            // InitTitleBarDoc fills _titleBarDoc before it is docked.
            var widget = CreateDefaultLayout();
            InitTitleBarDoc();

            var mainPanel = new DockPanel();

            var orderDocPanel = CreateOrderPanel();
            _mainDoc.AddChild(_titleBarDoc, Dock.Top);
            _mainDoc.SetBackgroundKey(BrushKeys.F1);
            mainPanel.AddChild(orderDocPanel, Dock.Left);

            _cdPanel = CreateOneCDPanel();
            _cdPanel.Visibility = Visibility.Collapsed;
            mainPanel.AddChild(_cdPanel, Dock.Right);

            _mainDoc.AddChild(mainPanel, Dock.Bottom);

            _weituoHeaderPanel = new OrderPanel(FontSize, WrapModes.WeiTuo, PanelRatioTotal);
            _weituoHeaderPanel.TimeLab.text.set_ui_text("WeiTuoDetail.WeiTuoTime");
            _weituoHeaderPanel.OrLab.text.set_ui_text("TradeDetail.Header.Direction");
            _weituoHeaderPanel.PriceLab.text.set_ui_text("WeiTuoDetailWidget.Price");
            _weituoHeaderPanel.CountLab.text.set_ui_text("WeiTuoDetailWidget.Hand");
            _weituoHeaderPanel.MoneyLab.text.set_ui_text("WeiTuoDetailWidget.Amount");
            _weituoHeaderPanel.OtherLab.text.set_ui_text("WeiTuoDetail.Remark");

            // The header goes in as child 0 of the order grid, before the first layout.
            // ArrangeOrderPanel keeps it there, and ShowDataToView starts counting after it.
            _orderUniformGrid.Children.Add(_weituoHeaderPanel);

            //左滚动
            this._orderUniformGrid.PreviewKeyDown += LeftGridKeyDown;
            this._orderUniformGrid.PreviewMouseWheel += LeftOnMouseWheel;
            this._orderUniformGrid.MouseDown += (sender, e) =>
            {
                this._orderUniformGrid.Focus();
            };

            // Each of these handlers moves its work onto the dispatcher before touching the UI.
            _caches.UpdateWeiTuoChanged += OnUpdateWeiTuoChanged;
            _caches.UpdateCheDanChanged += OnUpdateCheDanChanged;
            _caches.UpdateWeiTuoUIPushChanged += UpdateWeiTuoUIPushChangedHandle;
            _caches.UpdateCheDanUIPushChanged += UpdateCheDanUIPushChangedHandle;

            this.Loaded += OnLoaded;

            this.SetBackgroundKey(BrushKeys.F3);

            // HandlerRequestTick runs every 2 seconds once started; DoRequestAsync and
            // MarketChanged start the timer, and StopDataFeed stops it.
            RequestTimer.Interval = new TimeSpan(0, 0, 0, 2);
            RequestTimer.Tick += HandlerRequestTick;

            this.SizeChanged += WeiTuoDetailWidget_SizeChanged;
            return widget;
        }

        public UserControl CreateDefaultLayout()
        {
            var control = new UserControl();
            control.SetDefaultFontConfig();
            control.Content = _mainDoc;
            control.SetBackgroundKey(BrushKeys.F1);
            return control;
        }

        /// <summary>
        /// The first full layout happens here, since UpdatePanels does nothing while the size is 0.
        /// Demo mode then fills the CheDan panels.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdatePanels();
            if (IsL1DemoMode)
            {
                var lines = GetFakeCheDanData();
                UpdateDemoDatas(lines, CDPanelsList);
            }
        }

        private void OnUpdateCheDanChanged(UpdateArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                // Updates that arrive while the widget is hidden are dropped.
                if (!IsVisible) return;

                var listData = GetCheDanListData(CurrentFilterMode);
                // The maximum follows the list for the current filter mode, so filtered and
                // unfiltered views scroll over different lengths.
                CDManger.maximum = listData.Count;

                UpdateProgress(_caches.LastTopTimeCD, _cdProgressBar);

                // A view sitting at the maximum is just redrawn there. Otherwise dv =
                // actual_maximum − _lastTotalCountCheDan is the count of rows gained since the
                // last page request began. After Load More the value moves down by dv (for example
                // value 0, 500 rows before and 1200 after give 700), while any other update sets
                // the value to dv. A negative dv jumps to the maximum.
                if (FirstCheDanIndex == (int)CDManger.maximum)
                {
                    FirstCheDanIndex = (int)CDManger.maximum;
                }
                else
                {
                    double dv = CDManger.actual_maximum - _lastTotalCountCheDan;
                    if (dv >= 0)
                    {
                        if (e.IsFromBtnMore)
                        {
                            CDManger.value += dv;
                        }
                        else
                        {
                            CDManger.value = dv;
                        }
                    }
                    else
                    {
                        CDManger.value = CDManger.maximum;
                    }
                }
            });
        }

        /// <summary>
        /// Follows the same rules as OnUpdateCheDanChanged, with a different ending for the
        /// at-maximum and negative-dv cases.
        /// </summary>
        private void OnUpdateWeiTuoChanged(UpdateArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                if (!IsVisible) return;

                var listData = GetOrderListData(CurrentFilterMode);
                WTManger.maximum = listData.Count;

                UpdateProgress(_caches.LastTopTime, _orderProgressBar);

                if (FirstOrderIndex == (int)WTManger.maximum)
                {
                    FirstOrderIndex = (int)WTManger.maximum;
                }
                else
                {
                    double dv = WTManger.actual_maximum - _lastTotalCount;
                    if (dv >= 0)
                    {
                        if (e.IsFromBtnMore)
                        {
                            WTManger.value += dv;
                        }
                        else
                        {
                            WTManger.value = dv;
                        }
                        // A non-negative dv returns here and keeps the shifted position.
                        return;
                    }
                    else
                    {
                        WTManger.value = WTManger.maximum;
                    }
                }

                // The at-maximum and negative-dv cases end by placing the first row so the last
                // page fills the grid. For example, 200 rows in a 3 × 4 grid give 200 − 11 = 189.
                int index = this.RowCount * ColumnsCount - 1;
                FirstOrderIndex = GetOrderListData(CurrentFilterMode).Count - index;
            });

        }

        /// <summary>
        /// Fills the bar by how far back the loaded data reaches, counted in trading minutes from
        /// 9:15. A top time of 10:30 is 70 minutes, giving (250 − 70) / 250 = 72%. Times outside
        /// the counted spans give -1, which clamps to 0, so the bar shows 100%.
        /// </summary>
        private void UpdateProgress(long timestamp, DynamicProgressBar progressBar)
        {
            if (timestamp > 0)
            {
                var time = timestamp.to_datetime();
                var min = Math.Max(0, Math.Min(CalculateMinutesToMarketOpen(time), 250));
                progressBar.Percentage = (250 - min) * 1.0 / 250 * 100;
            }
            else if (timestamp == 0)
            {
                // A timestamp of 0 fills the bar and disables the paired Load More button; a
                // negative one empties the bar.
                progressBar.Percentage = 100;
                if (_dicProgressBarToButton.TryGetValue(progressBar, out var button))
                {
                    button.IsEnabled = false;
                }
            }
            else
            {
                progressBar.Percentage = 0;
            }
        }

        /// <summary>
        /// Counts trading minutes since 9:15 across 9:15–9:25, 9:30–11:30 and 13:00–15:00, giving 0
        /// to 250. For example, 9:20 gives 5, 10:00 gives 40, 13:45 gives 175 and 15:00 gives 250.
        /// A time in none of these spans, including the gap between 9:25 and 9:30, returns -1.
        /// </summary>
        public static int CalculateMinutesToMarketOpen(DateTime time)
        {
            // 定义关键时间点
            TimeSpan amStart0915 = new TimeSpan(9, 15, 0);
            TimeSpan amStart0925 = new TimeSpan(9, 25, 0);
            TimeSpan amStart = new TimeSpan(9, 30, 0);
            TimeSpan amEnd = new TimeSpan(11, 30, 0);
            TimeSpan pmStart = new TimeSpan(13, 0, 0);
            TimeSpan pmEnd = new TimeSpan(15, 0, 0);

            if (time.TimeOfDay >= amStart0915 && time.TimeOfDay <= amStart0925)
            {
                return (int)(time.TimeOfDay - amStart0915).TotalMinutes;
            }
            else if (time.TimeOfDay >= amStart && time.TimeOfDay <= amEnd)
            {
                return (int)(time.TimeOfDay - amStart).TotalMinutes + 10; // 累积到上午收盘
            }
            else if (time.TimeOfDay >= pmStart && time.TimeOfDay <= pmEnd)
            {
                return (int)(time.TimeOfDay - pmStart).TotalMinutes + 130; // 累积到下午收盘
            }

            return -1; // 表示不在有效交易时间内
        }


        /// <summary>
        /// Builds the order side. The top is a title row with the label, the click tip, a progress
        /// bar and a Load More button. Below it is a canvas with the order grid and a scroll bar
        /// laid over it and bound to WTManger.
        /// </summary>
        private Border CreateOrderPanel()
        {
            var border = new Border
            {
                BorderThickness = new Thickness(1)
            };
            border.SetBorderBrushKey(BrushKeys.L1);

            var mainDoc = new DockPanel { LastChildFill = true };

            var title = new DockPanel { LastChildFill = true, Height = 23 };
            var tbExplain = new Label
            {
                Content = "挂单",
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(8, 2, 0, 2)
            };

            tbExplain.SetForegroundKey(BrushKeys.DataUnchanged);

            _btnMore = new WeldalioTextButton
            {
                ContentKey = "WeiTuoDetailWidget.LoadMore",
                Margin = new Thickness(0, 0, 0, 0),
                Size = WidgetSize.Small
            };
            _btnMore.Click += BtnMore_Click;

            _orderProgressBar = new DynamicProgressBar();

            var lblTimeStart = new TextBlock { Text = "9:15", FontSize = Weldalio.UI.Theme.Fonts.Smaller, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 2, 0) };
            lblTimeStart.SetForegroundKey(BrushKeys.C2);

            clickTipLab = new Label { VerticalAlignment = VerticalAlignment.Center };

            title.AddChild(tbExplain, Dock.Left);
            title.AddChild(_btnMore, Dock.Right);
            title.AddChild(_orderProgressBar.ProgressBarControl, Dock.Right);
            title.AddChild(lblTimeStart, Dock.Right);
            title.AddChild(clickTipLab, Dock.Left);
            mainDoc.Children.Add(title);
            DockPanel.SetDock(title, Dock.Top);

            // Pairing the bar with its button lets UpdateProgress disable the button once the list
            // is loaded to its start.
            _dicProgressBarToButton[_orderProgressBar] = _btnMore;

            var gridPanel = new Grid();
            var canvasPanel = new Canvas();

            gridPanel.Children.Add(canvasPanel);
            canvasPanel.Children.Add(_orderUniformGrid);
            canvasPanel.Children.Add(WTScrollBar);

            // ZIndex 999 keeps the bar above the grid cells it overlaps.
            Panel.SetZIndex(WTScrollBar, 999);
            Canvas.SetTop(WTScrollBar, 0);
            WTScrollBar.Width = 5;

            canvasPanel.SizeChanged += (sender, e) =>
            {
                WTScrollBar.Height = e.NewSize.Height > 0 ? e.NewSize.Height : 10;
                // The bar sits against the canvas's right edge, so a 500 px canvas puts its left
                // edge at 495. A non-positive height falls back to 10.
                Canvas.SetLeft(WTScrollBar, e.NewSize.Width - 5);
            };

            _orderGridPanel.AddChild(gridPanel, Dock.Left);
            WTScrollBar.DataContext = WTManger;
            WTScrollBar.Orientation = Orientation.Vertical;
            WTScrollBar.SmallChange = 1;
            // The binding is two-way with PropertyChanged, so each drag step writes the manager's
            // value at once.
            var wtBinding = new Binding("value") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            WTScrollBar.SetBinding(RangeBase.ValueProperty, wtBinding);
            var wtViewportBinding = new Binding("viewport_size");
            WTScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, wtViewportBinding);
            var wtMaxBinding = new Binding("maximum");
            WTScrollBar.SetBinding(RangeBase.MaximumProperty, wtMaxBinding);
            // ValueChanged turns the bar's value into FirstOrderIndex.
            WTScrollBar.ValueChanged += OnWTScrollBarChanged;

            DockPanel.SetDock(this._orderUniformGrid, Dock.Left);
            mainDoc.Children.Add(_orderGridPanel);
            DockPanel.SetDock(this._orderGridPanel, Dock.Bottom);

            WTScrollBar.Visibility = Visibility.Visible;

            //左滚动
            canvasPanel.MouseEnter += (sender, e) =>
            {
                // Unlike the CheDan bar, this bar's visibility is not bound, so entering always
                // shows it and leaving always hides it.
                WTScrollBar.Visibility = Visibility.Visible;
            };
            canvasPanel.MouseLeave += (sender, e) =>
            {
                WTScrollBar.Visibility = Visibility.Collapsed;
            };

            border.Child = mainDoc;
            return border;
        }

        /// <summary>
        /// Scrolling sets the first shown row, which the setter clamps and redraws, and then
        /// applies the marks again.
        /// </summary>
        private void OnWTScrollBarChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FirstOrderIndex = (int)e.NewValue;
            UpdateConditionMarkCache(_valueMarkMin, _valueMarkMax, CurrentMarkMode);

            // Reaching the top pages in older rows, but only while Load More is enabled and Clear
            // is not resetting the managers.
            if (FirstOrderIndex == 0 && _btnMore.IsEnabled && !_isSettingValue)
            {
                RequestMore();
            }
        }

        /// <summary>
        /// Follows the same rules for the CheDan list, using its own button and request.
        /// </summary>
        private void OnCancelOrderScrollBarChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FirstCheDanIndex = (int)e.NewValue;
            UpdateConditionMarkCache(_valueMarkMin, _valueMarkMax, CurrentMarkMode);
            if (FirstCheDanIndex == 0 && _btnMoreCheDan.IsEnabled && !_isSettingValue)
            {
                RequestCheDanMore();
            }
        }

        /// <summary>
        /// Builds the link shown in a pause tip. Clicking it moves the manager to its maximum, the
        /// end of the list, and closes that list's tip.
        /// </summary>
        private WeldalioLinkButton MakeTipButton(string uiKey, object tagObject, WrapModes mode)
        {
            var pauseTipButton = new WeldalioLinkButton();
            pauseTipButton.set_ui_text(uiKey);
            pauseTipButton.Tag = tagObject;
            pauseTipButton.PreviewMouseDown += (sender, e) =>
            {
                if (pauseTipButton.Tag != null)
                {
                    if (pauseTipButton.Tag is WeldalioScrollBarManger manager)
                    {
                        manager.value = manager.maximum;
                        var tip = mode == WrapModes.WeiTuo ? _pauseWeiTuoTip : _pauseCheDanTip;
                        tip?.Close();
                    }
                }
            };
            return pauseTipButton;
        }

        /// <summary>
        /// WrapModes.None, or any value other than the two lists, closes both tips.
        /// </summary>
        private void ClosePauseTip(WrapModes mode)
        {
            switch (mode)
            {
                case WrapModes.WeiTuo:
                    _pauseWeiTuoTip?.Close();
                    break;
                case WrapModes.CheDan:
                    _pauseCheDanTip?.Close();
                    break;
                default:
                    _pauseWeiTuoTip?.Close();
                    _pauseCheDanTip?.Close();
                    break;
            }
        }

        #region JIhe
        /// <summary>
        /// Maps each two-character stop_brand code to the label GetJiHeShowStr adds to the title;
        /// codes not listed here add nothing.
        /// </summary>
        private static Dictionary<string, string> StopBrandDescriptions = new Dictionary<string, string>()
        {
            { "O0", "（盘前集合竞价）" },
            { "T0", "（连续竞价）" },
            { "C0", "（收盘集合竞价）" },
            { "O1", "（盘前集合竞价）" },
            { "T1", "（连续竞价）" },
            { "U1", "（收盘集合竞价）" },
        };

        /// <summary>
        /// The field list shared by the stop_brand subscription and the parsing of its pushes.
        /// </summary>
        private static List<QuoteField> _stopBrandFields = new List<QuoteField> { QuoteFields.stop_brand };

        /// <summary>
        /// Fetches the best bid and ask once.
        /// </summary>
        private async Task DoPrice1RequestAsync()
        {
            var fields = new List<QuoteField> { QuoteFields.bid_price_1, QuoteFields.ask_price_1 };
            var dataResponses = await NewProtocol.DataCenter.RequestRealtimeV2(Security, fields);
            var reply = new RealtimeReplyData(dataResponses);
            dataResponses.Reset();
            var datas = reply.data;
            if (datas.ContainsKey(Security))
            {
                // StopSubscribePrice runs first on a matching reply: it stops the price push job
                // and sets both prices to NaN, so a field missing from the reply stays NaN.
                StopSubscribePrice();
                var fieldDatas = datas[Security];
                if (fieldDatas.ContainsKey(QuoteFields.bid_price_1))
                {
                    fieldDatas[QuoteFields.bid_price_1].TryValueAsDouble(out _bidPrice);
                }
                if (fieldDatas.ContainsKey(QuoteFields.ask_price_1))
                {
                    fieldDatas[QuoteFields.ask_price_1].TryValueAsDouble(out _askPrice);
                }
            }
        }

        private void Price1PushJob_Pushed(DataPushJob push_job, DataResponse data_response)
        {
            // Only pushes that changed this Security are read.
            if ((data_response as DataResponseV2).AsPushChanged().ContainsKey(Security))
            {
                var gspd = new GenericSubscribePushData(data_response as DataResponseV2);
                var securityData = gspd.find_data_by_security(Security);
                if (securityData != null)
                {
                    if (securityData.ContainsKey(QuoteFields.bid_price_1))
                    {
                        _bidPrice = securityData[QuoteFields.bid_price_1].ValueAsDouble();
                    }
                    if (securityData.ContainsKey(QuoteFields.ask_price_1))
                    {
                        _askPrice = securityData[QuoteFields.ask_price_1].ValueAsDouble();
                    }
                    // The order rows are redrawn on the UI thread so the new prices reach the
                    // panels.
                    Dispatcher.Invoke(() =>
                    {
                        ShowDataToView(FirstOrderIndex, CurrentFilterMode, true);
                    });
                }
            }
        }

        /// <summary>
        /// Stops the price push job, empties its list and sets both prices to NaN.
        /// </summary>
        private void StopSubscribePrice()
        {
            _pricePushJob?.Stop();
            _pricePushJob.Clear();
            _bidPrice = Double.NaN;
            _askPrice = Double.NaN;
        }

        /// <summary>
        /// Replaces any earlier stop_brand subscription; a hidden widget ends up with none.
        /// </summary>
        private void DoSubscriptionStopBrand()
        {
            this.StopSubscribeStopBrand();
            if (this.IsVisible)
            {
                DataPushJob job = NewProtocol.DataCenter.SubscribeRealtimeV2(this._security, _stopBrandFields);
                job.Pushed += new PushedEventHandler<DataResponse>(DoSubScribeReply);
                this._stopBrandPushJob.Add(job);
            }
        }

        private void StopSubscribeStopBrand()
        {
            _stopBrandPushJob?.Stop();
            _stopBrandPushJob.Clear();
        }

        /// <summary>
        /// Applies a pushed stop_brand, cut to two characters as in DoRequestAsync.
        /// </summary>
        public void DoSubScribeReply(DataPushJob push_job, DataResponse rsp_v2)
        {
            if (!(rsp_v2 as DataResponseV2).AsPushChanged().ContainsKey(Security))
            {
                return;
            }

            GenericSubscribePushData data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _stopBrandFields);
            var securityData = data.find_data_by_security(Security);
            if (securityData != null && securityData.ContainsKey(QuoteFields.stop_brand))
            {
                string code = data.find_data_by_security_and_field(Security, QuoteFields.stop_brand).ValueAsString();
                if (code.Length >= 2)
                {
                    code = code.Substring(0, 2);
                }
                string temp = StopBrand;
                StopBrand = code;
                // OnStopBrandChange runs only when the value actually changes, unlike the call in
                // DoRequestAsync.
                if (temp != StopBrand)
                {
                    OnStopBrandChange();
                }
            }
        }
        #endregion

        /// <summary>
        /// Stacks the real widget, a cover at 0.8 opacity and a centred 280 × 165 card with an info
        /// icon, a tip text and two buttons. The widget stays underneath with its sample rows
        /// showing through the cover.
        /// </summary>
        private Grid CreateL1Layout(UserControl widget)
        {
            Grid gridPanel = new Grid();

            Border border = new Border() { Opacity = 0.8 };
            border.SetBackgroundKey(BrushKeys.F2);

            Border floatLayer = new Border() { CornerRadius = new CornerRadius(8), Width = 280, Height = 165, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            floatLayer.SetBackgroundKey(BrushKeys.F4);
            DockPanel dockPanel = new DockPanel();
            floatLayer.Child = dockPanel;

            DockPanel infoPanel = new DockPanel();
            AddInfoIcon(infoPanel, 20, 20);
            AddInfoTextBlock(infoPanel);

            DockPanel operatePanel = new DockPanel() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            AddOpenImmediateButton(operatePanel, 76, 24);
            AddFunctionButton(operatePanel, 76, 24, 8);

            dockPanel.AddChild(infoPanel, Dock.Top);
            dockPanel.AddChild(operatePanel, Dock.Top);

            gridPanel.Children.Add(widget);
            gridPanel.Children.Add(border);
            gridPanel.Children.Add(floatLayer);
            return gridPanel;
        }

        private void AddInfoIcon(DockPanel panel, double width, double height)
        {
            WeldalioIcon icon = new WeldalioIcon("Common.Info", BrushKeys.Blue5, BrushKeys.Blue5)
            {
                Width = width,
                Height = height,
                Margin = new Thickness(15, 19, 0, 43)
            };
            panel.AddChild(icon, Dock.Left);
        }

        private void AddInfoTextBlock(DockPanel panel)
        {
            TextBlock textBlock = new TextBlock()
            {
                FontSize = 13,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(15, 18, 19, 0),
            };
            textBlock.set_ui_text("WeiTuoDetail.Tip.F1");
            panel.AddChild(textBlock, Dock.Left);
        }

        private void AddOpenImmediateButton(DockPanel panel, double width, double height)
        {
            WeldalioPrimaryButton openImmediateButton = new WeldalioPrimaryButton() { ContentKey = "WeiTuoDetail.L1.OpenImmediate", Width = width, Height = height, IsDefault = false };
            openImmediateButton.Click += (sender, e) =>
            {
                WeldalioBratenor.Current.SendActionNew(29439, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, "组件库", "委托明细", "立即开通");
                AggregatorInstance.EventAggregator.GetEvent<OpenPermeissionEvent>().Publish();
            };
            panel.AddChild(openImmediateButton, Dock.Left);
        }

        private void AddFunctionButton(DockPanel panel, double width, double height, double marginLeft)
        {
            WeldalioSecondaryButton functionButton = new WeldalioSecondaryButton() { ContentKey = "WeiTuoDetail.L1.Function", Width = width, Height = height, Margin = new Thickness(marginLeft, 0, 0, 0) };
            functionButton.Click += (sender, e) =>
            {
                WeldalioBratenor.Current.SendActionNew(29438, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, "组件库", "委托明细", "功能介绍");
                // The introduction page opens in a 950 × 700 window; if OpenWebWindow returns
                // null, nothing is shown.
                WebWindowControl.OpenWebWindow(WebKeys.WeituoDetails, _functionIntroduceUrl, string.Empty, 950, 700)?.Show();
            };
            panel.AddChild(functionButton, Dock.Left);
        }
    }
}

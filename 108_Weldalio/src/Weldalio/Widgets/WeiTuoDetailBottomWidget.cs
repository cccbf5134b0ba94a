/*
 * Shows a security's resting orders in a left list and its cancellations in a right list, both fed
 * by a BidCaches instance, with limit-up buy and limit-down sell amounts in a title bar above
 * them. Setting a new Security while visible calls StartDataFeed, and DoRequestAsync then clears
 * everything, fetches the previous close, price limits and name, starts the cache requests,
 * optionally subscribes to best bid/ask prices, and restarts a two-second refresh timer. Cache
 * events are marshalled to the UI thread, where they update each scroll manager's maximum and then
 * either follow the newest rows or show a slide-up tip. Each list reuses a pool of OrderPanel rows
 * sized from the panel height. A bound scroll value drives FirstOrderIndex or FirstCheDanIndex,
 * which repaint the rows, and the filter controls set CurrentMode and a threshold that the caches
 * apply.
 */
using CefSharp;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WeldalioScrollBarManger = Weldalio.CompositeControl.WeldalioScrollBarManger;
namespace Weldalio.Widgets
{
    public class WeiTuoDetailBottomWidget : Widget, ISecuritySettable, IWeekEventLanguage
    {
        /// <summary>
        /// The constructor sets the interval to two seconds, and each tick asks every order row to
        /// load its extra data. DoRequestAsync restarts it, StopDataFeed stops it, and
        /// MarketChanged pauses it.
        /// </summary>
        DispatcherTimer RequestTimer = new DispatcherTimer();

        /// <summary>
        /// The wrap panels hold the pooled row controls. They are focusable so that a click can
        /// move keyboard focus onto them and arrow or page keys reach the key handlers.
        /// </summary>
        private WrapPanel WrapWeiTuoPanel = new WrapPanel() { Orientation = Orientation.Vertical, Focusable = true };

        private WrapPanel WrapCheDanPanel = new WrapPanel() { Orientation = Orientation.Vertical, Focusable = true };

        /// <summary>
        /// Row pools that the size handlers only ever grow. Rows beyond ViewCount are collapsed and
        /// get Index -1, so GetIndex only ever reports visible rows.
        /// </summary>
        private List<OrderPanel> WTPanelesList = new List<OrderPanel>();

        private List<OrderPanel> CDPanelesList = new List<OrderPanel>();

        Security _security = Security.BadSecurity;

        /// <summary>
        /// SigWidth is the nominal row width used in the size handlers. RowHeight is replaced on
        /// Loaded by the measured height of a 14-point test string plus 4.
        /// </summary>
        double SigWidth = 240;
        double RowHeight = 25;

        /// <summary>
        /// The number of visible rows. Both lists share it, and whichever size handler ran last
        /// sets it, so paging, wheel steps and the tail index use this single count.
        /// </summary>
        int ViewCount = 0;
        /// <summary>
        /// Each manager is the DataContext of its ScrollBar: value is bound two-way, while maximum
        /// and viewport_size only flow to the bar. Writing value here therefore moves the bar,
        /// whose ValueChanged sets the first visible index.
        /// </summary>
        private readonly WeldalioScrollBarManger WTManger = new WeldalioScrollBarManger();
        private ScrollBar WTScBar = new ScrollBar();
        private readonly WeldalioScrollBarManger CDManger = new WeldalioScrollBarManger();
        private ScrollBar CDScBar = new ScrollBar();

        /// <summary>
        /// Supplies the full and filtered order and cancellation lists, the limit-price lookups,
        /// and the change and push events the constructor subscribes to.
        /// </summary>
        BidCaches caches = new BidCaches();

        DockPanel MainDoc = new DockPanel() { Margin = new Thickness(0, 0, 0, 10) };
        DockPanel TitleBarDoc = new DockPanel() { LastChildFill = false, Height = 22 };

        OrderPanel WTHeaderPanle = new OrderPanel() { Height = 28 };

        OrderPanel CDHeaderPanle = new OrderPanel() { Height = 28 };

        Label ZTWMLab = new Label() { Content = "涨停委买额：", Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };

        Label DTWMLab = new Label() { Content = "跌停委卖额：", Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };

        Label ZTWMValueLab = new Label() { Content = "--", MinWidth = 70, VerticalAlignment = VerticalAlignment.Center };

        Label DTWMLValueLab = new Label() { Content = "--", MinWidth = 70, VerticalAlignment = VerticalAlignment.Center };

        WeldalioIcon image_btn_tip = new WeldalioIcon("DrawingGroup.Tip");

        TextBox ImputTextbox;

        CheckBox FilterCheckgBox;

        CheckBox CuoHeCheckgBox;

        /// <summary>
        /// The reference prices stay NaN until DoRequestAsync reads them. Bid and ask go back to
        /// NaN in StopSubscribe and Clear, so rows are then painted without auction-match marking.
        /// </summary>
        Double preClose = Double.NaN;

        Double upperlim = Double.NaN;

        Double lowerlim = Double.NaN;

        Double bidprice1 = Double.NaN;

        Double askprice1 = Double.NaN;

        string CodeName = string.Empty;

        string _stopbrand = "";

        /// <summary>
        /// Chooses which cache lists are shown. It is Common while the filter box is unchecked, and
        /// FilterVolume or FilterMoney follows the combo box selection.
        /// </summary>
        private BidMode CurrentMode = BidMode.Common;

        /// <summary>
        /// Fields requested once per security in DoRequestAsync. Best bid/ask prices are fetched
        /// separately by DoPrice1RequestAsync.
        /// </summary>
        private List<QuoteField> FieldsList = new List<QuoteField>()
        {
            QuoteFields.security_name,
            QuoteFields.upperlim,
            QuoteFields.lowerlim,
            QuoteFields.prev_close,
        };

        /// <summary>
        /// The tips are bottom-centred overlays placed over each list in a Grid. ShowTipMessage
        /// shows them when rows arrive while the user is scrolled away from the newest rows, and
        /// clicking a tip scrolls to the end.
        /// </summary>
        Border TipOrderborder = new Border() { CornerRadius = new CornerRadius(3), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom, Visibility = Visibility.Collapsed };
        Border TipCheDanborder = new Border() { CornerRadius = new CornerRadius(3), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom, Visibility = Visibility.Collapsed };
        TextBlock TipOrderBlock = new TextBlock() { Padding = new Thickness(5, 2, 5, 2) };
        TextBlock TipCheDanBlock = new TextBlock() { Padding = new Thickness(5, 2, 5, 2) };

        /// <summary>
        /// The last content widths minus the scrollbar, kept so that a size handler called with
        /// null arguments can reuse them.
        /// </summary>
        double LeftWidth;
        double RightWidth;

        private int _FirstOrderIndex = 0;
        /// <summary>
        /// The setter clamps to the range 0 through WTManger.maximum and then repaints. For
        /// example, with maximum 50, a value of 60 becomes 50 and -3 becomes 0. Every assignment
        /// repaints, even one that does not change the value, and the event handlers rely on that.
        /// </summary>
        public int FirstOrderIndex
        {
            get { return _FirstOrderIndex; }
            set
            {
                _FirstOrderIndex = Math.Max(0, Math.Min(value, (int)WTManger.maximum));
                ShowOrderDataToView(_FirstOrderIndex, CurrentMode);
            }
        }

        private int _FirstCheDanIndex = 0;
        public int FirstCheDanIndex
        {
            get { return _FirstCheDanIndex; }
            set
            {
                _FirstCheDanIndex = Math.Max(0, Math.Min(value, (int)CDManger.maximum));
                ShowCheDanDataToView(_FirstCheDanIndex, CurrentMode);
            }
        }

        private int _ImputCount = 0;
        /// <summary>
        /// Every assignment pushes the threshold and the current mode to the caches. Assigning the
        /// property to itself, as the combo box handler does, re-applies the filter after only the
        /// mode changed.
        /// </summary>
        private int ImputCount
        {
            get { return _ImputCount; }
            set
            {
                _ImputCount = value;
                caches.UpdateConditionCache(value, CurrentMode);
            }
        }

        /// <summary>
        /// Passed to caches.StartRequestAsync. It only becomes true through the test checkbox that
        /// InitTitleBarDoc adds when IsCompanyUsers returns true.
        /// </summary>
        private bool isCheckNew = false;

        public override bool isLogicSealMember { get => true; set { } }

        /// <summary>
        /// Null, bad or unchanged securities are ignored. A new one is also handed to the caches,
        /// and the feed only restarts while visible; StartDataFeed first runs StopDataFeed, which
        /// wipes the previous security's rows and totals.
        /// </summary>
        public Security Security
        {
            get { return _security; }
            set
            {
                if (Security.IsNullOrBad(value) || _security == value)
                    return;
                _security = value;
                caches.security = value;

                if (IsVisible)
                {
                    TipOrderborder.Visibility = Visibility.Collapsed;
                    TipCheDanborder.Visibility = Visibility.Collapsed;
                    StartDataFeed();
                }
            }
        }


        /// <summary>
        /// Builds the title bar and both list halves, wires the cache events to UI updates, and
        /// prepares the refresh timer. The timer is not started here; DoRequestAsync starts it.
        /// </summary>
        public WeiTuoDetailBottomWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            // The UserControl shows MainDoc, which is filled only in the following lines, so the
            // control tree exists before the children are docked into it.
            Child = CreateDefaultLayout();

            InitTitleBarDoc();

            Border leftborder = InitLefLayout();
            Border rightborder = InitRightLayout();

            // Both halves dock left, and the right half fills what remains. The SizeChanged
            // handler below sets the left width to half the width minus 30, the sum of the
            // borders' horizontal margins (10+5+5+10). For example, a width of 830 gives a left
            // half of 400.
            DockPanel RLMainDoc = new DockPanel();
            RLMainDoc.AddChild(leftborder, Dock.Left);
            RLMainDoc.AddChild(rightborder, Dock.Left);


            MainDoc.AddChild(TitleBarDoc, Dock.Top);
            MainDoc.AddChild(RLMainDoc, Dock.Top);


            // The cache may raise this event off the UI thread, hence Dispatcher.Invoke. The
            // maximum becomes the full list count. If the first index already equals that maximum,
            // it is reassigned only to force a repaint; otherwise the scroll value jumps to the
            // maximum, and the binding plus ValueChanged set FirstOrderIndex. UpdateUi then
            // refreshes the limit totals.
            caches.UpdateWeiTuoChanged += () =>
            {
                Dispatcher.Invoke(() =>
                {
                    if (!IsVisible)
                        return;

                    List<BidData> OrderList = GetOrderListData(CurrentMode);
                    WTManger.maximum = OrderList.Count;

                    if (FirstOrderIndex == Convert.ToInt32(WTManger.maximum))
                        FirstOrderIndex = Convert.ToInt32(WTManger.maximum);
                    else
                        WTManger.value = WTManger.maximum;

                    UpdateUi();
                });
            };

            // The same flow for the cancellation list: set CDManger.maximum from the current list,
            // jump or repaint at the end, then refresh the limit totals. Nothing happens while the
            // widget is hidden.
            caches.UpdateCheDanChanged += () =>
            {
                Dispatcher.Invoke(() =>
                {
                    if (!IsVisible)
                        return;

                    List<BidData> CheDanDataList = GetCheDanListData(CurrentMode);
                    CDManger.maximum = CheDanDataList.Count;
                    if (FirstCheDanIndex == Convert.ToInt32(CDManger.maximum))
                        FirstCheDanIndex = Convert.ToInt32(CDManger.maximum);
                    else
                        CDManger.value = CDManger.maximum;
                    UpdateUi();
                });
            };

            // Incremental pushes go to ShowPushData, which decides between following the newest
            // rows and showing the tip, based on the counts carried in the event arguments.
            caches.UpdateWeiTuoUIPushChanged += (e) =>
            {
                Dispatcher.Invoke(() =>
                {
                    if (!IsVisible)
                        return;

                    ShowPushData(e);
                    UpdateUi();

                });
            };


            // RowHeight is measured once the theme fonts are available. Size handlers that run
            // before Loaded still divide by the default of 25.
            Loaded += (sender, e) => {
                var TestText = Theme.Fonts.MakeFormattedText(Helpers.TestStr7, Brushes.White, 14);
                RowHeight = TestText.Height + 4;
            };

            SetBackgroundKey(BrushKeys.F3);


            IsVisibleChanged += WeiTuoDetailBottomWidget_IsVisibleChanged;
            SizeChanged += (seder, e) =>
            {
                leftborder.Width = Math.Max(0, (ActualWidth - 30) / 2);
            };

            // A plain MouseDown subscription on the whole widget. OnMouseDoubleClick ignores
            // single clicks through e.ClickCount.
            MouseDown += OnMouseDoubleClick;
            RequestTimer.Interval = new TimeSpan(0, 0, 0, 2);
            RequestTimer.Tick += HandlerRequestTick;
        }

        /// <summary>
        /// When the widget becomes visible, the focused row in each list loses its highlight. The
        /// returned Index can index the pool directly because visible rows carry their own pool
        /// position as Index.
        /// </summary>
        private void WeiTuoDetailBottomWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var WTPanleList = GetPanleList(WrapModes.Order);
            int WTIndex = GetIndex(WTPanleList);
            if (WTIndex >= 0)
            {
                if ((bool)e.NewValue)
                    WTPanleList[WTIndex].UnFocus();
            }

            var CDPanleList = GetPanleList(WrapModes.CheDan);
            int CDIndex = GetIndex(CDPanleList);
            if (CDIndex >= 0)
            {
                if ((bool)e.NewValue)
                    CDPanleList[CDIndex].UnFocus();
            }
        }

        /// <summary>
        /// Builds the title bar: the limit totals on the left, and on the right the large-order
        /// filter made of a checkbox, a unit combo box, a threshold box and a unit label.
        /// </summary>
        void InitTitleBarDoc()
        {
            ZTWMValueLab.SetForegroundKey(BrushKeys.DataRise);
            DTWMLValueLab.SetForegroundKey(BrushKeys.DataFall);

            // The combo box and threshold box start disabled. Only the filter checkbox's Checked
            // handler enables them.
            FilterCheckgBox = new CheckBox() { Margin = new Thickness(5, 0, 12, 0), VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, IsTabStop = false, Content = "过滤大单" };

            ComboBox combox = new ComboBox() { Width = 70, IsEnabled = false, Margin = new Thickness(0, 6, 0, 6) };
            ComboBoxItem handitem = new ComboBoxItem() { Content = "手数" };
            ComboBoxItem cashitem = new ComboBoxItem() { Content = "金额" };
            combox.Items.Add(handitem);
            combox.Items.Add(cashitem);

            Label erlab = new Label() { Content = "大于", Margin = new Thickness(12, 0, 12, 0), VerticalAlignment = VerticalAlignment.Center };
            ImputTextbox = MakeTexBox();
            // Parsed on key up, so every edit re-filters immediately. Empty or unparsable text
            // leaves TryParse's result at 0, and IsFilterMode treats 0 as no filtering. For
            // example, typing "150" sends a threshold of 150.
            ImputTextbox.PreviewKeyUp += (sender, e) =>
            {
                TipOrderborder.Visibility = Visibility.Collapsed;
                TipCheDanborder.Visibility = Visibility.Collapsed;
                int count = 0;
                int.TryParse(ImputTextbox.Text, out count);
                ImputCount = count;
            };

            Label uintlab = new Label() { MinWidth = 50, Margin = new Thickness(12, 0, 0, 0), Content = "手", VerticalAlignment = VerticalAlignment.Center };
            // Ignored while the filter is unchecked. Index 0 filters by volume with the unit 手
            // (lots), and index 1 filters by money with the unit 万元. The threshold is then re-sent
            // with the new mode.
            combox.SelectionChanged += (sender, e) =>
            {
                if (!FilterCheckgBox.IsChecked.Value)
                    return;

                if (combox.SelectedIndex == 0)
                {
                    uintlab.Content = "手";
                    CurrentMode = BidMode.FilterVolume;
                }
                else if (combox.SelectedIndex == 1)
                {
                    uintlab.Content = "万元";
                    CurrentMode = BidMode.FilterMoney;
                }
                ImputCount = ImputCount;
            };
            // The filter box is still unchecked here, so this only sets the default selection
            // without changing the mode.
            combox.SelectedIndex = 0;

            // Unchecking returns to the unfiltered lists but keeps the typed threshold, so
            // checking again restores the same filter.
            FilterCheckgBox.Unchecked += (sender, e) =>
            {
                CurrentMode = BidMode.Common;
                ImputTextbox.IsEnabled = false;
                combox.IsEnabled = false;
                caches.UpdateConditionCache(ImputCount, CurrentMode);
            };

            FilterCheckgBox.Checked += (sender, e) =>
            {
                TipOrderborder.Visibility = Visibility.Collapsed;
                TipCheDanborder.Visibility = Visibility.Collapsed;
                ImputTextbox.IsEnabled = true;
                combox.IsEnabled = true;
                if (combox.SelectedIndex == 0)
                    CurrentMode = BidMode.FilterVolume;
                else if (combox.SelectedIndex == 1)
                    CurrentMode = BidMode.FilterMoney;

                caches.UpdateConditionCache(ImputCount, CurrentMode);
            };

            // Right-docked children are stacked inward from the right edge in the order added.
            // Left to right, the filter group therefore reads: checkbox, combo box, 大于, threshold,
            // unit.
            TitleBarDoc.AddChild(ZTWMLab,Dock.Left);
            TitleBarDoc.AddChild(ZTWMValueLab, Dock.Left);
            TitleBarDoc.AddChild(DTWMLab, Dock.Left);
            TitleBarDoc.AddChild(DTWMLValueLab, Dock.Left);

            TitleBarDoc.AddChild(uintlab, Dock.Right);
            TitleBarDoc.AddChild(ImputTextbox, Dock.Right);
            TitleBarDoc.AddChild(erlab, Dock.Right);
            TitleBarDoc.AddChild(combox, Dock.Right);
            TitleBarDoc.AddChild(FilterCheckgBox, Dock.Right);

            // The test checkbox starts checked with isCheckNew true. Without it, isCheckNew stays
            // false.
            if (RuntimeMonitor.Current.IsCompanyUsers())
            {
                var CxjCheckBox = new CheckBox() { Content = "只请求最新(测试)" };
                TitleBarDoc.AddChild(CxjCheckBox, Dock.Right);
                isCheckNew = true;
                CxjCheckBox.IsChecked = true;
                CxjCheckBox.Checked += (sender, e) => {
                    isCheckNew = true;
                };
                CxjCheckBox.Unchecked += (sender, e) => {
                    isCheckNew = false;
                };
            }
        }

        /// <summary>
        /// Builds the order half: a title row with the matching-marker option, the column header,
        /// the row wrap panel with a bound scrollbar, and the new-data tip overlaid on top.
        /// </summary>
        Border InitLefLayout()
        {
            WeldalioIcon about_icon = new WeldalioIcon("DrawingGroup.About") { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 5, 0) };

            WTHeaderPanle.TimeLab.Text = "委托时间";
            WTHeaderPanle.OrLab.Text = "方向";
            WTHeaderPanle.PriceLab.Text = "价格";
            WTHeaderPanle.CountLab.Text = "委托量";
            WTHeaderPanle.MoneyLab.Text = "金额";
            WTHeaderPanle.OtherLab.Text = "备注";
            WTScBar.DataContext = WTManger;
            WTScBar.Orientation = Orientation.Vertical;
            WTScBar.SmallChange = 1;

            // Binf Bar
            var bidvalue = new Binding("value") { Mode = BindingMode.TwoWay };
            WTScBar.SetBinding(ScrollBar.ValueProperty, bidvalue);
            var bidviewport_size = new Binding("viewport_size");
            WTScBar.SetBinding(ScrollBar.ViewportSizeProperty, bidviewport_size);
            Binding bidmaximum = new Binding("maximum");
            WTScBar.SetBinding(ScrollBar.MaximumProperty, bidmaximum);

            DockPanel Header = new DockPanel() { LastChildFill = false };
            Label WTLab = new Label() { Content = "挂单", FontWeight = FontWeights.Bold, Margin = new Thickness(10, 2, 0, 2) };
            WTLab.SetForegroundKey(BrushKeys.DataUnchanged);
            Label WTLab1 = new Label() { Content = "（双击追踪）", VerticalAlignment = VerticalAlignment.Center };

            // Truncates the double scroll value to an int; the FirstOrderIndex setter then clamps
            // and repaints.
            WTScBar.ValueChanged += (object sender, RoutedPropertyChangedEventArgs<double> e) => {
                FirstOrderIndex = (int)e.NewValue;
            };


            // Checked by default. Unchecking stops the bid/ask subscription, resets those prices
            // to NaN and repaints, so rows lose their marking. Checking fetches the prices again
            // and resubscribes.
            CuoHeCheckgBox = new CheckBox() { Margin = new Thickness(5, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, IsTabStop = false, Content = "标记可能被撮合的集合竞价委托单", IsChecked = true };
            CuoHeCheckgBox.Unchecked += (sender, e) =>
                {
                    StopSubscribe();
                    ShowOrderDataToView(FirstOrderIndex, CurrentMode);
                };
            CuoHeCheckgBox.Checked += (sender, e) =>
                {
                    DoPrice1RequestAsync();
                };

            image_btn_tip.VerticalAlignment = VerticalAlignment.Center;
            image_btn_tip.Margin = new Thickness(5, 0, 15, 0);
            image_btn_tip.VerticalAlignment = VerticalAlignment.Center;
            TextBlock ToolTipText = new TextBlock() { Text = "可能被撮合的委托单，是根据集合竞价的撮合价格反向推算预估的（用红、绿块标识）。由于未计算撤单等因素，有一定误差，结果仅供参考", TextWrapping = TextWrapping.Wrap, Width = 200 };

            image_btn_tip.ToolTip = ToolTipText;

            Header.AddChild(WTLab, Dock.Left);
            Header.AddChild(WTLab1, Dock.Left);
            Header.AddChild(image_btn_tip, Dock.Right);
            Header.AddChild(CuoHeCheckgBox, Dock.Right);

            DockPanel WTcontent = new DockPanel();

            // The scrollbar is docked first, so the header and rows share the width left beside
            // it.
            DockPanel WTScBarNotDoc = new DockPanel();
            WTScBarNotDoc.AddChild(WTScBar, Dock.Right);
            WTScBarNotDoc.AddChild(WTHeaderPanle, Dock.Top);
            WTScBarNotDoc.AddChild(WrapWeiTuoPanel, Dock.Top);

            WTcontent.AddChild(WTScBarNotDoc, Dock.Top);


            // Keys are caught on the focusable wrap panel, wheel input on the whole content, and
            // left clicks on the rows for selection.
            WrapWeiTuoPanel.PreviewKeyDown += LeftGridKeyDown;
            WTcontent.PreviewMouseWheel += LeftOnMouseWheel;
            WrapWeiTuoPanel.PreviewMouseLeftButtonDown += WetTuoOnMouseLeftButtonDown;

            TipOrderborder.SetBackgroundKey(BrushKeys.T2);
            TipOrderBlock.SetForegroundKey(BrushKeys.C2);
            TipOrderBlock.Text = "有新的委托挂单信息，点击查看";
            TipOrderborder.Child = TipOrderBlock;
            // Scrolling to the maximum makes the setter clamp FirstOrderIndex to the list end. The
            // repaint hides the tip once the first index equals the count minus ViewCount.
            TipOrderborder.PreviewMouseDown += (sender, e) =>
                {
                    WTManger.value = WTManger.maximum;
                };

            WTcontent.SetBackgroundKey(BrushKeys.F1);
            Grid grid = new Grid();
            grid.Children.Add(WTcontent);
            grid.Children.Add(TipOrderborder);

            Border WrapWTPanleBorder = new Border() { BorderThickness = new Thickness(1), Margin = new Thickness(10, 0, 5, 0) };
            WrapWTPanleBorder.SetBorderBrushKey(BrushKeys.L2);
            WrapWTPanleBorder.Child = grid;
            // The outer border's size drives the row count and pool growth in
            // LeftContent_SizeChanged.
            WrapWTPanleBorder.SizeChanged += LeftContent_SizeChanged;
            return WrapWTPanleBorder;
        }

        /// <summary>
        /// Mirrors InitLefLayout for cancellations. The last header column shows the original order
        /// time instead of a remark.
        /// </summary>
        Border InitRightLayout()
        {
            CDHeaderPanle.TimeLab.Text = "撤单时间";
            CDHeaderPanle.OrLab.Text = "方向";
            CDHeaderPanle.PriceLab.Text = "价格";
            CDHeaderPanle.CountLab.Text = "委托量";
            CDHeaderPanle.MoneyLab.Text = "金额";
            CDHeaderPanle.OtherLab.Text = "委托时间";

            CDScBar.DataContext = CDManger;
            CDScBar.Orientation = Orientation.Vertical;
            CDScBar.SmallChange = 1;
            // Binf Bar
            var cdvalue = new Binding("value") { Mode = BindingMode.TwoWay };
            CDScBar.SetBinding(ScrollBar.ValueProperty, cdvalue);
            var cdviewport_size = new Binding("viewport_size");
            CDScBar.SetBinding(ScrollBar.ViewportSizeProperty, cdviewport_size);
            Binding cdmaximum = new Binding("maximum");
            CDScBar.SetBinding(ScrollBar.MaximumProperty, cdmaximum);
            // Truncates the double scroll value to an int; the FirstCheDanIndex setter clamps and
            // repaints.
            CDScBar.ValueChanged += (object sender, RoutedPropertyChangedEventArgs<double> e) =>
                {
                    FirstCheDanIndex = (int)e.NewValue;
                };

            DockPanel WTHeader = new DockPanel();
            Label WTLab = new Label() { Content = "撤单", FontWeight = FontWeights.Bold, Margin = new Thickness(10, 2, 0, 2) };
            WTLab.SetForegroundKey(BrushKeys.DataUnchanged);
            Label Jhhjlab = new Label() { Content = "（9:20-9.25禁止撤单）", VerticalAlignment = VerticalAlignment.Center };

            WTHeader.AddChild(WTLab, Dock.Left);
            WTHeader.AddChild(Jhhjlab, Dock.Left);

            DockPanel WTScBarNotDoc = new DockPanel();
            WTScBarNotDoc.AddChild(CDScBar, Dock.Right);
            WTScBarNotDoc.AddChild(CDHeaderPanle, Dock.Top);
            WTScBarNotDoc.AddChild(WrapCheDanPanel, Dock.Top);

            DockPanel WTcontent = new DockPanel();

            WTcontent.AddChild(WTScBarNotDoc, Dock.Top);

            // For this list, keys are caught on the content DockPanel, while wheel and click go to
            // the wrap panel.
            WTcontent.PreviewKeyDown += RightGridKeyDown;
            WrapCheDanPanel.PreviewMouseWheel += RightOnMouseWheel;
            WrapCheDanPanel.PreviewMouseLeftButtonDown += CheDanOnMouseLeftButtonDown;


            TipCheDanborder.SetBackgroundKey(BrushKeys.T2);
            TipCheDanBlock.SetForegroundKey(BrushKeys.C2);
            TipCheDanBlock.Text = "有新的委托撤单信息，点击查看";
            TipCheDanborder.Child = TipCheDanBlock;
            // Same as the order tip: jump to the maximum, and the repaint hides the tip when the
            // view reaches the end.
            TipCheDanborder.PreviewMouseDown += (sender, e) =>
            {
                CDManger.value = CDManger.maximum;
            };

            WTcontent.SetBackgroundKey(BrushKeys.F1);
            Grid WTgrid = new Grid();
            WTgrid.Children.Add(WTcontent);
            WTgrid.Children.Add(TipCheDanborder);

            Border WTBorder = new Border() { BorderThickness = new Thickness(1), Margin = new Thickness(5, 0, 10, 0) };
            WTBorder.SetBorderBrushKey(BrushKeys.L2);
            WTBorder.Child = WTgrid;
            WTBorder.SizeChanged += RightContent_SizeChanged;
            return WTBorder;
        }

        #region Wrap事件
        /// <summary>
        /// PageUp and PageDown move by ViewCount rows and the arrows by one. Every key ends marked
        /// handled, so none reaches an outer handler.
        /// </summary>
        private void LeftGridKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Left) || (e.Key == Key.Right))
            {
                e.Handled = true;
            }
            if (e.Key == Key.PageUp)
                DoKeyUp(ViewCount, WrapModes.Order);
            else if (e.Key == Key.PageDown)
                DoKeyDown(ViewCount, WrapModes.Order);
            else if (e.Key == Key.Up)
                DoKeyUp(1, WrapModes.Order);
            else if (e.Key == Key.Down)
                DoKeyDown(1, WrapModes.Order);

            e.Handled = true;
        }

        /// <summary>
        /// Each wheel event moves one row whatever the Delta size, capped at ViewCount - 1. For
        /// example, with ViewCount 1 the step becomes 0 and the focus stays where it is.
        /// </summary>
        private void LeftOnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var key = e.Delta < 0 ? Key.Down : Key.Up;
            var count = 1;
            if (count >= ViewCount)
                count = ViewCount - 1;
            if (key == Key.Up)
                DoKeyUp(count, WrapModes.Order);
            else
                DoKeyDown(count, WrapModes.Order);

            e.Handled = true;
        }

        /// <summary>
        /// Clears the current selection, then hit-tests every visible row at the mouse position
        /// converted into that row's coordinates. The first hit row is focused and the wrap panel
        /// takes keyboard focus so the key handler gets later keys; every other row is unfocused.
        /// </summary>
        private void WetTuoOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool isOne = false;
            var WTPanleList = GetPanleList(WrapModes.Order);
            int WTIndex = GetIndex(WTPanleList);
            if (WTIndex >= 0)
            {
                WTPanelesList[WTIndex].UnFocus();
            }
            foreach (var item in WTPanelesList)
            {
                if (item.Visibility == Visibility.Visible)
                {
                    Point p2 = item.TranslatePoint(new Point(0, 0), this);
                    Point p = Mouse.GetPosition(this);
                    var a = item.InputHitTest(new Point(p.X - p2.X, p.Y - p2.Y));
                    if (null != a)
                    {
                        if (!isOne)
                        {
                            item.SetFocus();
                            isOne = true;
                            WrapWeiTuoPanel.Focus();
                        }
                        else
                            item.UnFocus();
                    }
                    else
                        item.UnFocus();
                }
            }
        }

        /// <summary>
        /// Handles a double click anywhere on the widget by hit-testing only the order rows. A hit
        /// row opens its track window at the mouse position in screen coordinates, and the click is
        /// reported through SendActionInPage.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount < 2)
                return;
            bool isOne = false;
            var WTPanleList = GetPanleList(WrapModes.Order);
            int WTIndex = GetIndex(WTPanleList);
            if (WTIndex >= 0)
            {
                WTPanelesList[WTIndex].UnFocus();
            }
            foreach (var item in WTPanelesList)
            {
                if (item.Visibility == Visibility.Visible)
                {
                    Point p2 = item.TranslatePoint(new Point(0, 0), this);
                    Point p_inbottom = Mouse.GetPosition(this);
                    var a = item.InputHitTest(new Point(p_inbottom.X - p2.X, p_inbottom.Y - p2.Y));
                    var p = PointToScreen(p_inbottom);
                    if (null != a)
                    {
                        if (!isOne)
                        {
                            item.ShowTrackWindow( this,p);
                            WeldalioBratenor.Current.SendActionInPage(24961, BratenorInputDevice.Normal, BratenorUserInput.Click, BratenorBurying.NA, "个股页面", "委托明细", "追踪弹窗");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same key mapping as the order list, applied to the cancellation rows, with every key
        /// marked handled.
        /// </summary>
        private void RightGridKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Left) || (e.Key == Key.Right))
            {
                e.Handled = true;
            }
            if (e.Key == Key.PageUp)
                DoKeyUp(ViewCount, WrapModes.CheDan);
            else if (e.Key == Key.PageDown)
                DoKeyDown(ViewCount, WrapModes.CheDan);
            else if (e.Key == Key.Up)
                DoKeyUp(1, WrapModes.CheDan);
            else if (e.Key == Key.Down)
                DoKeyDown(1, WrapModes.CheDan);
            e.Handled = true;
        }

        /// <summary>
        /// One cancellation row per wheel event, capped at ViewCount - 1, as on the order side.
        /// </summary>
        private void RightOnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var key = e.Delta < 0 ? Key.Down : Key.Up;
            var count = 1;
            if (count >= ViewCount)
                count = ViewCount - 1;
            if (key == Key.Up)
                DoKeyUp(count, WrapModes.CheDan);
            else
                DoKeyDown(count, WrapModes.CheDan);

            e.Handled = true;
        }

        /// <summary>
        /// Single-row selection for the cancellation list using the same hit test as the order
        /// list. Focus goes to the cancellation wrap panel.
        /// </summary>
        private void CheDanOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool isOne = false;
            var CDPanleList = GetPanleList(WrapModes.CheDan);
            int CDIndex = GetIndex(CDPanleList);
            if (CDIndex >= 0)
            {
                CDPanelesList[CDIndex].UnFocus();
            }
            foreach (var item in CDPanelesList)
            {
                if (item.Visibility == Visibility.Visible)
                {
                    Point p2 = item.TranslatePoint(new Point(0, 0), this);
                    Point p = Mouse.GetPosition(this);
                    var a = item.InputHitTest(new Point(p.X - p2.X, p.Y - p2.Y));
                    if (null != a)
                    {
                        if (!isOne)
                        {
                            item.SetFocus();
                            isOne = true;
                            WrapCheDanPanel.Focus();
                        }
                        else
                            item.UnFocus();
                    }
                    else
                        item.UnFocus();
                }
            }
        }


        /// <summary>
        /// Needs a focused row; without one it does nothing. If the new position stays inside the
        /// pool, focus simply moves. Otherwise the list scrolls by -count and focus lands on row 0.
        /// For example, with focus on row 2 and PageUp at ViewCount 10, NewIndex is -8, so the
        /// scroll value drops by 10 and row 0 is focused.
        /// </summary>
        void DoKeyUp(int count, WrapModes wrapmode)
        {
            var PanleList = GetPanleList(wrapmode);
            int Index = GetIndex(PanleList);
            if (Index < 0)
                return;

            int NewIndex = Index - count;
            if (NewIndex >= 0 && NewIndex < PanleList.Count)
            {
                PanleList[Index].UnFocus();
                PanleList[NewIndex].SetFocus();
            }
            else
            {
                SetFirstIndex(wrapmode, -count);
                PanleList[Index].UnFocus();
                PanleList[0].SetFocus();
            }

        }

        /// <summary>
        /// Bounds the move by ViewCount rather than by the pool size, so collapsed pool rows are
        /// never focused. For example, with ViewCount 10 and focus on row 9, Down gives 10, so the
        /// list scrolls by one and row 9 stays focused.
        /// </summary>
        void DoKeyDown(int count, WrapModes wrapmode)
        {
            var PanleList = GetPanleList(wrapmode);
            int Index = GetIndex(PanleList);
            if (Index < 0)
                return;

            int NewIndex = Index + count;
            if (NewIndex < ViewCount)
            {
                PanleList[Index].UnFocus();
                PanleList[NewIndex].SetFocus();
            }
            else
            {
                SetFirstIndex(wrapmode, count);
                PanleList[Index].UnFocus();
                PanleList[ViewCount - 1].SetFocus();
            }
        }

        /// <summary>
        /// Returns the Index stored on the first focused row, or -1 when none is focused.
        /// </summary>
        private int GetIndex(List<OrderPanel> PanleList)
        {
            foreach (var item in PanleList)
            {
                if (item.IsFocus)
                {
                    return (int)item.Index;
                }
            }
            return -1;
        }
        #endregion

        #region Request
        private async void DoRequestAsync()
        {
            // Everything from the previous security is cleared and push jobs and the timer stop
            // before the new snapshot is awaited. A reply without this security leaves the feed
            // stopped.
            StopDataFeed();
            Logger.Warning("****请求昨收****");
            var result = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { Security }, FieldsList));
            var DataDic = result.Data;
            if (!DataDic.ContainsKey(Security))
            {
                Logger.Warning("****stop****");
                return;
            }
            var PreViewDic = DataDic[Security];
            if (PreViewDic.ContainsKey(QuoteFields.prev_close))
                PreViewDic[QuoteFields.prev_close].TryValueAsDouble(out preClose);

            if (PreViewDic.ContainsKey(QuoteFields.upperlim))
                PreViewDic[QuoteFields.upperlim].TryValueAsDouble(out upperlim);

            if (PreViewDic.ContainsKey(QuoteFields.lowerlim))
                PreViewDic[QuoteFields.lowerlim].TryValueAsDouble(out lowerlim);

            if (PreViewDic.ContainsKey(QuoteFields.bid_price_1))
                PreViewDic[QuoteFields.bid_price_1].TryValueAsDouble(out bidprice1);

            if (PreViewDic.ContainsKey(QuoteFields.ask_price_1))
                PreViewDic[QuoteFields.ask_price_1].TryValueAsDouble(out askprice1);

            // Read without a ContainsKey check, unlike the prices above.
            CodeName = PreViewDic[QuoteFields.security_name].ValueAsString();
            // The cache requests start only after the reference prices are stored, so rows and
            // limit totals painted from cache events can use them.
            caches.StartRequestAsync(isCheckNew);
            if (CuoHeCheckgBox.IsChecked.Value)
                DoPrice1RequestAsync();
            // Stop followed by Start restarts the two-second interval from now.
            RequestTimer.Stop();
            RequestTimer.Start();
            return;
        }

        /// <summary>
        /// Reads best bid and ask once and repaints with them. It then replaces any earlier push
        /// jobs with a new subscription, but only while visible. Each job is kept in Price1PushJob
        /// so PushStop and StopSubscribe can stop it later.
        /// </summary>
        private async void DoPrice1RequestAsync()
        {
            var Fields = new List<QuoteField>
            {
                QuoteFields.bid_price_1,
                QuoteFields.ask_price_1
            };
            var bs_response = await NewProtocol.DataCenter.RequestRealtimeV2(Security, Fields);
            var reply = new RealtimeReplyData(bs_response, null);
            bs_response.Reset();
            var DataDic = reply.data;
            if (!DataDic.ContainsKey(Security))
            {
                return;
            }
            var PreViewDic = DataDic[Security];
            if (PreViewDic.ContainsKey(QuoteFields.bid_price_1))
                PreViewDic[QuoteFields.bid_price_1].TryValueAsDouble(out bidprice1);

            if (PreViewDic.ContainsKey(QuoteFields.ask_price_1))
                PreViewDic[QuoteFields.ask_price_1].TryValueAsDouble(out askprice1);

            ShowOrderDataToView(FirstOrderIndex, CurrentMode);
            PushStop();
            if (IsVisible)
            {
                var pusbjion = NewProtocol.DataCenter.SubscribeRealtimeV2(Security, Fields);
                pusbjion.Pushed += Price1PushJob_Pushed;
                Price1PushJob.Add(pusbjion);
            }
        }

        /// <summary>
        /// May run off the UI thread, so only the price fields are written here and the repaint is
        /// sent through Dispatcher.Invoke. Pushes for other securities are skipped, and parse
        /// failures are logged and dropped.
        /// </summary>
        private void Price1PushJob_Pushed(DataPushJob push_job, DataResponse data_response)
        {
            var changes = (data_response as DataResponseV2).AsPushChanged();
            if (changes.ContainsKey(Security))
            {
                // data
                var push = data_response as DataResponseV2;
                var data_dictionary = new GenericSubscribePushData(push).find_data_by_security(Security);
                if (data_dictionary == null)
                {
                    return;
                }
                try
                {
                    // A push may lack one of the two prices, so each is read only when present.
                    if (data_dictionary.ContainsKey(QuoteFields.bid_price_1))
                        bidprice1 = data_dictionary[QuoteFields.bid_price_1].ValueAsDouble();
                    if (data_dictionary.ContainsKey(QuoteFields.ask_price_1))
                        askprice1 = data_dictionary[QuoteFields.ask_price_1].ValueAsDouble();
                    Dispatcher.Invoke(() => {
                        ShowOrderDataToView(FirstOrderIndex, CurrentMode);
                    });
                }
                catch (Exception ex)
                {
                    Logger.Warning("****一档价格推送解析失败****" + ex.Message);
                }
            }
        }
        #endregion

        #region 标记撮合数据
        /// <summary>
        /// Ends auction-match marking: the subscriptions stop and bid/ask go back to NaN, so the
        /// next repaint draws rows unmarked.
        /// </summary>
        void StopSubscribe()
        {
            Price1PushJob?.Stop();
            Price1PushJob.Clear();

            bidprice1 = Double.NaN;
            askprice1 = Double.NaN;
        }
        #endregion

        #region 动态UI

        public UserControl CreateDefaultLayout()
        {
            var user_control = new UserControl();

            user_control.SetDefaultFontConfig();
            user_control.Content = MainDoc;
            return user_control;
        }

        /// <summary>
        /// Row i shows list item value + i, and rows past the list end are cleared; the loop also
        /// stops at the pool size. For example, with 120 items, ViewCount 20 and a first index of
        /// 100, items 100 to 119 are shown and the tip is hidden because 100 equals 120 - 20.
        /// </summary>
        private void ShowOrderDataToView(int value, BidMode mode)
        {
            var CurDataLst = GetOrderListData(mode);
            for (int i = 0; i < ViewCount; i++)
            {
                if (i >= WTPanelesList.Count)
                    return;
                var count = CurDataLst.Count;
                var OrderPanel = WTPanelesList[i];
                var NewIndex = i + value;
                if (NewIndex < count)
                {
                    // Each row receives the previous close, the limits, best bid/ask and the
                    // marker flag, which it needs to decide its own colouring and marking.
                    OrderPanel.SetOrderDataAsync(Security, CurDataLst[NewIndex], preClose, upperlim, lowerlim, bidprice1, askprice1, CuoHeCheckgBox.IsChecked.Value);
                }
                else
                {
                    OrderPanel.ClearAll();
                }
            }

            if (FirstOrderIndex == (CurDataLst.Count - ViewCount))
            {
                TipOrderborder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The cancellation counterpart of ShowOrderDataToView. Prices use the market's decimal
        /// digits when market info is available and 2 otherwise.
        /// </summary>
        private void ShowCheDanDataToView(int value, BidMode mode)
        {
            var CurDataLst = GetCheDanListData(mode);
            for (int i = 0; i < ViewCount; i++)
            {
                if (i >= CDPanelesList.Count)
                    return;
                var count = CurDataLst.Count;
                var OrderPanel = CDPanelesList[i];
                var NewIndex = i + value;
                if (NewIndex < count)
                {
                    uint DecimalDigits = 2;
                    if (!Security.IsBad() && !Security.Market.IsBad() && Security.Market.Info != null)
                        DecimalDigits = Security.Market.Info.DecimalDigits;
                    OrderPanel.SetChedanData(CurDataLst[NewIndex], preClose, DecimalDigits);
                }
                else
                {
                    OrderPanel.ClearAll();
                }
            }

            if (FirstCheDanIndex == (CurDataLst.Count - ViewCount))
            {
                TipCheDanborder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Net volume at a limit price is the order volume minus the cancelled volume at that
        /// price, and the amount is that net volume times the price times ShareCountPerUnit. For
        /// example, a net 1,000 units at 11.00 with 100 shares per unit gives 1,100,000. A zero or
        /// negative net leaves the previous label text.
        /// </summary>
        void UpdateUi()
        {
            //涨停委买额
            var ZTWMOrderData = caches.FindFromWeiTuoDic(upperlim);
            var ZTWMCheDanData = caches.FindFromCheDanDic(upperlim);
            if (ZTWMOrderData != null)
            {
                var VolumeValue = ZTWMOrderData.Volume;
                if (ZTWMCheDanData != null)
                    VolumeValue -= ZTWMCheDanData.Volume;
                if (VolumeValue > 0)
                    ZTWMValueLab.Content = BidData.StringNumber(VolumeValue * upperlim * (int)Security.Market.Info.ShareCountPerUnit, 2);
            }


            //跌停委卖额
            var DTWMOrderData = caches.FindFromWeiTuoDic(lowerlim, false);
            var DTWMCheDanData = caches.FindFromCheDanDic(lowerlim, false);
            if (DTWMOrderData != null)
            {
                var VolumeValue = DTWMOrderData.Volume;
                if (DTWMCheDanData != null)
                    VolumeValue -= DTWMCheDanData.Volume;
                if (VolumeValue > 0)
                    DTWMLValueLab.Content = BidData.StringNumber(VolumeValue * lowerlim * (int)Security.Market.Info.ShareCountPerUnit, 2);
            }
        }

        /// <summary>
        /// Rows are whole multiples of RowHeight: a height of 310 with RowHeight 20 gives 15 rows,
        /// each stretched to 20.67. The pool grows to ViewCount, visible rows are renumbered, the
        /// view jumps to the newest rows (a negative start clamps to 0), and the scrollbar viewport
        /// is updated.
        /// </summary>
        private void LeftContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var height = WrapWeiTuoPanel.ActualHeight;
            double width = 0;
            double scrollwidth = 0;
            scrollwidth = Weldalio.UI.Theme.Doubles["ScrollBar.Width"];

            // A null argument reuses the last stored width instead of reading a new size.
            if (e == null)
            {
                width = LeftWidth;
            }
            else
            {
                width = e.NewSize.Width - scrollwidth;
                LeftWidth = width;
            }

            if (height <= 0 || width <= 0)
                return;
            var rowcount = (int)(height / RowHeight);
            var listcount = (int)(width / SigWidth) == 0 ? 1 : (int)(width / SigWidth);
            listcount = 1;
            if (rowcount <= 0 || listcount <= 0)
                return;

            ViewCount = (int)(height / RowHeight);

            var w = width / listcount;
            var h = height / rowcount;

            ViewCount = rowcount * listcount;

            // Fixed item sizes make the vertical WrapPanel lay the rows out as equal-height cells.
            WrapWeiTuoPanel.ItemWidth = w;
            WrapWeiTuoPanel.ItemHeight = h;

            if (ViewCount >= 0)
            {
                if (ViewCount > WTPanelesList.Count)
                {
                    Helpers.LoopAction(ViewCount - WTPanelesList.Count, () =>
                    {
                        var OrderPanel = new OrderPanel();
                        WTPanelesList.Add(OrderPanel);
                        WrapWeiTuoPanel.Children.Add(OrderPanel);
                    });
                }

                int index = 0;
                foreach (var item in WTPanelesList)
                {
                    if (index < ViewCount)
                    {
                        item.Visibility = Visibility.Visible;
                        item.Index = index;
                    }
                    else
                    {
                        item.Visibility = Visibility.Collapsed;
                        item.Index = -1;
                    }
                    index++;
                }
                // The first index is set to the list count minus ViewCount, which shows the newest
                // rows after every resize.
                FirstOrderIndex = GetOrderListData(CurrentMode).Count - ViewCount;
                WTManger.viewport_size = ViewCount;
            }
        }

        /// <summary>
        /// The cancellation counterpart of LeftContent_SizeChanged. It also overwrites the shared
        /// ViewCount from the right panel's height.
        /// </summary>
        private void RightContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var height = WrapCheDanPanel.ActualHeight;

            double width = 0;
            double scrollwidth = 0;
            scrollwidth = Weldalio.UI.Theme.Doubles["ScrollBar.Width"];

            if (e == null)
            {
                width = RightWidth;
            }
            else
            {
                width = e.NewSize.Width - scrollwidth;
                RightWidth = width;
            }

            if (height <= 0 || width <= 0)
                return;
            var rowcount = (int)(height / RowHeight);
            var listcount = (int)(width / SigWidth) == 0 ? 1 : (int)(width / SigWidth);
            listcount = 1;
            if (rowcount <= 0 || listcount <= 0)
                return;

            ViewCount = (int)(height / RowHeight);

            var w = width / listcount;
            var h = height / rowcount;

            ViewCount = rowcount * listcount;

            WrapCheDanPanel.ItemWidth = w;
            WrapCheDanPanel.ItemHeight = h;
            if (ViewCount >= 0)
            {
                if (ViewCount > CDPanelesList.Count)
                {
                    Helpers.LoopAction(ViewCount - CDPanelesList.Count, () =>
                    {
                        var OrderPanel = new OrderPanel();
                        CDPanelesList.Add(OrderPanel);
                        WrapCheDanPanel.Children.Add(OrderPanel);
                    });
                }

                int index = 0;
                foreach (var item in CDPanelesList)
                {
                    if (index < ViewCount)
                    {
                        item.Visibility = Visibility.Visible;
                        item.Index = index;
                    }
                    else
                    {
                        item.Visibility = Visibility.Collapsed;
                        item.Index = -1;
                    }
                    index++;
                }
                // As on the order side, a resize shows the newest cancellations.
                FirstCheDanIndex = GetCheDanListData(CurrentMode).Count - ViewCount;
                CDManger.viewport_size = ViewCount;
            }
        }

        /// <summary>
        /// Limits the threshold to at most four digits: input methods are off, spaces and
        /// non-numeric text are rejected, and a leading 0 is refused, so values from 1 to 9999 can
        /// be typed.
        /// </summary>
        public TextBox MakeTexBox()
        {
            var box = new TextBox() { Text = "", Width = 70, IsTabStop = false, IsEnabled = false, MaxLength = 4, VerticalAlignment = VerticalAlignment.Center };
            InputMethod.SetIsInputMethodEnabled(box, false);
            box.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                }
            };
            box.PreviewTextInput += (sender, e) =>
            {
                if (!Misc.formulas.isNumberic(e.Text))
                {
                    e.Handled = true;
                }
                if (box.Text.Length == 0 && e.Text == "0")
                {
                    box.Text = "";
                    e.Handled = true;
                }
            };
            return box;
        }

        /// <summary>
        /// Maps the session codes O0, T0 and C0 to the pre-open call auction, continuous trading
        /// and closing call auction labels. Any other code returns an empty string.
        /// </summary>
        string GetJiHeShowStr(string stopbrand)
        {
            if (stopbrand == "O0")
                return "（盘前集合竞价）";
            else if (stopbrand == "T0")
                return "（连续竞价）";
            else if (stopbrand == "C0")
                return "（收盘集合竞价）";

            return "";
        }

        private List<OrderPanel> GetPanleList(WrapModes wrapmode)
        {
            if (wrapmode.Equals(WrapModes.Order))
            {
                return WTPanelesList;
            }
            else
            {
                return CDPanelesList;
            }
        }
        /// <summary>
        /// Moves the bound scroll value. ValueChanged then sets the first index, and its setter
        /// clamps the result into range.
        /// </summary>
        private void SetFirstIndex(WrapModes wrapmode, int count)
        {
            if (wrapmode.Equals(WrapModes.Order))
            {
                WTManger.value = WTManger.value + count;
            }
            else
            {
                CDManger.value = CDManger.value + count;
            }
        }

        /// <summary>
        /// Chooses the list from CurrentMode: the volume-filtered list, the money-filtered list, or
        /// the full order list.
        /// </summary>
        private List<BidData> GetOrderListData(BidMode mode)
        {
            List<BidData> CurDataLst = new List<BidData>();
            if (CurrentMode.Equals(BidMode.FilterVolume))
            {
                CurDataLst = caches.FilterOrderDataVolume;
            }
            else if (CurrentMode.Equals(BidMode.FilterMoney))
            {
                CurDataLst = caches.FilterOrderDataMoney;
            }
            else
            {
                CurDataLst = caches.OrderData;
            }
            return CurDataLst;
        }

        /// <summary>
        /// Chooses the cancellation list from the mode argument, the same way as for orders.
        /// </summary>
        private List<BidData> GetCheDanListData(BidMode mode)
        {
            List<BidData> CurDataLst = new List<BidData>();
            if (mode.Equals(BidMode.FilterVolume))
            {
                CurDataLst = caches.FilterCheDanDataVolume;
            }
            else if (mode.Equals(BidMode.FilterMoney))
            {
                CurDataLst = caches.FilterCheDanDataMoney;
            }
            else
            {
                CurDataLst = caches.CheDanData;
            }
            return CurDataLst;
        }

        /// <summary>
        /// The start index of the newest rows is DataCount - ViewCount. The view follows the new
        /// rows if it was at the old end before this push, or if that end index is no larger than
        /// the push count. Otherwise a non-empty push shows the tip. For example, with 105 rows,
        /// ViewCount 20 and 5 pushed, the end is 85: a view at 80 follows, while a view at 40 gets
        /// the tip.
        /// </summary>
        private void ShowPushData(PushArgs e)
        {
            int maximum = e.DataCount - ViewCount;
            if (e.PushType == BidPushType.Weituo)
            {
                WTManger.maximum = e.DataCount;
                if (FirstOrderIndex == (maximum - e.PushCount) || maximum <= e.PushCount)
                {
                    if (FirstOrderIndex == Convert.ToInt32(WTManger.maximum))
                        FirstOrderIndex = Convert.ToInt32(WTManger.maximum);
                    else
                        WTManger.value = maximum;
                }
                else
                {
                    if (e.PushCount > 0)
                        ShowTipMessage(TipOrderborder);
                }
            }
            else if (e.PushType == BidPushType.Chedan)
            {
                CDManger.maximum = e.DataCount;
                if (FirstCheDanIndex == (maximum - e.PushCount) || maximum <= e.PushCount)
                {
                    if (FirstCheDanIndex == Convert.ToInt32(CDManger.maximum))
                        FirstCheDanIndex = Convert.ToInt32(CDManger.maximum);
                    else
                        CDManger.value = maximum;
                }
                else
                {
                    if (e.PushCount > 0)
                        ShowTipMessage(TipCheDanborder);
                }
            }
        }

        /// <summary>
        /// Returns early while the tip is showing, so repeated pushes do not restart the animation.
        /// Otherwise the tip slides up from its own height to 0 over one second.
        /// </summary>
        private void ShowTipMessage(Border border)
        {
            if (border.Visibility == Visibility.Visible)
                return;
            border.Visibility = Visibility.Visible;
            TranslateTransform trans = new TranslateTransform();
            DoubleAnimation anima = new DoubleAnimation();
            Duration duration = new Duration(TimeSpan.FromSeconds(1));
            border.RenderTransform = trans;
            trans.Y = border.ActualHeight;
            anima.To = 0;
            anima.Duration = duration;
            //使用dependencyproperty类的beginanimation方法给控件属性添加动画
            trans.BeginAnimation(TranslateTransform.YProperty, anima);
        }

        /// <summary>
        /// Filtering counts as active only when the mode is not Common and the threshold is
        /// non-zero.
        /// </summary>
        private bool IsFilterMode()
        {
            if (CurrentMode.Equals(BidMode.Common) || ImputCount == 0)
                return false;
            else
                return true;
        }


        #endregion

        #region 多语言

        /// <summary>
        /// Returns true without relabelling anything.
        /// </summary>
        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            return true;
        }
        #endregion

        #region 清除数据

        /// <summary>
        /// Resets the cache data, the rows, the scroll maxima, the tips, the limit totals and
        /// bid/ask. The previous close and limits stay until the next request overwrites them.
        /// </summary>
        void Clear()
        {
            caches.Clear();
            foreach (var item in WTPanelesList)
            {
                item.ClearAll();
            }
            foreach (var item in CDPanelesList)
            {
                item.ClearAll();
            }
            WTManger.maximum = 0;
            CDManger.maximum = 0;
            TipOrderborder.Visibility = Visibility.Collapsed;
            TipCheDanborder.Visibility = Visibility.Collapsed;
            ZTWMValueLab.Content = "--";
            DTWMLValueLab.Content = "--";

            bidprice1 = double.NaN;
            askprice1 = double.NaN;
        }
        #endregion

        #region 数据推送

        void PushStop()
        {
            Price1PushJob?.Stop();
            Price1PushJob.Clear();
        }

        /// <summary>
        /// Holds the active bid/ask push subscriptions so they can be stopped before a resubscribe
        /// or a reset.
        /// </summary>
        List<DataPushJob> Price1PushJob = new List<DataPushJob>();
        #endregion

        /// <summary>
        /// Reacts only to two-character market codes. The timer is paused, the feed restarts only
        /// when the security's market string contains the code at position 1, and the timer runs
        /// again in either case.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2)
            {
                RequestTimer.Stop();
                if (!Security.IsNullOrBad(Security) && Security.Market.ToString().IndexOf(market) == 1)
                {
                    RestartDataFeed();
                }
                RequestTimer.Start();
            }
        }

        public override void StartDataFeed()
        {
            Logger.Warning("*****开始请求********");
            DoRequestAsync();
        }

        /// <summary>
        /// Stops price pushes and the timer before Clear, so no push or tick repaints rows while
        /// they are being emptied.
        /// </summary>
        public override void StopDataFeed()
        {
            PushStop();
            RequestTimer.Stop();
            Logger.Warning("*****清空********");
            Clear();
        }

        private void InitTrackControl()
        {

        }

        /// <summary>
        /// Refreshes only the order rows, including collapsed pool rows; the cancellation rows are
        /// not touched.
        /// </summary>
        private void HandlerRequestTick(object sender, EventArgs e)
        {
            foreach (var item in WTPanelesList)
            {
                item.OtherDataRequestAsync();
            }
        }
    }
}

/*
 * Shows a security's entrust stream in the left list and its cancellation stream in the right
 * list, each drawn through a fixed pool of row controls that a scroll model moves across the data.
 * A BidCaches instance fetches, filters and holds the data. It raises full-change events, which
 * are handled synchronously on the dispatcher, and push events, which are coalesced into one
 * Background-priority redraw. Setting Security while visible calls StartDataFeed, which clears
 * everything and requests the name, limit prices and previous close. It then rebuilds the caption
 * through StopBrand, starts the caches' request and restarts a two-second timer for per-row
 * requests. The title-bar filter controls set CurrentMode and a threshold that are passed on to
 * the caches. The size handlers decide how many rows are visible; that single ViewCount is shared
 * by both lists.
 */
#pragma warning disable XFU002
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Extension;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using WeldalioScrollBarManger = Weldalio.CompositeControl.WeldalioScrollBarManger;
using Weldalio.LayoutManager.Interface;
using static Weldalio.Table.PushJobsExtension;

namespace Weldalio.Widgets
{
    public class WeiTuoDetailWidget : Widget, ISecuritySettable, IWeiTuoDetailSetJiHeable, IWeekEventLanguage, IDockingWidget, Weldalio.Nano.INewSecuritySettable
    {
        // Battlefield's bid/ask board gives the security through its own interface.
        Security Weldalio.Nano.INewSecuritySettable.security { get => Security; set => Security = value; }
        // Set by the layout item that docks the widget; the order-trace window takes its owner from the widget.
        public ILayoutContent DockingLayout { get; set; }
        /// <summary>
        /// Last queued dispatcher redraws for the entrust and cancel lists; the push handlers read
        /// their status to avoid queueing a second redraw while one is still waiting.
        /// </summary>
        private System.Windows.Threading.DispatcherOperation _updateWeiTuoUIPushChangedDisOp = null;
        private System.Windows.Threading.DispatcherOperation _updateCheDanUIPushChangedDisOp = null;
        /// <summary>
        /// Latest push arguments, overwritten on every push and read only when the queued redraw
        /// runs, so the redraw uses the newest count rather than the count of the push that queued
        /// it.
        /// </summary>
        private PushArgs _weiTuoArgs = new PushArgs(BidPushType.WeiTuo, 0, 0);
        private PushArgs _cheDanArgs = new PushArgs(BidPushType.Chedan, 0, 0);
        /// <summary>
        /// Its interval is set to two seconds in the constructor, and each tick asks the entrust
        /// rows to fetch their extra data. DoRequestAsync restarts it and stops it again for
        /// Shanghai stocks; StopDataFeed and MarketChanged also stop it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer RequestTimer = new System.Windows.Threading.DispatcherTimer();

        private WrapPanel WrapWeiTuoPanel = new WrapPanel() { Orientation = Orientation.Vertical, Focusable = true };

        private WrapPanel WrapCheDanPanel = new WrapPanel() { Orientation = Orientation.Vertical , Focusable = true };

        /// <summary>
        /// Pools of row controls for the two lists. They only grow, in the size-changed handlers.
        /// Rows beyond ViewCount stay in the pool, collapsed with Index -1; every other row's Index
        /// equals its position in the list.
        /// </summary>
        private List<OrderPanel> WTPanelesList = new List<OrderPanel>();
        private List<OrderPanel> CDPanelesList = new List<OrderPanel>();
        /// <summary>
        /// Starts as BadSecurity, and the setter's bad-value guard keeps it that way until a real
        /// security is assigned.
        /// </summary>
        private Security _security = Security.BadSecurity;

        /// <summary>
        /// Always reports true; assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                // A bad security is ignored, and so is the current one assigned again, so
                // re-setting the same security never restarts the feed.
                if (Security.IsNullOrBad(value) || _security == value)
                    return;
                _security = value;
                // The caches get the security before any request is started, because the requests
                // run inside them.
                caches.security = value;
                UpdateUintlabText();

                // A hidden widget only records the security, and the request starts here only when
                // visible. Old notices are hidden because StopDataFeed, called at the start of the
                // request, clears both lists.
                if (IsVisible)
                {
                    TipOrderborder.Visibility = Visibility.Collapsed;
                    TipCheDanborder.Visibility = Visibility.Collapsed;
                    StartDataFeed();
                }
            }
        }

        public string StopBrand
        {
            get
            {
                return stopBrand;
            }
            set
            {
                stopBrand = value;
                // The title needs the security name, which DoRequestAsync fills in. Until then
                // CodeName is empty and only the matching controls further down are updated.
                // DoRequestAsync assigns StopBrand to itself, so this block runs again once the
                // name is known.
                if (CodeName.Length > 0)
                {
                    // Example: name N, code 000001 and value "T0" give " N 000001 委托明细 （连续竞价）"
                    // before translation; an unknown value adds nothing after the label.
                    string title = " " + CodeName + " " + _security.Code.ToString() + " 委托明细 " + GetJiHeShowStr(value);
                    title = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(title, true);
                    // Shenzhen stocks get the plain title plus the double-click hint. Other
                    // markets get a notice label beside the title and no hint: Shanghai stocks get
                    // the not-supported text, all others the no-details text.
                    if (Security.Market.IsOneOfShenzhenStock())
                    {
                        Bar.SetContent(title);
                        clickTipLab.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Label noticeLab = new Label();
                        if (Security.Market.IsOneOfShanghaiStock())
                            noticeLab.set_ui_text("WeiTuoDetailWidget.NoSupportShanghai");
                        else
                            noticeLab.set_ui_text("WeiTuoDetailWidget.NoDetails");
                        clickTipLab.Visibility = Visibility.Collapsed;
                        DockPanel titlePanel = new DockPanel();
                        titlePanel.AddChild(new Label() { Content = title }, Dock.Left);
                        noticeLab.SetForegroundKey("Brush.DataFieldValue");
                        titlePanel.AddChild(noticeLab, Dock.Left);
                        Bar.SetContent(titlePanel);
                    }
                }
                // Only "O0", which GetJiHeShowStr labels as the pre-open call auction, turns on
                // the matched-order marking. The checkbox and its tip icon appear, and best bid
                // and ask are fetched and then subscribed.
                if (stopBrand == "O0")
                {
                    CuoHeCheckgBox.Visibility = Visibility.Visible;
                    image_btn_tip.Visibility = Visibility.Visible;
                    DoPrice1RequestAsync();
                    CuoHeCheckgBox.IsEnabled = true;
                    return;
                }
                // Any other phase drops the best bid/ask subscription and resets both prices to
                // NaN. If the box was checked, setting IsChecked to false also raises its
                // Unchecked handler, which calls StopSubscribe again and redraws the entrust rows.
                StopSubscribe();
                image_btn_tip.Visibility = Visibility.Collapsed;
                CuoHeCheckgBox.Visibility = Visibility.Collapsed;
                CuoHeCheckgBox.IsEnabled = false;
                CuoHeCheckgBox.IsChecked = false;
            }
        }
        
        /// <summary>
        /// SigWidth would give a column count, but the size handlers force one column. RowHeight is
        /// replaced on Loaded by the measured text height. ViewCount is the number of visible rows
        /// and is rewritten by whichever side's size handler ran last.
        /// </summary>
        private double SigWidth = 240;
        private double RowHeight = 25;
        private int ViewCount = 0;
        /// <summary>
        /// Scroll models bound to the two scroll bars through value (two-way), viewport_size and
        /// maximum. maximum holds the item count, and value becomes the first shown item through
        /// the scroll bar's ValueChanged handler.
        /// </summary>
        private readonly WeldalioScrollBarManger WTManger = new WeldalioScrollBarManger();
        private ScrollBar WTScBar = new ScrollBar();
        private readonly WeldalioScrollBarManger CDManger = new WeldalioScrollBarManger();
        private ScrollBar CDScBar = new ScrollBar();
        /// <summary>
        /// Holds the entrust and cancel lists, their volume- and money-filtered views and the
        /// filter threshold. The constructor subscribes to its four change events.
        /// </summary>
        private BidCaches caches = new BidCaches();
        private DockPanel MainDoc = new DockPanel() { Margin = new Thickness(0, 0, 0, 10) };
        private WindowCaptionBar Bar = new WindowCaptionBar("WeiTuoDetail");
        private DockPanel TitleBarDoc = new DockPanel() { LastChildFill = false, Margin = new Thickness(10, 0, 10, 0) };

        /// <summary>
        /// The header rows use OrderPanel with the same font size and ratio as the data rows
        /// created in the size handlers. Only their labels differ, and those are set in
        /// InitLefLayout and InitRightLayout.
        /// </summary>
        private OrderPanel WTHeaderPanle = new OrderPanel(RowFontSize, WrapModes.WeiTuo, WTPanelRatio) { Height = 28 };
        private OrderPanel CDHeaderPanle = new OrderPanel(RowFontSize, WrapModes.CheDan, CDPanelRatio) { Height = 28 };
        // The rows' font size (the size the row height is measured at) and the remark column's share, as the entrust-detail plug-in's rows.
        private const double RowFontSize = 14;
        private const double WTPanelRatio = 8.525;
        private const double CDPanelRatio = 8.275;

        private Label ZTWMLab { get; } = new Label() { VerticalAlignment = VerticalAlignment.Center };

        private Label DTWMLab { get; } = new Label() { Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };

        /// <summary>
        /// Both show "--" until UpdateUi finds a positive net volume at the limit price, and Clear
        /// puts "--" back.
        /// </summary>
        private Label ZTWMValueLab = new Label() { Content = "--", MinWidth = 70, VerticalAlignment = VerticalAlignment.Center };

        private Label DTWMLValueLab = new Label() { Content = "--", MinWidth = 70, VerticalAlignment = VerticalAlignment.Center };

        private Label Uintlab { get; } = new Label() { MinWidth = 70, Margin = new Thickness(12, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };

        /// <summary>
        /// Picks the filter unit: index 0 filters by volume and index 1 by money. It stays disabled
        /// until the filter checkbox is checked.
        /// </summary>
        private ComboBox Combox { get; } = new ComboBox() { Width = 70 , IsEnabled=false, Margin = new Thickness(0, 6, 0, 6) };

        private Label clickTipLab;

        private CheckBox CuoHeCheckgBox;

        private CheckBox FilterCheckgBox;

        private TextBox ImputTextbox;

        private WeldalioIcon image_btn_tip = new WeldalioIcon("DrawingGroup.Tip");

        /// <summary>
        /// Quote values filled by DoRequestAsync; NaN means not yet known. bidprice1 and askprice1
        /// also come from DoPrice1RequestAsync and its pushes, and StopSubscribe and Clear set them
        /// back to NaN.
        /// </summary>
        double preClose = Double.NaN;
        double upperlim = Double.NaN;
        double lowerlim = Double.NaN;
        double bidprice1 = Double.NaN;
        double askprice1 = Double.NaN;
        string CodeName = string.Empty;
        /// <summary>
        /// An empty phase gives no suffix in the title and hides the matched-order controls once
        /// the setter runs.
        /// </summary>
        string stopBrand = "";
        /// <summary>
        /// Common shows the full lists. FilterVolume and FilterMoney show the caches' filtered
        /// lists, and the handlers set them only while the filter checkbox is checked.
        /// </summary>
        BidMode CurrentMode = BidMode.Common;
        /// <summary>
        /// Fields that DoRequestAsync asks for. Best bid and ask are read there too, but only if
        /// the reply contains them.
        /// </summary>
        List<QuoteField> FieldsList = new List<QuoteField>() {
            QuoteFields.security_name, QuoteFields.upperlim, QuoteFields.lowerlim, QuoteFields.prev_close
        };

        /// <summary>
        /// Notices that slide in when pushed data grows a list whose first index is below its
        /// maximum. Clicking one moves its list's scroll value to the maximum.
        /// </summary>
        private Border TipOrderborder = new Border() { CornerRadius = new CornerRadius(3), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom, Visibility = Visibility.Collapsed };
        private Border TipCheDanborder = new Border() { CornerRadius = new CornerRadius(3), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom, Visibility = Visibility.Collapsed };

        private TextBlock TipOrderBlock = new TextBlock() { Padding = new Thickness(5, 2, 5, 2) };
        private TextBlock TipCheDanBlock = new TextBlock() { Padding = new Thickness(5, 2, 5, 2) };

        private int _FirstOrderIndex = 0;
        public int FirstOrderIndex
        {
            get
            {
                return _FirstOrderIndex;
            }
            set
            {
                // Clamped to 0..maximum, then the visible rows are redrawn. Example: with maximum
                // 100, 150 becomes 100, and -20 (item count minus ViewCount on a short list)
                // becomes 0.
                _FirstOrderIndex = Math.Max(0, Math.Min(value, (int)WTManger.maximum));
                ShowOrderDataToView(_FirstOrderIndex, CurrentMode);
            }
        }
        private int _FirstCheDanIndex = 0;
        public int FirstCheDanIndex { get
            {
                return _FirstCheDanIndex;
            }
            set
            {
                // Same clamp and redraw for the cancel list, against CDManger.maximum.
                _FirstCheDanIndex = Math.Max(0, Math.Min(value, (int)CDManger.maximum));
                ShowCheDanDataToView(_FirstCheDanIndex, CurrentMode);
            } }

        private int _ImputCount = 0;
        private bool isCheckNew;

        private int ImputCount
        {
            get
            {
                return _ImputCount;
            }
            set
            {
                _ImputCount = value;
                // Every assignment, even of the same value, passes the threshold, -1 and the
                // current mode to UpdateConditionCache. The unit combo relies on this to resend
                // the threshold under a new mode.
                caches.UpdateConditionCache(value, -1, CurrentMode);
            }
        }

        public WeiTuoDetailWidget(ViewableModule parent_module) : base(parent_module)
        {
            // The widget's content is the user control that wraps MainDoc. The caption bar, the
            // filter bar and the two list halves are docked into MainDoc from the top.
            Child = CreateDefaultLayout();
            Bar.SystemButtons.MinimizeButton.Visibility = Visibility.Collapsed;
            Bar.SystemButtons.MaximizeButton.Visibility = Visibility.Collapsed;
            InitTitleBarDoc();
            Border leftborder = InitLefLayout();
            Border rightborder = InitRightLayout();
            DockPanel LeftRightPanel = new DockPanel();
            LeftRightPanel.AddChild(leftborder, Dock.Left);
            LeftRightPanel.AddChild(rightborder, Dock.Left);
            MainDoc.AddChild(Bar, Dock.Top);
            MainDoc.AddChild(TitleBarDoc, Dock.Top);
            MainDoc.AddChild(LeftRightPanel, Dock.Top);

            // Full data change in the caches. The work runs through Dispatcher.Invoke because it
            // touches controls, and a hidden widget skips it.
            caches.UpdateWeiTuoChanged += _ =>
            {
                Dispatcher.Invoke(() => {
                    if (IsVisible == false)
                        return;
                    List<BidData> list = GetOrderListData(CurrentMode);
                    // maximum becomes the item count. If the first index already equals it,
                    // reassigning it forces a redraw. Otherwise value is moved to maximum in the
                    // scroll model that the scroll bar is bound to, whose ValueChanged handler
                    // then sets FirstOrderIndex.
                    WTManger.maximum = list.Count;
                    if (FirstOrderIndex == (int)WTManger.maximum)
                        FirstOrderIndex = (int)WTManger.maximum;
                    else
                        WTManger.value = WTManger.maximum;
                    // Both limit-price amounts in the title bar are refreshed after every change.
                    UpdateUi();
                });
            };
            caches.UpdateCheDanChanged += _ =>
            {
                Dispatcher.Invoke(() => {
                    if (IsVisible == false)
                        return;
                    // Same handling for the cancel list, with CDManger and FirstCheDanIndex.
                    List<BidData> list = GetCheDanListData(CurrentMode);
                    CDManger.maximum = list.Count;
                    if (FirstCheDanIndex == (int)CDManger.maximum)
                        FirstCheDanIndex = (int)CDManger.maximum;
                    else
                        CDManger.value = CDManger.maximum;
                    UpdateUi();
                });
            };
            // Incremental pushes go through the coalescing handlers, which redraw at Background
            // priority instead of blocking.
            caches.UpdateWeiTuoUIPushChanged += UpdateWeiTuoUIPushChangedHandle;
            caches.UpdateCheDanUIPushChanged += UpdateCheDanUIPushChangedHandle;

            // Row height follows the current font: a sample string is measured at RowFontSize and
            // 4 is added. This replaces the default 25 that the size handlers use to split the
            // height into rows.
            Loaded += (sender, e) =>
            {               
                var formattedText = Theme.Fonts.MakeFormattedText(Helpers.TestStr7, System.Windows.Media.Brushes.White, RowFontSize);
                RowHeight = formattedText.Height + 4;
            };
            SetBackgroundKey("Brush.F3");
            IsVisibleChanged += WeiTuoDetailWidget_IsVisibleChanged;
            MouseDown += OnMouseDoubleClick;
            RequestTimer.Interval = new TimeSpan(0, 0, 0, 2);
            RequestTimer.Tick += HandlerRequestTick;
            // The left and right borders have horizontal margins of 10+5 and 5+10, 30 in total.
            // The left border gets half of what remains, and the right border fills the rest of
            // the dock panel. Example: ActualWidth 830 gives a left width of 400.
            SizeChanged += (seder, e) =>
            {
                leftborder.Width = Math.Max(0, (this.ActualWidth - 30) / 2);
            };
        }

        private void UpdateWeiTuoUIPushChangedHandle(PushArgs args)
        {
            _weiTuoArgs = args;
            // If a redraw is still Pending, only the args are replaced. The queued lambda reads
            // _weiTuoArgs when it runs, so a burst of pushes costs one redraw that shows the
            // latest count.
            if (_updateWeiTuoUIPushChangedDisOp != null && _updateWeiTuoUIPushChangedDisOp.Status == System.Windows.Threading.DispatcherOperationStatus.Pending)
                return;
            _updateWeiTuoUIPushChangedDisOp = Dispatcher.BeginInvoke(new Action(()=> {
                UpdateWeiTuoPushUI(_weiTuoArgs);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void UpdateCheDanUIPushChangedHandle(PushArgs args)
        {
            // Same coalescing for cancel pushes, through _cheDanArgs and its own operation handle.
            _cheDanArgs = args;
            if (_updateCheDanUIPushChangedDisOp != null && _updateCheDanUIPushChangedDisOp.Status == System.Windows.Threading.DispatcherOperationStatus.Pending)
                return;
            _updateCheDanUIPushChangedDisOp = Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateCheDanPushUI(_cheDanArgs);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }



        private void UpdateWeiTuoPushUI(PushArgs args)
        {
            int Count = args.DataCount;
            // change is the first index that puts the last ViewCount items on screen. Example:
            // Count 120 and ViewCount 20 give 100.
            int change = Count - ViewCount;
            // While the first index is below the old maximum, the view does not move: only maximum
            // grows and the new-entrust notice slides in.
            if (FirstOrderIndex < WTManger.maximum)
            {
                WTManger.maximum = Count;
                ShowTipMessage(TipOrderborder);
            }
            else
            { 
                // Otherwise the view follows the data. If the first index equals the new maximum
                // it is reassigned to redraw; else the scroll value is set to change.
                WTManger.maximum = Count;
                if (FirstOrderIndex == WTManger.maximum)
                    FirstOrderIndex = (int)WTManger.maximum;
                else
                    WTManger.value = change;
            }
            UpdateUi();
        }

        private void UpdateCheDanPushUI(PushArgs args)
        {
            // Mirror of UpdateWeiTuoPushUI for the cancel list, its scroll model and its notice.
            int Count = args.DataCount;
            int change = Count - ViewCount;
            if (FirstCheDanIndex < CDManger.maximum)
            {
                CDManger.maximum = Count;
                ShowTipMessage(TipCheDanborder);
            }
            else
            {
                CDManger.maximum = Count;
                if (FirstCheDanIndex == CDManger.maximum)
                    FirstCheDanIndex = (int)CDManger.maximum;
                else
                    CDManger.value = change;
            }
            UpdateUi();
        }
        private void WeiTuoDetailWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the widget becomes visible, the marked row in each list loses its mark; on
            // hiding nothing changes.
            List<OrderPanel> orderPanels = GetPanleList(WrapModes.Order);
            int orderIndex = GetIndex(orderPanels);
            if (orderIndex >= 0 && ((bool)e.NewValue) == true)
                orderPanels[orderIndex].UnFocus();

            List<OrderPanel> cancelPanels = GetPanleList(WrapModes.CheDan);
            int cancelIndex = GetIndex(cancelPanels);
            if (cancelIndex >= 0 && ((bool)e.NewValue) == true)
                cancelPanels[cancelIndex].UnFocus();
        }

        #region 委买委卖标题栏
        /// <summary>
        /// 元封头
        /// </summary>
        private void UpdateUintlabText()
        {          
            // Index 0 shows face value for the Shanghai bond, Shenzhen bond and USTD markets and
            // hands for all others. Index 1 shows ten-thousands, and any other index leaves the
            // label as it is.
            if (Combox.SelectedIndex == 0)
            {
                if (Security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD))
                    Uintlab.set_ui_text("WeiTuoDetailWidget.Denomination");
                else
                    Uintlab.set_ui_text("WeiTuoDetailWidget.Hand");
            }
            else if (Combox.SelectedIndex == 1)
                Uintlab.set_ui_text("WeiTuoDetailWidget.TenThousand");
            // The first combo item's text is switched the same way, between face value and hand
            // count, to match the market.
            if (Combox.Items.Count > 0)
            {
                if (Combox.Items[0] is ComboBoxItem item)
                {
                    if (Security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD))
                    { item.set_ui_text("WeiTuoDetailWidget.Denomination"); }
                    else
                    { item.set_ui_text("WeiTuoDetailWidget.HandNum"); }
                }
            }
        }
        #endregion
        private void InitTitleBarDoc()
        {

            ZTWMValueLab.SetForegroundKey("Brush.DataRise");
            DTWMLValueLab.SetForegroundKey("Brush.DataFall");
            // Created before Combox.SelectedIndex is set at the end of this setup, because the
            // SelectionChanged handler reads its IsChecked.
            FilterCheckgBox = new CheckBox() { Margin = new Thickness(5, 0, 12, 0), VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, IsTabStop = false };
            FilterCheckgBox.set_ui_text("WeiTuoDetailWidget.FilterLargeOrders");

            ComboBoxItem handCountItem = new ComboBoxItem();
            ComboBoxItem moneyItem = new ComboBoxItem();
            handCountItem.set_ui_text("WeiTuoDetailWidget.HandNum");
            moneyItem.set_ui_text("WeiTuoDetailWidget.Money");
            Combox.Items.Add(handCountItem);
            Combox.Items.Add(moneyItem);

            Label ZhiyuanLab = new Label() { Margin = new Thickness(12, 0, 12, 0), VerticalAlignment = VerticalAlignment.Center };
            ZhiyuanLab.set_ui_text("WeiTuoDetailWidget.MoreThan");
            // Threshold box that accepts up to four digits; MakeTexBox sets the limits.
            ImputTextbox = MakeTexBox();
            // Typing hides both notices and sends the parsed threshold. Text that does not parse,
            // such as an empty box, gives 0, which IsFilterMode treats as no filter.
            ImputTextbox.PreviewKeyUp += (sender, e) =>
            {
                TipOrderborder.Visibility = Visibility.Collapsed;
                TipCheDanborder.Visibility = Visibility.Collapsed;
                int count = 0;
                int.TryParse(ImputTextbox.Text,out count);
                ImputCount = count;
            };

            Uintlab.set_ui_text("WeiTuoDetailWidget.Hand");
            // Changing the unit matters only while filtering. The mode follows the index, the unit
            // label is refreshed, and ImputCount is assigned to itself so its setter resends the
            // threshold under the new mode.
            Combox.SelectionChanged += (object sender, SelectionChangedEventArgs e) =>
            {
                if (FilterCheckgBox.IsChecked.Value == false)
                    return;
                if (Combox.SelectedIndex == 0)
                {
                    CurrentMode = BidMode.FilterVolume;
                }
                else if (Combox.SelectedIndex == 1)
                {
                    CurrentMode = BidMode.FilterMoney;
                }
                UpdateUintlabText();

                ImputCount = ImputCount;
            };
            // Selecting index 0 here raises SelectionChanged once; the filter is still unchecked,
            // so the handler returns early.
            Combox.SelectedIndex = 0;
            // Unchecking returns to the full lists and disables the threshold controls. The
            // threshold value is kept for the next time the box is checked.
            FilterCheckgBox.Unchecked += (sender, e) =>
            {
                CurrentMode = BidMode.Common;
                ImputTextbox.IsEnabled = false;
                Combox.IsEnabled = false;
                caches.UpdateConditionCache(ImputCount, -1, CurrentMode);
            };
            // Checking enables the threshold controls and picks the mode from the combo index
            // before sending the threshold.
            FilterCheckgBox.Checked += (sender, e) =>
            {
                TipOrderborder.Visibility = Visibility.Collapsed;
                TipCheDanborder.Visibility = Visibility.Collapsed;
                ImputTextbox.IsEnabled = true;
                Combox.IsEnabled = true;
                if (Combox.SelectedIndex == 0)
                {
                    CurrentMode = BidMode.FilterVolume;
                }
                else if (Combox.SelectedIndex == 1)
                {
                    CurrentMode = BidMode.FilterMoney;
                }

                caches.UpdateConditionCache(ImputCount, -1, CurrentMode);
            };
            ZTWMLab.set_ui_text("WeiTuoDetailWidget.DailyLimitBidAmount");
            DTWMLab.set_ui_text("WeiTuoDetailWidget.FallLimitAskAmount");
            TitleBarDoc.AddChild(ZTWMLab, Dock.Left);
            TitleBarDoc.AddChild(ZTWMValueLab, Dock.Left);
            TitleBarDoc.AddChild(DTWMLab, Dock.Left);
            TitleBarDoc.AddChild(DTWMLValueLab, Dock.Left);
            // Right-docked children are placed from the right edge inward. On screen they read,
            // left to right: filter checkbox, unit combo, label, threshold box, unit label.
            TitleBarDoc.AddChild(Uintlab, Dock.Right);
            TitleBarDoc.AddChild(ImputTextbox, Dock.Right);
            TitleBarDoc.AddChild(ZhiyuanLab, Dock.Right);
            TitleBarDoc.AddChild(Combox, Dock.Right);
            TitleBarDoc.AddChild(FilterCheckgBox, Dock.Right);
            #region 员工盘口价格刷新
            // Only for users that IsCompanyUsers accepts: a checkbox, checked from the start,
            // whose state is stored in isCheckNew and passed to caches.StartRequestAsync on the
            // next request. For other users isCheckNew stays false.
            if (Weldalio.Common.RuntimeMonitor.Current.IsCompanyUsers())
            {
                CheckBox dataModeCheckBox = new CheckBox();
                dataModeCheckBox.set_ui_text("WeiTuoDetailWidget.OnlyRequestLatest");
                TitleBarDoc.AddChild(dataModeCheckBox, Dock.Right);
                this.isCheckNew = true;
                dataModeCheckBox.IsChecked = true;

                dataModeCheckBox.Checked += (sender, e) =>
                {
                    isCheckNew = true;
                };
                dataModeCheckBox.Unchecked += (sender, e) =>
                {
                    isCheckNew = false;
                };
            }
            #endregion
        }

        #region 委买委卖
        private Border InitLefLayout()
        {
            WTHeaderPanle.TimeLab.set_ui_text("WeiTuoDetailWidget.WTTime");
            WTHeaderPanle.OrLab.set_ui_text("WeiTuoDetailWidget.WTDirection");
            WTHeaderPanle.PriceLab.set_ui_text("WeiTuoDetailWidget.WTPrice");
            WTHeaderPanle.CountLab.set_ui_text("WeiTuoDetailWidget.WTCount");
            WTHeaderPanle.MoneyLab.set_ui_text("WeiTuoDetailWidget.WTMoney");
            WTHeaderPanle.OtherLab.set_ui_text("WeiTuoDetailWidget.WTOther");

            // The scroll bar reads value, viewport_size and maximum from WTManger. Only value is
            // two-way, so dragging the bar writes back into the model.
            WTScBar.DataContext = WTManger;
            WTScBar.Orientation = Orientation.Vertical;
            WTScBar.SmallChange = 1;
            Binding valbind = new Binding("value") { Mode = BindingMode.TwoWay };
            WTScBar.SetBinding(ScrollBar.ValueProperty, valbind);
            Binding viewbind = new Binding("viewport_size");
            WTScBar.SetBinding(ScrollBar.ViewportSizeProperty, viewbind);
            Binding maximumbind = new Binding("maximum");
            WTScBar.SetBinding(ScrollBar.MaximumProperty, maximumbind);

            DockPanel OrderMsgPanel = new DockPanel() { LastChildFill = false };

            Label WTMsgLable = new Label() { FontWeight = FontWeights.Bold, Margin = new Thickness(10 ,2,0,2)};
            WTMsgLable.set_ui_text("WeiTuoDetailWidget.PendingOrder");
            WTMsgLable.SetForegroundKey("Brush.DataUnchanged");

            clickTipLab = new Label() { VerticalAlignment = VerticalAlignment.Center };
            clickTipLab.set_ui_text("WeiTuoDetailWidget.DoubleClickToTrack");

            // Every move of the scroll bar becomes the first shown index, which is clamped and
            // redrawn.
            WTScBar.ValueChanged += (sender, e) =>
            {
                FirstOrderIndex = (int)e.NewValue;
            };
            // Starts checked. ShowOrderDataToView passes its state to every entrust row along with
            // best bid and ask.
            CuoHeCheckgBox = new CheckBox() { Margin = new Thickness(5, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, IsTabStop = false, IsChecked=true };
            CuoHeCheckgBox.SetContentKey("WeiTuoDetailWidget.SignForMatched");
            // Unchecking drops the best bid/ask subscription and redraws the rows without prices.
            // Checking fetches the prices again and resubscribes.
            CuoHeCheckgBox.Unchecked += (sender, e) =>
            {
                StopSubscribe();
                ShowOrderDataToView(FirstOrderIndex,CurrentMode);
            };
            CuoHeCheckgBox.Checked += (sender, e) =>
            {
                DoPrice1RequestAsync();
            };
            image_btn_tip.VerticalAlignment = VerticalAlignment.Center;
            image_btn_tip.Margin = new Thickness(5, 0, 15, 0);
            image_btn_tip.VerticalAlignment = VerticalAlignment.Center;
            TextBlock tipBlock = new TextBlock() { TextWrapping = TextWrapping.Wrap, Width = 200 };
            tipBlock.set_ui_text("WeiTuoDetailWidget.TipsOfMatched");
            image_btn_tip.ToolTip = tipBlock;

            OrderMsgPanel.AddChild(WTMsgLable, Dock.Left);
            OrderMsgPanel.AddChild(clickTipLab, Dock.Left);
            OrderMsgPanel.AddChild(image_btn_tip, Dock.Right);
            OrderMsgPanel.AddChild(CuoHeCheckgBox, Dock.Right);

            DockPanel totalDockPanel = new DockPanel();
            totalDockPanel.AddChild(OrderMsgPanel, Dock.Top);

            DockPanel WTWrapPanelContent = new DockPanel();
            WTWrapPanelContent.AddChild(WTScBar, Dock.Right);
            WTWrapPanelContent.AddChild(WTHeaderPanle, Dock.Top);
            WTWrapPanelContent.AddChild(WrapWeiTuoPanel, Dock.Top);
            totalDockPanel.AddChild(WTWrapPanelContent, Dock.Top);
            // Keys are read on the wrap panel, which takes keyboard focus when a row is clicked.
            // The wheel is read on the whole left panel.
            WrapWeiTuoPanel.PreviewKeyDown += LeftGridKeyDown;
            totalDockPanel.PreviewMouseWheel += LeftOnMouseWheel;
            WrapWeiTuoPanel.PreviewMouseLeftButtonDown += WetTuoOnMouseLeftButtonDown;

            TipOrderborder.SetBackgroundKey("Brush.T2");           
            TipOrderBlock.SetForegroundKey("Brush.C2");
            TipOrderBlock.set_ui_text("WeiTuoDetailWidget.TipsOfNewWT");
            TipOrderborder.Child = TipOrderBlock;
            // Clicking the notice moves the scroll value to the end of the list.
            TipOrderborder.PreviewMouseDown += (sender, e) =>
            {
                WTManger.value = WTManger.maximum;
            };

            totalDockPanel.SetBackgroundKey("Brush.F1");

            // The Grid lays the notice over the list, and its bottom alignment places it over the
            // lower rows.
            Grid leftTipContainer = new Grid();
            leftTipContainer.Children.Add(totalDockPanel);
            leftTipContainer.Children.Add(TipOrderborder);

            Border border = new Border() { BorderThickness = new Thickness(1), Margin = new Thickness(10, 0, 5, 0) };
            border.SetBorderBrushKey("Brush.L2");
            border.Child = leftTipContainer;


            // The row count is recomputed whenever the left border changes size.
            border.SizeChanged += LeftContent_SizeChanged;
            return border;

        }

        #endregion
        #region 成交明细标题栏
        private Border InitRightLayout()
        {
            CDHeaderPanle.TimeLab.set_ui_text("WeiTuoDetailWidget.CDTime");
            CDHeaderPanle.OrLab.set_ui_text("WeiTuoDetailWidget.WTDirection");
            CDHeaderPanle.PriceLab.set_ui_text("WeiTuoDetailWidget.WTPrice");
            CDHeaderPanle.CountLab.set_ui_text("WeiTuoDetailWidget.WTCount");
            CDHeaderPanle.MoneyLab.set_ui_text("WeiTuoDetailWidget.WTMoney");
            // In the cancel list's header, the last column shows a time label instead of the
            // remark label.
            CDHeaderPanle.OtherLab.set_ui_text("WeiTuoDetailWidget.WTTime");

            CDScBar.DataContext = CDManger;
            CDScBar.Orientation = Orientation.Vertical;
            CDScBar.SmallChange = 1;
            Binding valbind = new Binding("value") { Mode = BindingMode.TwoWay };
            CDScBar.SetBinding(ScrollBar.ValueProperty, valbind);
            Binding viewbind = new Binding("viewport_size");
            CDScBar.SetBinding(ScrollBar.ViewportSizeProperty, viewbind);
            Binding maximumbind = new Binding("maximum");
            CDScBar.SetBinding(ScrollBar.MaximumProperty, maximumbind);
            // Every move of the scroll bar becomes the first shown cancel index.
            CDScBar.ValueChanged += (sender, e) =>
            {
                FirstCheDanIndex = (int)e.NewValue;
            };
            DockPanel OrderMsgPanel = new DockPanel();
            Label CDMsgLable = new Label() { FontWeight = FontWeights.Bold, Margin = new Thickness(10, 2, 0, 2) };
            CDMsgLable.SetContentKey("WeiTuoDetailWidget.CheDan");
            CDMsgLable.SetForegroundKey("Brush.DataUnchanged");

            Label TipChaLable = new Label() { VerticalAlignment = VerticalAlignment.Center };
            TipChaLable.SetContentKey("WeiTuoDetailWidget.TipsOfCheDanTime");

            OrderMsgPanel.AddChild(CDMsgLable, Dock.Left);
            OrderMsgPanel.AddChild(TipChaLable, Dock.Left);
            DockPanel CDWrapPanelContent = new DockPanel();
            CDWrapPanelContent.AddChild(CDScBar, Dock.Right);
            CDWrapPanelContent.AddChild(CDHeaderPanle, Dock.Top);
            CDWrapPanelContent.AddChild(WrapCheDanPanel, Dock.Top);

            DockPanel totalDockPanel = new DockPanel();
            totalDockPanel.AddChild(OrderMsgPanel, Dock.Top);
            totalDockPanel.AddChild(CDWrapPanelContent, Dock.Top);
            // On this side, keys are read on the whole right panel and the wheel only on the wrap
            // panel.
            totalDockPanel.PreviewKeyDown += RightGridKeyDown;
            WrapCheDanPanel.PreviewMouseWheel += RightOnMouseWheel;
            WrapCheDanPanel.PreviewMouseLeftButtonDown += CheDanOnMouseLeftButtonDown;

            TipCheDanborder.SetBackgroundKey("Brush.T2");            
            TipCheDanBlock.SetForegroundKey("Brush.C2");
            TipCheDanBlock.set_ui_text("WeiTuoDetailWidget.TipsOfNewCheDan");
            TipCheDanborder.Child = TipCheDanBlock;
            // Clicking the notice moves the cancel list to the end.
            TipCheDanborder.PreviewMouseDown += (sender, e) =>
            {
                CDManger.value = CDManger.maximum;
            };

            totalDockPanel.SetBackgroundKey("Brush.F1");

            Grid leftTipContainer = new Grid();
            leftTipContainer.Children.Add(totalDockPanel);
            leftTipContainer.Children.Add(TipCheDanborder);

            Border border = new Border() { BorderThickness = new Thickness(1), Margin = new Thickness(5, 0, 10, 0) };
            border.SetBorderBrushKey("Brush.L2");
            border.Child = leftTipContainer;
            border.SizeChanged += RightContent_SizeChanged;
            return border;

        }
        #endregion
        #region 委买委卖键盘事件、滚轮事件、点击事件
        private void LeftGridKeyDown(object sender, KeyEventArgs e)
        {
            
            // Left and Right are swallowed. PageUp and PageDown move the mark by a page of
            // ViewCount rows, and Up and Down by one. Every key is marked handled at the end, so
            // the event stops routing.
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
            }
            switch (e.Key)
            {
                case Key.PageUp:DoKeyUp(ViewCount, WrapModes.Order); break;
                case Key.PageDown:DoKeyDown(ViewCount, WrapModes.Order); break;
                case Key.Up:DoKeyUp(1, WrapModes.Order); break;
                case Key.Down:DoKeyDown(1, WrapModes.Order); break;
            }
            e.Handled = true;
        }
        private void LeftOnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A negative delta scrolls down. Each notch moves one row; with ViewCount 1 the step
            // becomes 0, which leaves the mark on the same row.
            Key key = e.Delta < 0 ? Key.Down : Key.Up;
            int count = 1;
            if (count >= ViewCount)
            {
                count = ViewCount - 1;
            }
            if (key == Key.Up)
            {
                DoKeyUp(count, WrapModes.Order);
            }
            else
            {
                DoKeyDown(count, WrapModes.Order);
            }
            e.Handled = true;
        }
        private void WetTuoOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
            bool requlst = false;
            // The marked row is unmarked first. Each visible row is then hit-tested with the
            // pointer position translated into that row's coordinates.
            List<OrderPanel> parnelList = GetPanleList(WrapModes.Order);
            int index = GetIndex(parnelList);
            if (index >= 0)
            {
                WTPanelesList[index].UnFocus();
            }
            foreach (var wt_item in WTPanelesList)
            {
                if (wt_item.Visibility == Visibility.Visible)
                {
                    Point point = wt_item.TranslatePoint(new Point(0, 0), this);
                    Point clickpoint = Mouse.GetPosition(this);

                    IInputElement inputobj = wt_item.InputHitTest(new Point((clickpoint.X - point.X), (clickpoint.Y - point.Y)));
                    // The first row hit gets the mark, and the wrap panel takes keyboard focus so
                    // arrow keys reach LeftGridKeyDown. Every other visible row is unmarked.
                    if (inputobj != null && requlst == false)
                    {
                        wt_item.SetFocus();
                        requlst = true;
                        WrapWeiTuoPanel.Focus();
                    }
                    else
                    {
                        wt_item.UnFocus();
                    }
                }
            }
        }
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Runs on the widget's MouseDown and acts only from the second click of a
            // double-click, never for Shanghai stocks. Only entrust rows are tested.
            if (e.ClickCount < 2 || Security.Market.IsOneOfShanghaiStock())
                return;
            bool requlst = false;
            List<OrderPanel> parnelList = GetPanleList(WrapModes.Order);
            int index = GetIndex(parnelList);
            if (index >= 0)
            {
                WTPanelesList[index].UnFocus();
            }
            foreach (var wt_item in WTPanelesList)
            {
                if (wt_item.Visibility == Visibility.Visible)
                {
                    Point point = wt_item.TranslatePoint(new Point(0, 0), this);
                    Point clickpoint = Mouse.GetPosition(this);
                    IInputElement inputobj = wt_item.InputHitTest(new Point((clickpoint.X - point.X), (clickpoint.Y - point.Y)));
                    // The pointer position is converted to screen coordinates so the track window
                    // opens where the click happened. The action is then reported with the page
                    // and window labels.
                    var p = PointToScreen(clickpoint);
                    if (inputobj != null && requlst == false)
                    {
                        wt_item.ShowTrackWindow(this, p);
                        WeldalioBratenor.Current.SendActionInPage(24961, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.NavigationNoChange, "个股页面", "委托明细", "追踪弹窗");
                    }
                }
            }
        }
        private void RightGridKeyDown(object sender, KeyEventArgs e)
        {
            // Same key handling as the entrust side, acting on the cancel rows.
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
            }
            switch (e.Key)
            {
                case Key.PageUp: DoKeyUp(ViewCount, WrapModes.CheDan); break;
                case Key.PageDown: DoKeyDown(ViewCount, WrapModes.CheDan); break;
                case Key.Up: DoKeyUp(1, WrapModes.CheDan); break;
                case Key.Down: DoKeyDown(1, WrapModes.CheDan); break;
            }
            e.Handled = true;
        }
        private void RightOnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Same one-row wheel step as the entrust side, acting on the cancel rows.
            Key key = e.Delta < 0 ? Key.Down : Key.Up;
            int count = 1;
            if (count >= ViewCount)
            {
                count = ViewCount - 1;
            }
            if (key == Key.Up)
            {
                DoKeyUp(count, WrapModes.CheDan);
            }
            else
            {
                DoKeyDown(count, WrapModes.CheDan);
            }
            e.Handled = true;
        }
        private void CheDanOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool requlst = false;
            // Same hit-test and marking as WetTuoOnMouseLeftButtonDown; the cancel wrap panel
            // takes keyboard focus.
            List<OrderPanel> parnelList = GetPanleList(WrapModes.CheDan);
            int index = GetIndex(parnelList);
            if (index >= 0)
            {
                CDPanelesList[index].UnFocus();
            }
            foreach (var wt_item in CDPanelesList)
            {
                if (wt_item.Visibility == Visibility.Visible)
                {
                    Point point = wt_item.TranslatePoint(new Point(0, 0), this);
                    Point clickpoint = Mouse.GetPosition(this);

                    IInputElement inputobj = wt_item.InputHitTest(new Point((clickpoint.X - point.X), (clickpoint.Y - point.Y)));
                    if (inputobj != null && requlst == false)
                    {
                        wt_item.SetFocus();
                        requlst = true;
                        WrapCheDanPanel.Focus();
                    }
                    else
                    {
                        wt_item.UnFocus();
                    }
                }
            }
        }
        #endregion
        #region 委买委卖数据更新
        private void DoKeyUp(int count, WrapModes wrapmode)
        {
            List<OrderPanel> parnelList = GetPanleList(wrapmode);
            // Without a marked row nothing moves. Example: with row 2 marked, PageUp with
            // ViewCount 20 gives -18, which is out of range, so the scroll value drops by 20 and
            // the top row takes the mark. With row 5 marked, Up moves the mark to row 4.
            int index = GetIndex(parnelList);
            if (index < 0)
                return;
            int otherIndex = index - count;
            if (otherIndex >= 0&& otherIndex < parnelList.Count)
            {
                parnelList[index].UnFocus();
                parnelList[otherIndex].SetFocus();
            }
            else
            {
                SetFirstIndex(wrapmode ,-count);
                parnelList[index].UnFocus();
                parnelList[0].SetFocus();
            }
        }
        private void DoKeyDown(int count, WrapModes wrapmode)
        {
            List<OrderPanel> parnelList = GetPanleList(wrapmode);
            // Inside the page the mark moves down; past the last row the list scrolls by count and
            // the last visible row takes the mark. Example: with ViewCount 20, Down from row 18
            // reaches row 19, and Down from row 19 scrolls by 1.
            int index = GetIndex(parnelList);
            if (index < 0)
                return;
            int otherIndex = index + count;
            if (otherIndex <= ViewCount - 1)
            {
                parnelList[index].UnFocus();
                parnelList[otherIndex].SetFocus();
            }
            else
            {
                SetFirstIndex(wrapmode, count);
                parnelList[index].UnFocus();
                parnelList[ViewCount -1].SetFocus();
            }
        }
        private int GetIndex(List<OrderPanel> PanleList)
        {
            // Returns the Index of the first marked row, or -1 when none is marked. For visible
            // rows Index equals the list position, so callers use it directly as a list index.
            int index = -1;
            foreach (var item in PanleList)
            {
                if (item.IsFocus == true)
                {
                    index = item.Index;
                    break;
                }
            }
            return index;
        }
        private async void DoRequestAsync()
        {            
            // StopDataFeed stops pushes and the timer and clears every list before the await, so
            // rows of the previous security are not shown while the reply is pending.
            StopDataFeed();
            Weldalio.Core.Protocols.Logger.Warning("****请求昨收****");
            IEnumerable<Weldalio.Core.Protocols.DataResponseV2> realtimev2 = await NewProtocol.DataCenter.RequestRealtimeV2(Security, FieldsList);
            RealtimeReplyData realtimeData = new RealtimeReplyData(realtimev2);
            realtimev2.Reset();
            var values = realtimeData.data;
            // A reply without this security ends the request, leaving the lists cleared and the
            // timer stopped.
            if (!values.ContainsKey(this.Security))
            {
                Weldalio.Core.Protocols.Logger.Warning("****stop****");
                return;
            }
            var secukrityData = values[Security];
            if (secukrityData.ContainsKey(QuoteFields.prev_close))
                secukrityData[QuoteFields.prev_close].TryValueAsDouble(out preClose);
            if (secukrityData.ContainsKey(QuoteFields.upperlim))
                secukrityData[QuoteFields.upperlim].TryValueAsDouble(out upperlim);
            if (secukrityData.ContainsKey(QuoteFields.lowerlim))
                secukrityData[QuoteFields.lowerlim].TryValueAsDouble(out lowerlim);
            if (secukrityData.ContainsKey(QuoteFields.bid_price_1))
                secukrityData[QuoteFields.bid_price_1].TryValueAsDouble(out bidprice1);
            if (secukrityData.ContainsKey(QuoteFields.ask_price_1))
                secukrityData[QuoteFields.ask_price_1].TryValueAsDouble(out askprice1);
            CodeName = secukrityData[QuoteFields.security_name].ValueAsString();
            // Assigning StopBrand to itself reruns its setter, which now has CodeName and rebuilds
            // the title.
            StopBrand = this.StopBrand;
            // The caches then start fetching with the latest-only choice, the threshold and the
            // mode. From here their events drive both lists.
            caches.StartRequestAsync(isCheckNew, ImputCount, -1, CurrentMode);
            // Stop and then Start restarts the two-second interval. For Shanghai stocks the timer
            // is stopped again at once, so no row requests run.
            RequestTimer.Stop();
            RequestTimer.Start();
            if (Security.Market.IsOneOfShanghaiStock())
            {
                RequestTimer.Stop();
            }
        }
        private async void DoPrice1RequestAsync()
        {
            // Fetches best bid and ask once and redraws the entrust rows with them, then replaces
            // any earlier subscription with a new one if the widget is visible.
            List<QuoteField> Fields = new List<QuoteField>() { QuoteFields.bid_price_1,QuoteFields.ask_price_1};
            IEnumerable<Weldalio.Core.Protocols.DataResponseV2> realtimev2 = await NewProtocol.DataCenter.RequestRealtimeV2(Security, Fields);
            RealtimeReplyData realtimeData = new RealtimeReplyData(realtimev2);
            realtimev2.Reset();
            var values = realtimeData.data;
            if (!values.ContainsKey(this.Security))
            {
                return;
            }
            var secukrityData = values[Security];
            if (secukrityData.ContainsKey(QuoteFields.bid_price_1))
                secukrityData[QuoteFields.bid_price_1].TryValueAsDouble(out bidprice1);
            if (secukrityData.ContainsKey(QuoteFields.ask_price_1))
                secukrityData[QuoteFields.ask_price_1].TryValueAsDouble(out askprice1);
            ShowOrderDataToView(FirstOrderIndex,CurrentMode);
            // Earlier jobs are stopped and removed before subscribing, so they stop updating the
            // prices.
            PushStop();
            if (this.IsVisible == true)
            {
                // The job is kept in Price1PushJob so PushStop and StopSubscribe can stop it
                // later. A hidden widget keeps the fetched prices but receives no pushes.
                var price1_job = NewProtocol.DataCenter.SubscribeRealtimeV2(Security, Fields);
                price1_job.Pushed += Price1PushJob_Pushed;
                Price1PushJob.Add(price1_job);
            }
        }
        private void Price1PushJob_Pushed(Weldalio.Core.Protocols.DataPushJob push_job, Weldalio.Core.Protocols.DataResponse data_response)
        {
            // Pushes for other securities are ignored. A value missing from the record throws
            // inside the try; the failure is logged and the rows are redrawn with the prices read.
            if ((data_response as Weldalio.Core.Protocols.DataResponseV2).AsPushChanged().ContainsKey(this.Security))
            {
                // The push payload is searched for this security's record; the redraw goes through
                // Dispatcher.Invoke because it touches the row controls.
                var _record = new Weldalio.Api.Quotes.GenericSubscribePushData(data_response as Weldalio.Core.Protocols.DataResponseV2).find_data_by_security(this.Security);
                if (_record == null)
                    return;
                try
                {
                    bidprice1 = _record[QuoteFields.bid_price_1].ValueAsDouble();
                    askprice1 = _record[QuoteFields.ask_price_1].ValueAsDouble();
                    this.Dispatcher.Invoke(() =>
                    {
                        ShowOrderDataToView(FirstOrderIndex, CurrentMode);
                    });
                }
                catch (Exception ex)
                {
                    Weldalio.Core.Protocols.Logger.Warning("****一档价格推送解析失败****" + ex.Message);
                    this.Dispatcher.Invoke(() =>
                    {
                        ShowOrderDataToView(FirstOrderIndex, CurrentMode);
                    });
                }
            }
        }
        #endregion
        /// <summary>
        /// Jobs for best bid/ask pushes, filled only by DoPrice1RequestAsync.
        /// </summary>
        private List<Weldalio.Core.Protocols.DataPushJob> Price1PushJob = new List<Weldalio.Core.Protocols.DataPushJob>();
        private void StopSubscribe()
        {
            // Unlike PushStop, this also resets best bid and ask to NaN, so later redraws give the
            // rows no prices.
            Price1PushJob?.Stop();
            Price1PushJob.Clear();
            bidprice1 = Double.NaN;
            askprice1 = Double.NaN;
        }

        public UserControl CreateDefaultLayout()
        {
            // Wraps MainDoc in a user control with the default font settings; the constructor
            // assigns the result as Child.
            UserControl uc = new UserControl();
            uc.SetDefaultFontConfig();
            uc.Content = MainDoc;
            return uc;
        }
        #region 指定数据显示到委托视图里面
        private void ShowOrderDataToView(int value, BidMode mode)
        {
            // Fills the ViewCount visible rows from item value onward and clears the slots past
            // the end. Example: value 80, ViewCount 20 and 95 items put items 80 to 94 in rows 0
            // to 14 and clear rows 15 to 19.
            List<BidData> data = GetOrderListData(mode);
            for (int i = 0; i < ViewCount; i++)
            {
                // If the pool has fewer rows than ViewCount, drawing stops at the end of the pool
                // and the notice check below is skipped.
                if (i >= WTPanelesList.Count)
                    return;
                int number = data.Count;

                OrderPanel panel = WTPanelesList[i];
                int index = i + value;

                if (index < number)
                {
                    panel.SetOrderData(Security, data[index], preClose, upperlim, lowerlim, bidprice1, askprice1, CuoHeCheckgBox.IsChecked.Value);
                }
                else
                {
                    panel.ClearAll();
                }
            }
            // The new-entrust notice hides once the first index reaches maximum.
            if (FirstOrderIndex == WTManger.maximum)
                TipOrderborder.Visibility = Visibility.Collapsed;
        }
        #endregion
        #region 指定数据显示到撤单视图里面
        private void ShowCheDanDataToView(int value, BidMode mode)
        {
            List<BidData> data = GetCheDanListData(mode);
            for (int i = 0; i < ViewCount; i++)
            {
                if (i >= CDPanelesList.Count)
                    return;
                int number = data.Count;

                OrderPanel panel = CDPanelesList[i];
                int index = i + value;

                if (index < number)
                {
                    // Price decimals come from the code's profile, or 2 when the security is bad.
                    uint m_decimals = Security.IsNullOrBad(Security) ? 2 : collection_profile.GetCodeDecimal(Security);
                    panel.SetChedanData(data[index], preClose, m_decimals, upperlim, lowerlim);
                }
                else
                {
                    panel.ClearAll();
                }
            }
            // The new-cancel notice hides once the first index reaches maximum.
            if (FirstCheDanIndex == CDManger.maximum)
                TipCheDanborder.Visibility = Visibility.Collapsed;
        }
        #endregion
        /// <summary>
        /// 更新当前视图数据
        /// </summary>
        private void UpdateUi()
        {
            // The net volume at the upper limit is the entrust volume there minus the cancelled
            // volume at the same price. A positive result is turned into an amount: volume × price
            // × shares per unit. Example: 500 − 100 = 400 at 11.00 with 100 shares per unit gives
            // 440000, which is passed to BidData.StringNumber with 2.
            BidData bidz = caches.FindFromWeiTuoDic(upperlim, true);
            BidData cheDanz = caches.FindFromCheDanDic(upperlim, true);
            if (bidz != null)
            {
                int Volume = bidz.Volume;
                if (cheDanz != null)
                {
                    Volume = Volume - cheDanz.Volume;
                }
                // A zero or negative net volume leaves the label showing its previous value.
                if (Volume > 0)
                {
                    ZTWMValueLab.Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(BidData.StringNumber(Volume * upperlim * (int)Security.Market.Info.ShareCountPerUnit, 2), true);
                }
            }
            // Same calculation at the lower limit with the false flag, feeding the other label.
            BidData biddz = caches.FindFromWeiTuoDic(lowerlim, false);
            BidData biddcheDanz = caches.FindFromCheDanDic(lowerlim, false);
            if (biddz != null)
            {
                int Volume = biddz.Volume;
                if (biddcheDanz != null)
                {
                    Volume = Volume - biddcheDanz.Volume;
                }
                if (Volume > 0)
                {
                    DTWMLValueLab.Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(BidData.StringNumber(Volume * lowerlim * (int)Security.Market.Info.ShareCountPerUnit, 2), true);
                }
            }
        }

        /// <summary>
        /// Last content widths, reused when a size handler is called with null args.
        /// </summary>
        private double LeftWidth;
        private double RightWidth;
        private void LeftContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The rows split the wrap panel's height; the width excludes the theme's scroll bar
            // width.
            double height = WrapWeiTuoPanel.ActualHeight;
            double width;
            double ScrollBarWidth = 0;
            ScrollBarWidth = Weldalio.UI.Theme.Doubles["ScrollBar.Width"];
            if (e != null)
            {
                width = e.NewSize.Width - ScrollBarWidth;
                LeftWidth = width;
            }
            else
            {
                width = LeftWidth;
            }
            // Before layout the sizes are 0, and nothing is built.
            if (height <= 0 || width <= 0)
                return;
            // Rows = floor(height / RowHeight), and the column count is forced to 1. Example:
            // height 510 with RowHeight 20 gives 25 rows, each 20.4 high, so ViewCount is 25.
            int RowNumber = (int)(height / RowHeight);
            int ColumnNumber = (int)(width / SigWidth) == 0 ? 1 : (int)(width / SigWidth);
            ColumnNumber = 1;
            if (RowNumber <= 0 || ColumnNumber <= 0)
                return;
            ViewCount = (int)(height /  RowHeight );
            double colum_width = width / ColumnNumber;
            double row_height = height / RowNumber;
            ViewCount = RowNumber * ColumnNumber;
            WrapWeiTuoPanel.ItemWidth = colum_width;
            WrapWeiTuoPanel.ItemHeight = row_height;
            if (ViewCount >= 0)
            {
                // The pool only grows. Surplus rows are collapsed with Index -1, and the click
                // handlers skip collapsed rows.
                if (ViewCount > WTPanelesList.Count)
                    Helpers.LoopAction(ViewCount - WTPanelesList.Count, () =>
                    {
                        OrderPanel panel = new OrderPanel(RowFontSize, WrapModes.WeiTuo, WTPanelRatio);
                        WTPanelesList.Add(panel);
                        WrapWeiTuoPanel.Children.Add(panel);
                    });
                int index = 0;
                foreach (OrderPanel panel in WTPanelesList)
                {
                    if (index < ViewCount)
                    {
                        panel.Visibility = Visibility.Visible;
                        panel.Index = index;
                    }
                    else
                    {
                        panel.Visibility = Visibility.Collapsed;
                        panel.Index = -1;
                    }
                    index++;
                }
                // After a resize the view jumps to the last page: the first index is the item
                // count minus ViewCount, and the setter clamps it at 0.
                FirstOrderIndex = GetOrderListData(CurrentMode).Count - ViewCount;
                // The viewport size tells the bound scroll bar how many items one page holds.
                WTManger.viewport_size = ViewCount;
            }
        }
        private void RightContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Mirror of LeftContent_SizeChanged for the cancel list; it overwrites ViewCount as
            // well.
            double height = WrapCheDanPanel.ActualHeight;
            double width;
            double ScrollBarWidth = 0;
            ScrollBarWidth = Weldalio.UI.Theme.Doubles["ScrollBar.Width"];
            if (e != null)
            {
                width = e.NewSize.Width - ScrollBarWidth;
                RightWidth = width;
            }
            else
            {
                width = RightWidth;
            }
                
            if (height <= 0 || width <= 0)
                return;
            int RowNumber = (int)(height / RowHeight);
            int ColumnNumber = (int)(width / SigWidth) == 0 ? 1 : (int)(width / SigWidth);
            ColumnNumber = 1;
            if (RowNumber <= 0 || ColumnNumber <= 0)
                return;
            ViewCount = (int)(height / RowHeight );
            double colum_width = width / ColumnNumber;
            double row_height = height / RowNumber;
            ViewCount = RowNumber * ColumnNumber;
            WrapCheDanPanel.ItemWidth = colum_width;
            WrapCheDanPanel.ItemHeight = row_height;
            if (ViewCount >= 0)
            {
                if (ViewCount > CDPanelesList.Count)
                    Helpers.LoopAction(ViewCount - CDPanelesList.Count, () =>
                    {
                        OrderPanel panel = new OrderPanel(RowFontSize, WrapModes.CheDan, CDPanelRatio);
                        CDPanelesList.Add(panel);
                        WrapCheDanPanel.Children.Add(panel);
                    
                    });
                int index = 0;
                foreach (OrderPanel panel in CDPanelesList)
                {
                    if (index < ViewCount)
                    {
                        panel.Visibility = Visibility.Visible;
                        panel.Index = index;
                    }
                    else
                    {
                        panel.Visibility = Visibility.Collapsed;
                        panel.Index = -1;
                    }
                    index++;
                }
                FirstCheDanIndex = GetCheDanListData(CurrentMode).Count - ViewCount;
                CDManger.viewport_size = ViewCount;
            }
        }
        public TextBox MakeTexBox()
        {
            // Disabled until filtering is turned on; MaxLength 4 caps the threshold at 9999.
            var box = new TextBox() { Text = "", Width = 70, IsTabStop = false, IsEnabled=false, MaxLength = 4 , VerticalAlignment=VerticalAlignment.Center};
            // The input method is turned off, so only direct key input reaches the box.
            InputMethod.SetIsInputMethodEnabled(box, false);
            // Space is blocked at key level, because it does not always arrive as text input.
            box.PreviewKeyDown += (sender, e) =>
            {
                switch (e.Key)
                {
                    case Key.Space:
                        {
                            e.Handled = true;
                        }
                        break;
                }
            };
            box.PreviewTextInput += (sender, e) =>
            {
                // Non-numeric text is rejected, and a 0 typed into an empty box is refused, so the
                // threshold never starts with a zero.
                if (!Weldalio.Sdk.Misc.formulas.isNumberic(e.Text)) e.Handled = true;
                if (box.Text.Length == 0 && e.Text == "0")
                {
                    box.Text = string.Empty;
                    e.Handled = true;
                }
            };
            return box;
        }

        string GetJiHeShowStr(string stopBrand)
        {
            // "O0", "T0" and "C0" give the pre-open call auction, continuous auction and closing
            // call auction suffixes for any market. "O1", "T1" and "U1" give the same three only
            // for Shanghai stocks, and anything else gives an empty suffix.
            if (stopBrand == "O0")
            { return "（盘前集合竞价）"; }
            else if (stopBrand == "T0")
            { return "（连续竞价）"; }
            else if (stopBrand == "C0")
            { return "（收盘集合竞价）"; }
            if (Security.Market.IsOneOfShanghaiStock() == true)
            {
                if (stopBrand == "O1")
                { return "（盘前集合竞价）"; }
                else if (stopBrand == "T1")
                { return "（连续竞价）"; }
                else if (stopBrand == "U1")
                { return "（收盘集合竞价）"; }
            }
            return "";
        }
        #region get mothoda
        private List<OrderPanel> GetPanleList(WrapModes wrapmode)
        {
            // WrapModes.Order selects the entrust rows; any other mode selects the cancel rows.
            if (wrapmode.Equals(WrapModes.Order))
                return WTPanelesList;
            else
                return CDPanelesList;
        }

        private void SetFirstIndex(WrapModes wrapmode, int count)
        {
            // Moves the scroll model's value by count; the bound scroll bar's ValueChanged handler
            // then sets and clamps the first index.
            if (wrapmode.Equals(WrapModes.Order))
                WTManger.value += count;
            else
                CDManger.value += count;
        }
        private List<BidData> GetOrderListData(BidMode mode)
        {
            List<BidData> data = new List<BidData>();
            // The list is chosen by CurrentMode: the volume-filtered list, the money-filtered
            // list, or the full order list.
            if (CurrentMode.Equals(BidMode.FilterVolume))
            {
                data = caches.FilterOrderDataVolume;
            }
            else if (CurrentMode.Equals(BidMode.FilterMoney))
            {
                data = caches.FilterOrderDataMoney;
            }
            else
            {
                data = caches.OrderData;
            }
            return data;
        }

        private List<BidData> GetCheDanListData(BidMode mode)
        {
            List<BidData> data = new List<BidData>();
            // Chosen by the mode argument among the volume-filtered, money-filtered and full
            // cancel lists.
            if (mode.Equals(BidMode.FilterVolume))
            {
                data = caches.FilterCheDanDataVolume;
            }
            else if (mode.Equals(BidMode.FilterMoney))
            {
                data = caches.FilterCheDanDataMoney;
            }
            else
            {
                data = caches.CheDanData;
            }
            return data;
        }
        #endregion
        #region TipBorderVisibility
        private void ShowTipMessage(Border border)
        {
            // A notice that is already visible is left alone, so its animation does not restart.
            // Otherwise it slides up over one second, from one own height below its place to 0.
            if (border.Visibility == Visibility.Visible)
                return;
            border.Visibility = Visibility.Visible;
            var trans = new TranslateTransform();
            var move = new System.Windows.Media.Animation.DoubleAnimation();
            var duration = new Duration(TimeSpan.FromSeconds(1));
            border.RenderTransform = trans;
            trans.Y = border.ActualHeight;
            move.To = 0;
            move.Duration = duration;
            trans.BeginAnimation(TranslateTransform.YProperty, move);
        }
        #endregion

        #region M 是否为筛选模式
        /// <summary>
        /// 是否为筛选模式
        /// </summary>
        /// <returns></returns>
        private bool IsFilterMode()
        {
            // Filtering counts only with a filter mode and a threshold above 0.
            if (CurrentMode.Equals(BidMode.Common) || ImputCount == 0)
                return false;
            return true;
        }
        #endregion
        #region LaunageChange Event Listener
        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            // Returns true for every call and changes nothing.
            return true;
        }
        #endregion

        /// <summary>
        /// M 清空数据
        /// </summary>
        private void Clear()
        {
            // Empties the caches and every row, resets both maxima, hides the notices, and resets
            // the limit labels to "--" and best bid and ask to NaN. Previous close and the limit
            // prices are not reset here.
            caches.Clear();
            foreach (OrderPanel panel in WTPanelesList)
            {
                panel.ClearAll();
            }
            foreach (OrderPanel panel in CDPanelesList)
            {
                panel.ClearAll();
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

        #region 停掉定阅
        /// <summary>
        /// M 停掉定阅
        /// </summary>
        private void PushStop()
        {
            // Stops and removes the best bid/ask jobs but keeps the last prices.
            Price1PushJob?.Stop();
            Price1PushJob.Clear();
        }

        #endregion
        public override void MarketChanged(string market)
        {
            // Acts only on two-character market strings. The timer is stopped; the feed is
            // restarted when the market text has these two characters starting at its second
            // character; then the timer is started again.
            if (market.Length == 2)
            {
                RequestTimer.Stop();
                if (!Security.IsNullOrBad(Security))
                {
                    if (Security.Market.ToString().IndexOf(market) == 1)
                    {
                        RestartDataFeed();
                    }
                }

                RequestTimer.Start();
            }
        }
        public override void StartDataFeed()
        {
            // Starts the request chain; DoRequestAsync clears the old state first.
            Weldalio.Core.Protocols.Logger.Warning("*****开始请求********");
            DoRequestAsync();
        }

        public override void StopDataFeed()
        {          
            // Stops pushes and the timer, then clears all data.
            PushStop();
            RequestTimer.Stop();
            Weldalio.Core.Protocols.Logger.Warning("*****清空********");
            Clear();
        }
        private void InitTrackControl()
        {
        }

        private void HandlerRequestTick(object sender, EventArgs e)
        {
            // Each tick asks every pooled entrust row, collapsed ones included, to fetch its extra
            // data.
            foreach (var item in WTPanelesList)
            {
                item.OtherDataRequestAsync();
            }
        }
    }
}
#pragma warning restore XFU002

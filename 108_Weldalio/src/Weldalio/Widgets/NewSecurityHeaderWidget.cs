/*
 * Shows a header for one security: a top row with flags, code, name and the add or remove
 * self-stock button, and a bottom row with latest price, rise arrow, rise amount and percentage, a
 * delayed-quote badge and a trading-status text. Setting Security, or StartDataFeed, runs
 * DoRequest. DoRequest stops any push feed, makes one realtime request, builds the name cell and
 * calls UpdateInfo with the full reply, then DoSubscription opens a push feed. Each push is merged
 * into the old_dic snapshot by UpdateInfo, so partial pushes still render against complete data.
 * Self-stock, position and list-setting events are only listened to between SubscribeWhenVisible
 * and UnSubscribeWhenDisvisible.
 */
using Weldalio.CompositeControl;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.SelfStockExtention;
using Weldalio.Sdk.TradeData;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Table.BaseModel;
using Microsoft.Scripting.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using StockNameCache = Weldalio.Sdk.StockNameQuery.StockNameCache;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Most state is kept in fields shared between methods. StaticListFields and ActiveLisstFields
    /// are appended to by SetFields and the Security setter. DoRequest and DoSubscription only ever
    /// read copies of them, so their per-market extra fields never reach the shared lists.
    /// </summary>
    public class NewSecurityHeaderWidget : Widget, ISecuritySettable, i_get_navi_height, ISetFields, ITradeInterface, ISecurityName, IGetSecurityNameStock, IConstituentStock, IUpdateNote, IWeakEventListener, ISecurityHeaderDockPanel, IShieldFunctionSettable
    {
        #region
        /// <summary>
        /// MainDoc stacks TopDoc above BottomDoc. TopDoc fills its last child, so NameLabPanel
        /// takes whatever width the flags, code and right-docked items leave over. That leftover
        /// width is what ResetNameLabFontSize measures.
        /// </summary>
        private StackPanel MainDoc { get; }
        private DockPanel TopDoc { get; }
        private DockPanel BottomDoc { get; }
        private DockPanel NameLabPanel { get; }

        #endregion

        /// <summary>
        /// Made visible only in DoRequest, when Security.IsRzrq() is true.
        /// </summary>
        private TextBlock RLab;

        /// <summary>
        /// Made visible only in DoRequest, for the bond markets listed there, when the sixth
        /// character of the sign field matches one of three values.
        /// </summary>
        private TextBlock QLab;

        private readonly List<Border> list_label = new List<Border>();

        private TextBlock CodeLab;

        /// <summary>
        /// Its CellDataText is replaced on every DoRequest and UpdateNote. Its security-name font
        /// size is toggled between two theme sizes by ResetNameLabFontSize.
        /// </summary>
        private SecurityNameLabel NameLab { get; }

        /// <summary>
        /// Holds the small `text` label as its child and starts collapsed.
        /// </summary>
        private Border mainContBorder;

        private TextBlock text;

        /// <summary>
        /// Recomputed by UpdateInfo just before GetLatestContent runs, so the underline always
        /// reflects the latest call's limit check.
        /// </summary>
        public bool IsLimitUpOrLimitDown { get; set; } = false;

        /// <summary>
        /// Starts as NaN. DoRequest sets it from prev_close, and replaces it with pre_settlement
        /// for option or pre-settle markets when that value is not NaN.
        /// </summary>
        private double Preclose = double.NaN;

        /// <summary>
        /// The converted reply of the last DoRequest. UpdateNote reads it to recolour the name.
        /// CellData is only assigned after this, so UpdateNote's null check on CellData also keeps
        /// it from running before this is set.
        /// </summary>
        Dictionary<Field, object> dic;

        /// <summary>
        /// The name cell built by DoRequest. UpdateNote copies its value and foreground key, and
        /// does nothing while it is still null.
        /// </summary>
        private CellData CellData;

        //判断涨跌停，获取涨跌停价格
        private List<QuoteField> ListFields = new List<QuoteField>() { QuoteFields.upperlim, QuoteFields.lowerlim };

        private TextBlock LatestPrice;

        /// <summary>
        /// Text wrapper for the price label. The setter decides the underline before assigning the
        /// text, using the same rule as the bad-value branch of GetLatestContent.
        /// </summary>
        public object LatestPriceLaeContent
        {
            get
            {
                return LatestPrice.Text;
            }
            set
            {
                // Underline only when the limit check passed and font blinking is not shielded.
                // The else branch clears an existing underline so a stale one does not stay after
                // the price leaves the limit.
                if (IsLimitUpOrLimitDown && !this.IsShiledFunction(ShieldFunctionType.ShieldFontBlink))
                {
                    LatestPrice.TextDecorations = TextDecorations.Underline;
                }
                else
                {
                    if (LatestPrice.TextDecorations != null)
                    {
                        LatestPrice.TextDecorations = null;
                    }
                }
                // A non-string value becomes null here through `as`, so callers pass formatted
                // strings.
                LatestPrice.Text = value as string;
            }
        }

        private Label RiseAmountLab;
        private Label RisePercentageLab;
        /// <summary>
        /// Resource keys for the button content. IsSelfStockState chooses StrDeleSelf when the
        /// security is in the self-stock list and StrAddSelf otherwise.
        /// </summary>
        private readonly string StrAddSelf = "SecurityHeaderWidget.AddSelf";
        private readonly string StrDeleSelf = "SecurityHeaderWidget.DeleSelf";


        /// <summary>
        /// Builds every child control and wires the layout. Fields declared further down, such as
        /// BtnSelfCode, MarkImage, StatuBlock, delayedBorder and delayedLab, are field
        /// initializers, so they already exist when this body runs.
        /// </summary>
        public NewSecurityHeaderWidget(ViewableModule parent_module) : base(parent_module)
        {
            MainDoc = new StackPanel() { Margin = new Thickness(3, 1, 7, 1) };
            TopDoc = new DockPanel { LastChildFill = true, Margin = new Thickness(0) };
            BottomDoc = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 2, 0, 0) };
            RLab = new TextBlock() { Text = "R", VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(0), ToolTip = "R-支持融资融券", Visibility = Visibility.Collapsed };
            QLab = new TextBlock() { Text = "Q", Margin = new Thickness(0), Padding = new Thickness(0), VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };
            CodeLab = new TextBlock() { Padding = new Thickness(0), Margin = new Thickness(4, 0, 0, 0), FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, MinWidth = 63 };
            NameLabPanel = new DockPanel { LastChildFill = false, Margin = new Thickness(4, 0, 0, 0) };
            NameLab = new SecurityNameLabel() { Padding = new Thickness(0), VerticalAlignment = VerticalAlignment.Center };
            mainContBorder = new Border() { CornerRadius = new CornerRadius(1), BorderThickness = new Thickness(1), Margin = new Thickness(4, 0, 0, 0), Height = 12, Visibility = Visibility.Collapsed };
            text = new TextBlock() { Text = "主力", FontSize = 10, TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            LatestPrice = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, FontWeight = FontWeights.Bold, Padding = new Thickness(0), FontSize = 18, Margin = new Thickness(0) };
            RiseAmountLab = new Label() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(7, 0, 0, 0) };
            RisePercentageLab = new Label() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 0, 0) };

            // WPF can raise Loaded more than once, for example when the element re-enters the
            // visual tree. The handlers are removed before being added so they are never attached
            // twice. The styling is queued at Background priority rather than applied inline.
            Loaded += (object sender, RoutedEventArgs e) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    NameLab.SetSecurityNameValueProperty(Control.FontWeightProperty, FontWeights.Bold);
                    NameLab.SetSecurityNameValueProperty(MarginProperty, ThickNessHelper.zero);
                    NameLab.SetTxtNoteResourceProperty(Control.FontSizeProperty, FontKeys.Smaller);
                    NameLab.SetTxtNoteValueProperty(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);
                    NameLab.SetTxtNoteValueProperty(VerticalAlignmentProperty, VerticalAlignment.Center);
                    NameLab.SetCheckNumBorderValueProperty(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);
                    NameLab.SetMainContractorTextValueProperty(Control.FontSizeProperty, 8d);
                    NameLab.SetMainContractorValueProperty(HeightProperty, 13d);
                    NameLab.CellDataTextChanged -= NameLab_CellDataTextChanged;
                    NameLab.CellDataTextChanged += NameLab_CellDataTextChanged;
                    NameLabPanel.SizeChanged -= NameLabPanel_SizeChanged;
                    NameLabPanel.SizeChanged += NameLabPanel_SizeChanged;
                }), DispatcherPriority.Background);
            };
            // The UserControl only wraps MainDoc, so children added to TopDoc and BottomDoc below
            // still appear in it.
            Child = CreateDefaultLayout();

            delayedLab.SetFontSizeKey(FontKeys.Smallest);
            text.SetForegroundKey(BrushKeys.DataFieldValue);

            mainContBorder.SetBorderBrushKey(BrushKeys.DataFieldValue);
            mainContBorder.Child = text;

            CodeLab.SetFontSizeKey(FontKeys.Bigger);

            NameLab.SetFontSizeKey(FontKeys.Bigger);

            // Fixed badge background parsed from a hex colour string. The text colour comes from a
            // theme key.
            System.Windows.Media.SolidColorBrush delayedBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#FF7777")));
            delayedBorder.Background = delayedBrush;
            delayedLab.SetForegroundKey(BrushKeys.C1);
            delayedBorder.Child = delayedLab;

            // In a DockPanel, children are placed in the order they are added. BtnSelfCode, added
            // first among the right-docked items, ends up at the far right with mainContBorder to
            // its left. CodeLab and NameLabPanel come after RLab and QLab, and NameLabPanel, as
            // the last child, fills the rest.
            TopDoc.AddChild(RLab, Dock.Left);
            TopDoc.AddChild(QLab, Dock.Left);
            TopDoc.AddChild(BtnSelfCode, Dock.Right);
            TopDoc.AddChild(mainContBorder, Dock.Right);
            TopDoc.AddChild(CodeLab, Dock.Left);
            TopDoc.AddChild(NameLabPanel, Dock.Left);
            NameLabPanel.AddChild(NameLab, Dock.Left);
            BtnSelfCode.SetFontSizeKey(FontKeys.Smaller);
            StatuBlock.SetFontSizeKey(FontKeys.Smaller);
            StatuBlock.SetForegroundKey(BrushKeys.Gray6);

            // BottomDoc does not fill its last child. The four left-docked items line up from the
            // left in add order. delayedBorder, the first right-docked child added, sits at the
            // right edge with StatuBlock just to its left.
            DockPanel.SetDock(LatestPrice, Dock.Left);
            DockPanel.SetDock(MarkImage, Dock.Left);
            DockPanel.SetDock(RiseAmountLab, Dock.Left);
            DockPanel.SetDock(RisePercentageLab, Dock.Left);
            DockPanel.SetDock(StatuBlock, Dock.Right);
            DockPanel.SetDock(delayedBorder, Dock.Right);

            BottomDoc.Children.Add(LatestPrice);
            BottomDoc.Children.Add(MarkImage);
            BottomDoc.Children.Add(RiseAmountLab);
            BottomDoc.Children.Add(RisePercentageLab);
            BottomDoc.Children.Add(delayedBorder);
            BottomDoc.Children.Add(StatuBlock);

            RLab.SetForegroundKey(BrushKeys.SecurityName);

            DockPanel.SetDock(TopDoc, Dock.Top);
            DockPanel.SetDock(BottomDoc, Dock.Top);

            MainDoc.Children.Add(TopDoc);
            MainDoc.Children.Add(BottomDoc);
            // The initial label matches the default false IsSelfStockState. The setter only reacts
            // to changes, so it would not set this key itself.
            BtnSelfCode.SetContentKey(StrAddSelf);
            // Adds or removes the current Security depending on IsSelfStockState. A full list, for
            // example count 50 with a maximum of 50, shows an error tip and adds nothing. This
            // handler never sets IsSelfStockState. The button text changes only when
            // SelfStock_SelfStockChanged or the Security setter recompute it.
            BtnSelfCode.Click += (object sender, RoutedEventArgs e) =>
            {
                if (!IsSelfStockState)
                {
                    if (NewProtocol.SelfStock.CurrentSecuities.Count >= NewProtocol.SelfStock.GetMaxCount)
                    {
                        _addSelfPickStockMildTip = TipControlExtension.ShowDefaultTip(BtnSelfCode, DirectionType.Top, TipIconType.Error, "Common.TipBox.NoMoreSelfStock");
                        return;
                    }
                    SelfStockHelper.AddSecurity(Security);
                    WeldalioBratenor.Current.SendActionNew(28928, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "加自选" });
                }
                else
                {
                    NewProtocol.SelfStock.Remove(Security);
                    WeldalioBratenor.Current.SendActionNew(28928, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "删自选" });
                }

            };
        }

        /// <summary>
        /// Recomputes membership for the current security and returns early when it is unchanged.
        /// This keeps a change to an unrelated security from flashing a tip. The confirmation tip
        /// is only shown while the widget is visible and the add bar is not shielded.
        /// </summary>
        private void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs e)
        {
            if (Security.IsNullOrBad(_security) == false)
            {
                var new_state = NewProtocol.SelfStock.Contains(_security);
                if (new_state == IsSelfStockState)
                    return;

                IsSelfStockState = new_state;
                if (IsVisible && !this.IsShiledFunction(ShieldFunctionType.ShieldAddSelfBar))
                {
                    var text_key = IsSelfStockState ? "Common.TipBox.AddedFavorite" : "Common.TipBox.DeletedFavorite";
                    _addSelfPickStockMildTip = TipControlExtension.ShowDefaultTip(BtnSelfCode, DirectionType.Top, TipIconType.HighlightCheck, text_key);
                }
            }
        }

        /// <summary>
        /// Fields for the one-shot request in DoRequest. ActiveLisstFields below are the fields for
        /// the push subscription in DoSubscription. SetFields decides which rise fields each list
        /// gets.
        /// </summary>
        private List<QuoteField> StaticListFields = new List<QuoteField>() { QuoteFields.security_name, QuoteFields.full_code, QuoteFields.latest, QuoteFields.prev_close, QuoteFields.sign, QuoteFields.stop_brand };
        private List<QuoteField> ActiveLisstFields = new List<QuoteField>() { QuoteFields.latest, QuoteFields.stop_brand };
        private string TestText = "国国国国国国国";

        private Label MarkImage = new Label() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 0, 0) };

        private Button BtnSelfCode = new Button() { Focusable = false, Padding = new Thickness(8, 3, 8, 3) };

        private WeldalioIcon diyimage = new WeldalioIcon("DrawingGroup.DiyWin");

        private TextBlock StatuBlock = new TextBlock() { TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(0) };

        /// <summary>
        /// Collapsed by default. The Security setter shows it only when OperationClass reports
        /// delayed quotes and the market is SpecialFutures.
        /// </summary>
        private Border delayedBorder = new Border() { Height = 18, Margin = new Thickness(4, 0, 0, 0), CornerRadius = new CornerRadius(2), VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };

        Label delayedLab = new Label() { Content = "延时", FontSize = 12, Height = 16, Padding = new Thickness(3, 0, 3, 0), VerticalContentAlignment = VerticalAlignment.Top };

        /// <summary>
        /// Holds the last tip shown from the button or the self-stock event. Each new tip replaces
        /// the reference.
        /// </summary>
        private MildTip _addSelfPickStockMildTip = null;
        private bool _IsSelfStockState;
        private Security _security = Security.BadSecurity;
        private bool _IsDataFromSuperTradeCache;

        /// <summary>
        /// Fields read from TrendDetailsDataCache when data comes from the cache rather than a live
        /// reply. Used by the CurTime setter and by DoRequest.
        /// </summary>
        public List<QuoteField> CurtimeFields = new List<QuoteField>() { QuoteFields.prev_close, QuoteFields.latest, QuoteFields.rise_percentage, QuoteFields.rise_amount };

        private DateTime _CurTime;

        /// <summary>
        /// Self-stock changes made while hidden are missed, so membership is read again here before
        /// UpdateNote refreshes the name cell. UnSubscribeWhenDisvisible removes exactly these
        /// three handlers.
        /// </summary>
        public override void SubscribeWhenVisible()
        {
            AggregatorInstance.EventAggregator.Subscribe<ListSettingEvent>(ListConfigChanged);
            NewProtocol.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
            PositionManager.PositionChanged += OnPositionChanged;
            if (Security.IsNullOrBad(_security) == false)
            {
                IsSelfStockState = NewProtocol.SelfStock.Contains(_security);
            }
            UpdateNote();
        }

        public override void UnSubscribeWhenDisvisible()
        {
            AggregatorInstance.EventAggregator.Unsubscribe<ListSettingEvent>(ListConfigChanged);
            NewProtocol.SelfStock.SelfStockChanged -= SelfStock_SelfStockChanged;
            PositionManager.PositionChanged -= OnPositionChanged;
        }

        /// <summary>
        /// Recolours the percentage from the text already on screen, with no new request. For
        /// example "+1.23%" is trimmed to "+1.23", and the colour key is computed from that value
        /// when it parses. Text such as "--" fails to parse and the colour is left as it was.
        /// </summary>
        private void ListConfigChanged(ListSettingEvent argEvent)
        {
            if (this.IsVisible)
            {
                if (RisePercentageLab.Content != null && RisePercentageLab.Content.ToString().TrimEnd('%').TryValueAsDouble(out var num))
                {
                    var dic = new Dictionary<Field, object>() { { QuoteFields.rise_percentage, num } };
                    RisePercentageLab.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, QuoteFields.rise_percentage, dic, FieldValueColor.Amount));
                }
            }
        }

        private void OnPositionChanged(object sender, EventArgs e)
        {
            UpdateNote();
        }

        private void NameLab_CellDataTextChanged()
        {
            ResetNameLabFontSize();
        }

        private void NameLabPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ResetNameLabFontSize();
        }

        /// <summary>
        /// Switches to the small font once the name's virtual width reaches the panel's actual
        /// width. For example, a panel 120 wide and a name 130 wide gives Small, while 150 against
        /// 130 gives Bigger. A zero or NaN width, as before the first layout, always gives Bigger.
        /// </summary>
        private void ResetNameLabFontSize()
        {
            var paramW = NameLabPanel.ActualWidth;
            var nameLabW = NameLab.NameLabelVirtualWidth;
            const double eps = 1e-10;
            if (double.IsNaN(paramW) == false && double.IsNaN(nameLabW) == false &&
                paramW > 0 && paramW - nameLabW < eps)
            {
                NameLab.SetSecurityNameValueProperty(TextBlock.FontSizeProperty, Weldalio.UI.Theme.Fonts.Small);
            }
            else
            {
                NameLab.SetSecurityNameValueProperty(TextBlock.FontSizeProperty, Weldalio.UI.Theme.Fonts.Bigger);
            }
        }

        /// <summary>
        /// Only a real change updates the button key and the name colour. GetSecurityNameColorKey
        /// reads _IsSelfStockState, so the field has to be assigned before that call.
        /// </summary>
        public bool IsSelfStockState
        {
            get
            {
                return _IsSelfStockState;
            }
            set
            {
                if (_IsSelfStockState != value)
                {
                    _IsSelfStockState = value;
                    var str_key = _IsSelfStockState ? StrDeleSelf : StrAddSelf;
                    BtnSelfCode.SetContentKey(str_key);

                    NameLab.SetSecurityNameResourceProperty(TextBlock.ForegroundProperty, GetSecurityNameColorKey());
                }

            }

        }

        /// <summary>
        /// A key from security_color_converter wins. Without one, self-stock members get
        /// DataUnchanged and all others get SecurityName.
        /// </summary>
        private string GetSecurityNameColorKey()
        {
            var security_color_key = security_color_converter.GetSecurityColorKey(Security);
            if (!string.IsNullOrEmpty(security_color_key))
            {
                return security_color_key;
            }
            else
            {
                return _IsSelfStockState ? BrushKeys.DataUnchanged : BrushKeys.SecurityName;
            }
        }

        // 代码的setter
        public Security Security
        {
            get
            {
                return _security;
            }
            // Null, bad and unchanged values are ignored, so setting the same security twice
            // triggers no new request. Self-stock state and badge visibility are updated later on
            // the dispatcher. The request only runs here while visible; when hidden, StartDataFeed
            // makes it later.
            set
            {
                if (Security.IsNullOrBad(value))
                    return;

                if (value.Equals(_security))
                    return;
                _security = value;

                if (_security.Market.Equals(Markets.GuangZhouFutures))
                {
                    StaticListFields.Add(QuoteFields.futures_rise_amount);
                    StaticListFields.Add(QuoteFields.futures_rise_percentage);
                    ActiveLisstFields.Add(QuoteFields.futures_rise_amount);
                    ActiveLisstFields.Add(QuoteFields.futures_rise_percentage);
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsSelfStockState = NewProtocol.SelfStock.Contains(value);
                    #region 处理自选、期权股份不需要看到“主力”
                    // Option markets hide the whole name label, not just the main-contract mark.
                    NameLab.Visibility = (_security.Market.IsOption()) ? Visibility.Collapsed : Visibility.Visible;
                    delayedBorder.Visibility = (OperationClass.Getinstance().ShowQuoteDelayed() && value.Market.Equals(Markets.SpecialFutures)) ? Visibility.Visible : Visibility.Collapsed;
                    #endregion
                }), DispatcherPriority.Background);

                if (!IsVisible)
                {
                    return;
                }

                DoRequest();
            }
        }

        /// <summary>
        /// Setting true removes latest from the one-shot fields and makes DoSubscription return
        /// without subscribing. Setting false does not put latest back.
        /// </summary>
        public bool IsDataFromSuperTradeCache
        {
            get
            {
                return _IsDataFromSuperTradeCache;
            }
            set
            {
                _IsDataFromSuperTradeCache = value;
                if (value)
                {
                    StaticListFields.Remove(QuoteFields.latest);
                }
            }
        }

        /// <summary>
        /// Each assignment reads the cached item for the current security at that time and renders
        /// it at once. Because UpdateInfo is called with isPush false, the cached item also becomes
        /// the new old_dic.
        /// </summary>
        public DateTime CurTime
        {
            get
            {
                return _CurTime;
            }
            set
            {
                _CurTime = value;
                var CurTimeDic = TrendDetailsDataCache.instance.GetDataItem(_security, value, CurtimeFields);
                UpdateInfo(CurTimeDic.ConvertToObjectDic(),false);
            }
        }

        /// <summary>
        /// Set by DoRequest to the raw name text, then passed to GetSecurityName subscribers.
        /// </summary>
        public string _securityName;

        public string SecurityName
        {
            get
            {
                return _securityName;
            }
            set
            {
                _securityName = value;
            }
        }

        // 创建widget的外观
        public System.Windows.Controls.UserControl CreateDefaultLayout()
        {
            // Wraps MainDoc in a UserControl carrying the default font settings. Used once, as
            // Child, in the constructor.
            var uc = new UserControl();
            uc.Content = MainDoc;
            uc.SetDefaultFontConfig();
            return uc;
        }

        /// <summary>
        /// Does nothing for a bad security. Otherwise DoRequest is queued at Background priority,
        /// and DoRequest closes any existing feed itself.
        /// </summary>
        public override void StartDataFeed()
        {
            if (Security.IsNullOrBad(Security))
            {
                return;
            }

            Logger.Debug("SecurityHeader StartDataFeeds" + $"{Security.Code}", true);

            Dispatcher.BeginInvoke(new Action(() =>
            {
                DoRequest();
            }), DispatcherPriority.Background);


        }

        /// <summary>
        /// Raised by DoRequest with the display name after each successful reply.
        /// </summary>
        public event GetSecurityNameHandle GetSecurityName;

        public event UpdateSecurityLabelHandle UpdateSecurityLabel;

        /// <summary>
        /// Raised by DoRequest with rise_percentage when the reply has it, and by UpdateAverage.
        /// </summary>
        public event UpdateAverageHandle UpdateAvgHandle;

        /// <summary>
        /// Closes the push feed, if any. DoRequest calls this first, so at most one subscription
        /// from this widget is open.
        /// </summary>
        public override void StopDataFeed()
        {
            Debugger.Log(0, "", $"SecurityHeader StopDataFeed" + $"{Security.Code}");
            Logger.Debug("SecurityHeader StopDataFeed" + $"{Security.Code}", true);

            pushWrapper?.Close();
        }

        /// <summary>
        /// Only two-character market strings are considered. The feed restarts when that string is
        /// found starting at index 1 of the current security's market string.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2)
            {
                if (Security.IsNullOrBad(_security) == false && _security.Market.ToString().IndexOf(market) == 1)
                {
                    RestartDataFeed();
                }
            }
        }

        /// <summary>
        /// Reports only the bottom row's rendered height, not the whole header.
        /// </summary>
        public double GetHeight()
        {
            return BottomDoc.ActualHeight;
        }

        /// <summary>
        /// Read through the current context on each use, so a replaced context is picked up.
        /// </summary>
        private static IDataAccessor DataAccessor
        {
            get
            {
                return WeldalioContextHelper.WeldalioContext?.DataAccessor;
            }
        }

        /// <summary>
        /// Full reload for the current Security. It adds market-specific fields to a copy of
        /// StaticListFields and awaits one realtime reply. It then fills code, name cell, tooltip
        /// and flags, renders prices through UpdateInfo, and starts the push feed. With no entry
        /// for Security in the reply, it returns after logging and leaves the old display in place.
        /// </summary>
        private async Task DoRequest()
        {
            Debugger.Log(0, "", $"SecurityHeader DoRequest" + $"{Security.Code}");
            Logger.Debug("SecurityHeader DoRequest" + $"{Security.Code}", true);

            StopDataFeed();

            // ToList copies the list, so the stop_brand, TPBZ and NewListingSign additions below
            // stay local to this request.
            var fields = StaticListFields.ToList();
            if (Security.Market.IsOneOf(Markets.ShanghaiStockA,
                                    Markets.ShenzhenStockA,
                                    Markets.ShanghaiStockB,
                                    Markets.ShenzhenStockB,
                                    Markets.ShanghaiCDR) &&
                !fields.Contains(QuoteFields.stop_brand))
            {
                fields.Add(QuoteFields.stop_brand);
            }
            // TPBZ is only requested for USTM. UpdateInfo reads it only for that market too.
            if (Security.Market.IsOneOf(Markets.USTM) && !fields.Contains(QuoteFields.TPBZ))
            {
                fields.Add(QuoteFields.TPBZ);
            }

            // NewListingSign is requested for both Beijing bond checks, matching the status branch
            // in UpdateInfo.
            if (SecurityToBlock.instance.IsBeiJingBonds(Security) || SecurityToBlock.instance.IsBJKZZSecurity(Security))
            {
                if (!fields.Contains(QuoteFields.NewListingSign))
                {
                    fields.Add(QuoteFields.NewListingSign);
                }
            }
            var parameter = DataAccessor.ParameterFactory.Realtime.Create(Security, fields);
            var reply = await DataAccessor.RequestRealtimeDataAsync(parameter);
            if (reply == null || reply.Data?.Any() != true || !reply.Data.TryGetValue(Security, out var real_time_data))
            {
                Debugger.Log(0, "", $"SecurityHeader DoRequest reply.data.Count == 0" + $"{Security.Code}");
                Logger.Debug("SecurityHeader DoRequest reply.data.Count == 0" + $"{Security.Code}", true);
                return;
            }
            // Keys are cast to Field so this dictionary matches what UpdateInfo, the converters
            // and old_dic expect.
            dic = real_time_data.ToDictionary(p => (Field)p.Key, p => p.Value);

            if (UpdateAvgHandle != null && UpdateAvgHandle.GetInvocationList().Length > 0 &&
                dic.Keys.Contains(QuoteFields.rise_percentage))
            {
                UpdateAvgHandle(dic[QuoteFields.rise_percentage].ValueAsDouble());
            }

            var nametext = FieldTextConverter.Convert(Security, QuoteFields.security_name, dic, FieldValueFormat.Raw);
            // For options and OTC funds, the code shown comes from StockNameCache after the main
            // market's names are requested. All other securities show their own Code.
            if (Security.Market.IsOption() || Security.IsOtcFund())
            {
                await StockNameRequestManager.instance.RequestStockName(StockNameRequestManager.instance.GetMainMarket(Security));
            }
            CodeLab.Text = Security.Market.IsOption() || Security.IsOtcFund() ? await StockNameCache.instance.AsyncGetOptionCodeByKey(Security) : Security.Code.ToString();
            #region 使用中
            // Colour from the reply. With ShiledNameColor it is replaced by the self-stock colour,
            // and the check-number mark and sticky note below are left off.
            var colorkey = FieldColorKeyCoverter.Convert(Security, QuoteFields.security_name, dic, FieldValueColor.Default);
            if (this.IsShiledFunction(ShieldFunctionType.ShiledNameColor))
            {
                colorkey = Helpers.GetSelfStockBrushColorKeyNoCheck(Security);
            }
            CellData = new CellData(nametext, colorkey) { security = Security };
            if (!this.IsShiledFunction(ShieldFunctionType.ShiledNameColor))
            {
                var numMark = WidgetPluginService.MarkManager?.GetNumberMarkInfo(Security);
                // The mark is shown one-based: a stored Value of 0 displays as "1". With no mark
                // the text is empty and GetSecurityCheckColorKey gives Transparent.
                CellData extra = new CellData((numMark != null) ? (numMark.Value + 1).ToString() : string.Empty, GetSecurityCheckColorKey(Security));
                CellData.extra = extra;
            }
            var sticky_note = WidgetPluginService.StickyNoteManager?.GetStickyNote(Security);
            if (!this.IsShiledFunction(ShieldFunctionType.ShiledNameColor))
            {
                CellData.Lbl_StickyNote = sticky_note;
            }
            // The main-contract mark only applies to futures or spot securities that
            // MainContractClass lists as main contracts.
            NameLab.IsMainContractor = Security.Market.IsFutureOrSpot() && MainContractClass.Getinstance().IsMainContract(Security);
            NameLab.CellDataText = CellData;
            NameLab.SetTxtNoteValueProperty(MarginProperty, new Thickness(0, 0, 0, 0));
            #endregion
            // Runs in the background and only ever sets a tooltip; the rest of this method does
            // not wait for it.
            StartRequestSecurityFullName(Security, dic);

            SecurityName = nametext;
            GetSecurityName?.Invoke(SecurityName);
            NameLab.SetSecurityNameResourceProperty(TextBlock.ForegroundProperty, colorkey);
            CodeLab.SetForegroundKey(BrushKeys.Gray8);

            // Example: prev_close 10.00 and pre_settlement 10.20 on a pre-settle market gives
            // Preclose 10.20. A NaN pre_settlement leaves 10.00.
            if (dic.TryGetValue(QuoteFields.prev_close, out var pre))
            {
                Preclose = dic[QuoteFields.prev_close].ValueAsDouble();

                if (Security.Market.IsCalRisePercentByPreSettle() || Security.Market.IsOption())
                {
                    if (dic.ContainsKey(QuoteFields.pre_settlement))
                    {
                        var pre_settle = dic[QuoteFields.pre_settlement].ValueAsDouble();
                        if (!double.IsNaN(pre_settle))
                        {
                            Preclose = pre_settle;
                        }
                    }
                }
            }

            // Cache mode renders the TrendDetailsDataCache item at CurTime instead of the live
            // reply. Either way old_dic is replaced, because isPush is false.
            if (IsDataFromSuperTradeCache)
            {
                var CurTimeDic = TrendDetailsDataCache.instance.GetDataItem(_security, CurTime, CurtimeFields);
                UpdateInfo(CurTimeDic.ConvertToObjectDic(),false);
            }
            else
            {
                UpdateInfo(dic);
            }
            // Called after UpdateInfo has set old_dic. That assignment happens before UpdateInfo's
            // first await, so it is in place before any push can arrive.
            DoSubscription();


            // Hidden first, so a security without the qualifying sign value never keeps the Q flag
            // from an earlier security.
            QLab.Visibility = Visibility.Collapsed;
            if (dic.TryGetValue(QuoteFields.sign, out var o))
            {
                var str = dic[QuoteFields.sign].ValueAsString();
                if (Security.Market.IsOneOf(Markets.ShanghaiBond,
                        Markets.ShenzhenBond,
                        Markets.USTD))
                {
                    // The length check guards Substring(5,1): a sign string of 5 or fewer
                    // characters can never show Q.
                    if (str.Length > 5 && (str.Substring(5, 1) == "L" || str.Substring(5, 1) == "\x01"  || str.Substring(5, 1) == "\x02"))
                    {
                        QLab.Visibility = Visibility.Visible;
                        QLab.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.DataRise);
                        CodeLab.Margin = new Thickness(4, 0, 0, 0);
                    }
                    else
                    {
                        CodeLab.Margin = new Thickness(0, 0, 0, 0);
                    }
                }
                else
                {
                    CodeLab.Margin = new Thickness(0, 0, 0, 0);
                }
            }

            // This block runs after the QLab block, so CodeLab's final margin is decided here by
            // IsRzrq alone.
            if (Security.IsRzrq())
            {
                RLab.Visibility = Visibility.Visible;
                CodeLab.Margin = new Thickness(4, 0, 0, 0);
            }
            else
            {
                RLab.Visibility = Visibility.Collapsed;
                CodeLab.Margin = new Thickness(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// The tooltip is cleared first so an earlier security's full name never stays. Only USHI
        /// and USZI parent markets look up a full name, off the UI thread. It is shown only when it
        /// differs from the short security_name in the reply.
        /// </summary>
        private void StartRequestSecurityFullName(Security reqSecurity, Dictionary<Field, object> dic)
        {
            NameLab.ToolTip = null;
            if (reqSecurity.Market.ParentMarket.IsOneOf(Markets.USHI, Markets.USZI))
            {
                Task.Run(() =>
                {
                    var name = StockNameCache.instance.GetStockNameByType(reqSecurity, StockNameType.IndexFullName);
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        Weldalio.Core.Protocols.Logger.Info($"获取到了股票 {reqSecurity} 的全称为 {name}", true);
                        if (dic.TryGetValue(QuoteFields.security_name, out var shortName) && !shortName.Equals(name))
                        {
                            SetNameLabToolTip(reqSecurity, name);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// The tooltip is applied on the UI thread and only if Security is still reqSecurity. A
        /// lookup that finishes after the user has switched securities is therefore dropped.
        /// </summary>
        private void SetNameLabToolTip(Security reqSecurity, string fullName)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Security == reqSecurity)
                {
                    if (!string.IsNullOrEmpty(fullName))
                    {
                        NameLab.ToolTip = fullName.GetCurrentLanguageText();
                    }
                }
            }));
        }
        /// <summary>
        /// Maps a single status character to its display text. Any character not listed, including
        /// an empty status, gives "--".
        /// </summary>
        private string GetShanghaiBondState(char state)
        {
            string ret = "--";

            if (state == '0')
            {
                ret = "未上市";
            }
            else if (state == 'C')
            {
                ret = "盘前集合竞价";
            }
            else if (state == 'T')
            {
                ret = "连续竞价";
            }
            else if (state == 'E')
            {
                ret = "闭市";
            }
            else if (state == 'P')
            {
                ret = "停牌";
            }
            else if (state == 'M')
            {
                ret = "可恢复交易熔断";
            }
            else if (state == 'N')
            {
                ret = "不可恢复交易熔断";
            }
            else if (state == 'U')
            {
                ret = "收盘集合竞价";
            }
            else if (state == 'A')
            {
                ret = "连续竞价关闭";
            }
            else if (state == 'H')
            {
                ret = "盘后固价";
            }
            return ret;
        }
        /// <summary>
        /// Builds the status text from stop_brand for securities whose parent market is
        /// ShanghaiIndex or ShenzhenIndex; any other parent market gives "--". For Shanghai, a
        /// third character of '0' takes precedence over everything else. C1 and T1 match on both
        /// characters, and the rest match on the first character only. For example, "E10" gives the
        /// not-listed text, while "T11" gives continuous auction. isAfterPrice is set only for the
        /// after-hours fixed-price state.
        /// </summary>
        private string GetText(string StopBrandStr, ref bool isAfterPrice)
        {
            //A 连续竞价关闭
            //C 开盘集合竞价
            //E 闭市
            //F 交易日结束
            //P 暂停交易
            //S 启动
            //H 盘后固价
            //T 连续竞价
            //U 收盘集合竞价
            //M可恢复交易的熔断
            //N不可恢复交易的熔断
            string ret = "--";

            if (Security.Market.ParentMarket == Markets.ShanghaiIndex)
            {
                if (string.IsNullOrEmpty(StopBrandStr))
                    return ret;

                if (StopBrandStr.Length < 2)
                {
                    // A one-character Shanghai status is only interpreted for ShanghaiBond,
                    // through the single-character table. Other Shanghai securities with one
                    // character get "--".
                    if (Security.Market.Equals(Markets.ShanghaiBond) && StopBrandStr.Length > 0)
                    {
                        return GetShanghaiBondState(StopBrandStr[0]);
                    }
                    else
                    {
                        return ret;
                    }
                }

                var state = StopBrandStr.Substring(0, 2);
                if (StopBrandStr.Length >= 3 && StopBrandStr[2] == '0')
                {
                    ret = "未上市";
                }
                else if (state == "C1")
                {
                    ret = "盘前集合竞价";
                }
                else if (state == "T1")
                {
                    ret = "连续竞价";
                }
                else if (StopBrandStr[0] == 'E')
                {
                    ret = "闭市";
                }
                else if (StopBrandStr[0] == 'P')
                {
                    ret = "停牌";
                }
                else if (StopBrandStr[0] == 'M')
                {
                    ret = "可恢复交易熔断";
                }
                else if (StopBrandStr[0] == 'N')
                {
                    ret = "不可恢复交易熔断";
                }
                else if (StopBrandStr[0] == 'U')
                {
                    ret = "收盘集合竞价";
                }
                else if (StopBrandStr[0] == 'A')
                {
                    ret = "连续竞价关闭";
                }
                else if (StopBrandStr[0] == 'H')
                {
                    ret = "盘后固价";
                    isAfterPrice = true;
                }

            }
            else if (Security.Market.ParentMarket == Markets.ShenzhenIndex)
            {
                if (StopBrandStr == null || StopBrandStr.Length < 2)
                    return ret;

                var state = StopBrandStr.Substring(0, 2);

                // For Shenzhen, a second character of '1' is checked first. So "T1" gives the
                // halted text, while "T0" gives continuous auction.
                if (state[1] == '1')
                {
                    ret = "停牌";
                }
                else if (state == "O0")
                {
                    ret = "盘前集合竞价";
                }
                else if (state == "T0")
                {
                    ret = "连续竞价";
                }
                else if (state == "V0")
                {
                    ret = "波动性中断";
                }
                else if (StopBrandStr[0] == 'B')
                {
                    ret = "连续竞价";
                }
                else if (StopBrandStr[0] == 'C')
                {
                    ret = "收盘集合竞价";
                }
                else if (StopBrandStr[0] == 'E')
                {
                    ret = "闭市";
                }
                else if (StopBrandStr[0] == 'H')
                {
                    ret = "临时停牌";
                }
                else if (StopBrandStr[0] == 'A') //暂未观察到深交所盘后定价状态
                {
                    ret = "盘后固价";
                    isAfterPrice = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Transparent when no number mark exists. Otherwise the colour comes from the mark's
        /// stored value, not the one-based number that is displayed.
        /// </summary>
        public static string GetSecurityCheckColorKey(Security security)
        {
            NumberMark numMark = WidgetPluginService.MarkManager?.GetNumberMarkInfo(security);
            if (numMark == null)
                return BrushKeys.Transparent;
            return Helpers.check_number_color_list(numMark.Value);
        }


        /// <summary>
        /// Renders price, rise and status from a field dictionary. A non-push call replaces
        /// old_dic. A push call copies only meaningful values into old_dic and renders the merged
        /// result, so fields missing from a push keep their last value. A push needs an earlier
        /// non-push call, because it writes into old_dic.
        /// </summary>
        private async Task UpdateInfo(Dictionary<Field, object> dic,bool isPush = false)
        {
            if (!isPush)
            {
                old_dic = dic;
            }
            else
            {
                foreach (var item in dic)
                {
                    // Values flagged by IsPushNoUpdate are skipped, so they do not overwrite real
                    // data.
                    if (item.Value is double && item.Value.ValueAsDouble().IsPushNoUpdate())
                    {
                        continue;
                    }
                    if (item.Value is string && item.Value.ValueAsString().IsPushNoUpdate())
                    {
                        continue;
                    }
                    //存在证券名称置空情况
                    if (item.Key.Equals(QuoteFields.security_name))
                    {
                        // The name is never taken from pushes, so a blank pushed name cannot clear
                        // it.
                        continue;
                    }
                    old_dic[item.Key] = dic[item.Key];
                }
                // old_dic is changed in place and reused, so the next push starts from this merged
                // state.
                dic = old_dic;
            }
            {
                #region 盘中闪黄闪红
                // The underline for limit-up or limit-down needs the limit prices, so a second
                // realtime request is made for upperlim and lowerlim. If that reply has no data
                // for the security, no underline is drawn for this call.
                if(this.IsShiledFunction(ShieldFunctionType.ShieldFontBlink)==false &&
                (Security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA,Markets.ShanghaiRisk, Markets.StockOff, Markets.QuitArrange)))
                {
                    // Only these markets get the limit check, and only when font blinking is not
                    // shielded. Every other case resets the flag to false.
                    var latest = dic.get_value(QuoteFields.latest);
                    var reply = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security>() { _security }, this.ListFields);
                    var serialData = new Weldalio.Core.RealtimeReplyDataWithCache(reply, ListFields);

                    if (serialData.Data != null && serialData.Data.TryGetValue(_security, out var data))
                    {
                        double upperlim = data.get_value(QuoteFields.upperlim);
                        double lowerlim = data.get_value(QuoteFields.lowerlim);

                        // The flag must be final before GetLatestContent, which reads it to decide
                        // the underline.
                        IsLimitUpOrLimitDown = Helpers.IsLimitUpOrLimitDown(latest, upperlim, lowerlim);
                    }
                    else
                    {
                        IsLimitUpOrLimitDown = false;
                    }
                }
                else
                {
                    IsLimitUpOrLimitDown = false;
                }
                #endregion
                GetLatestContent(QuoteFields.latest, dic);


                string price_rise;
                string percentage_rise;
                // Option and pre-settle markets use the futures rise fields. SetFields or the
                // GuangZhouFutures branch of the Security setter are what add those fields to the
                // request lists.
                if (Security.Market.IsOption() || Security.Market.IsCalRisePercentByPreSettle())
                {
                    price_rise = FieldTextConverter.Convert(Security, QuoteFields.futures_rise_amount, dic, FieldValueFormat.RiseAmount);
                    percentage_rise = FieldTextConverter.Convert(Security, QuoteFields.futures_rise_percentage, dic, FieldValueFormat.RisePercentage);
                    RiseAmountLab.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, QuoteFields.futures_rise_amount, dic, FieldValueColor.Amount));
                    RisePercentageLab.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, QuoteFields.futures_rise_percentage, dic, FieldValueColor.Amount));
                }
                else
                {
                    price_rise = FieldTextConverter.Convert(Security, QuoteFields.rise_amount, dic, FieldValueFormat.RiseAmount);
                    percentage_rise = FieldTextConverter.Convert(Security, QuoteFields.rise_percentage, dic, FieldValueFormat.Percent_2Decimal_Plus);
                    RiseAmountLab.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, QuoteFields.rise_amount, dic, FieldValueColor.Amount));
                    RisePercentageLab.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, QuoteFields.rise_percentage, dic, FieldValueColor.Amount));
                }

                #region 延迟屏蔽字段
                // With ShieldQuoteDelayed, the percentage is always formatted from
                // rise_percentage, overriding the futures choice above.
                if (this.IsShiledFunction(ShieldFunctionType.ShieldQuoteDelayed))
                {
                    percentage_rise = FieldTextConverter.Convert(Security, QuoteFields.rise_percentage, dic, FieldValueFormat.RisePercentage);
                }
                #endregion

                LatestPrice.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, QuoteFields.latest, dic, FieldValueColor.Latest));
                RiseAmountLab.Content = price_rise;
                // A percentage text containing the halt marker hides the label. Its content is
                // left at the previous value rather than updated.
                if (percentage_rise.Contains("停牌"))
                {
                    RisePercentageLab.Visibility = Visibility.Collapsed;
                }
                else
                {
                    RisePercentageLab.Visibility = Visibility.Visible;
                    RisePercentageLab.Content = percentage_rise;
                }

                // Status text by market: stop_brand for the listed exchange markets, TPBZ for
                // USTM, NewListingSign for Beijing bonds, and empty for everything else. A listed
                // market without stop_brand keeps the empty default.
                string text = string.Empty;
                if (this.Security.Market.IsOneOf(Markets.ShenzhenStockA,
                                        Markets.ShanghaiStockA,
                                        Markets.ShenzhenStockB,
                                        Markets.ShanghaiStockB,
                                        Markets.ShenzhenCDR,
                                        Markets.ShanghaiCDR,
                                        Markets.ShanghaiRisk,
                                        Markets.QuitArrange,
                                        Markets.StockOff,
                                        Markets.ShanghaiFund,
                                        Markets.ShenzhenFund,
                                        Markets.ShanghaiBond,
                                        Markets.ShenzhenBond))
                {
                    if (dic.ContainsKey(QuoteFields.stop_brand))
                    {
                        string stop_brand = dic[QuoteFields.stop_brand].ValueAsString();
                        bool isAfterPrice = false;
                        text = GetText(stop_brand, ref isAfterPrice).GetCurrentLanguageText();
                        // The hover popup is only enabled for KCB or CYB securities in the
                        // after-hours fixed-price state. HasBindAfterTrending prevents attaching
                        // the handlers twice. Any other status closes an open popup and detaches
                        // the handlers.
                        if (isAfterPrice && (SecurityToBlock.instance.IsKCBSecurity(this.Security) || SecurityToBlock.instance.IsCYBSecurity(this.Security)))
                        {
                            if (!HasBindAfterTrending)
                                BindingAfterTrending();
                        }
                        else
                        {
                            if (null != AfterTrendPopup)
                                AfterTrendPopup.IsOpen = false;
                            UnBindingAfterTrending();
                        }
                    }
                }
                else if (this.Security.Market.IsOneOf(Markets.USTM) && dic.ContainsKey(QuoteFields.TPBZ))
                {
                    // DoRequest only adds TPBZ to the requested fields for this market.
                    string tpbzStr = dic[QuoteFields.TPBZ].ValueAsString();
                    text = Helpers.GetTPBZText(tpbzStr).GetCurrentLanguageText();
                }
                else if ((SecurityToBlock.instance.IsBeiJingBonds(this.Security) || SecurityToBlock.instance.IsBJKZZSecurity(this.Security)) && dic.ContainsKey(QuoteFields.NewListingSign))
                {
                    // Only reached for Beijing bonds when DoRequest or a push supplied
                    // NewListingSign.
                    string newListingSignStr = dic[QuoteFields.NewListingSign].ValueAsString();
                    text = Helpers.GetNewListingSignText(newListingSignStr).GetCurrentLanguageText();

                }
                        else
                {
                    text = string.Empty;
                }
                StatuBlock.Text = text;
            }
        }


        /// <summary>
        /// Picks the arrow by comparing now with pre, creating each icon once and reusing it. If
        /// either value is NaN, both comparisons are false and the empty icon is shown.
        /// </summary>
        private void GetMarkKey(double now, double pre)
        {
            if (now < pre)
            {
                IconFall ??= new WeldalioIcon("Geometry.Fall", BrushKeys.DataFall, BrushKeys.DataFall) { Padding = new Thickness(2, 0, 1, 0) };
                MarkImage.Content = IconFall;
            }
            else if (now > pre)
            {
                IconRise ??= new WeldalioIcon("Geometry.Rise", BrushKeys.DataRise, BrushKeys.DataRise) { Padding = new Thickness(2, 0, 1, 0) };
                MarkImage.Content = IconRise;
            }
            else
            {
                IconNull ??= new WeldalioIcon();
                MarkImage.Content = IconNull;
            }
        }


        /// <summary>
        /// Opens the push feed, but not in cache mode and not while hidden. Any previous feed is
        /// closed first, so only one handler receives pushes.
        /// </summary>
        private void DoSubscription()
        {
            if (_IsDataFromSuperTradeCache)
            {
                Debugger.Log(0, "", $"SecurityHeader DoRequest _IsDataFromSuperTradeCache" + $"{Security.Code}");
                Logger.Debug("SecurityHeader DoRequest _IsDataFromSuperTradeCache" + $"{Security.Code}", true);
                return;
            }
            Debugger.Log(0, "", $"SecurityHeader DoSubscription" + $"{Security.Code}");
            Logger.Debug("SecurityHeader DoSubscription" + $"{Security.Code}", true);

            var fields = ActiveLisstFields.ToList();
            if (Security.Market.IsOneOf(Markets.ShanghaiStockA,
                                    Markets.ShenzhenStockA,
                                    Markets.ShanghaiStockB,
                                    Markets.ShenzhenStockB,
                                    Markets.ShanghaiCDR) &&
                !fields.Contains(QuoteFields.latest))
            {
                fields.Add(QuoteFields.stop_brand);
            }

            // Beijing bonds get NewListingSign in pushes as well, so their status text can update.
            if (SecurityToBlock.instance.IsBeiJingBonds(Security) || SecurityToBlock.instance.IsBJKZZSecurity(Security))
            {
                if (!fields.Contains(QuoteFields.NewListingSign))
                {
                    fields.Add(QuoteFields.NewListingSign);
                }
            }

            pushWrapper?.Close();
            if (IsVisible)
            {
                var parameter = DataAccessor.ParameterFactory.Realtime.Create(Security, fields);
                pushWrapper = DataAccessor.SubscribeRealtime(parameter);
                pushWrapper.ParseDataPushed += HeaderPushJob_Pushed;
            }
        }

        /// <summary>
        /// Ignores pushes without data for the current Security, such as those still arriving for a
        /// previous one. The rest is converted and handed to UpdateInfo on the UI thread in merge
        /// mode.
        /// </summary>
        private void HeaderPushJob_Pushed(IPushWrapper<IRealtimeSubScribeData> pushWrapper, IRealtimeSubScribeData subScribeData)
        {
            if (subScribeData.Data == null || subScribeData.Data.TryGetValue(Security, out var DicFieldValue) == false)
                return;

            var updateDic = DicFieldValue.ToDictionary(p => (Field)p.Key, p => p.Value);

            Dispatcher.InvokeAsync(new Action(async () =>
            {
                await UpdateInfo(updateDic,true);
            }));
        }

        /// <summary>
        /// Chooses the rise fields for the layout key: the futures variants for gold spot and the
        /// two index-future keys, the plain ones for every other key. Gold spot also requests
        /// pre_settlement, and REITs hides the status text.
        /// </summary>
        public void SetFields(string Key)
        {
            if (Key == Weldalio.Core.QuotationLayoutKeys.GoldSpot || Key == Weldalio.Core.QuotationLayoutKeys.IndexFuture || Key == Weldalio.Core.QuotationLayoutKeys.FuturesIndexContract)
            {
                StaticListFields.Add(QuoteFields.futures_rise_amount);
                StaticListFields.Add(QuoteFields.futures_rise_percentage);
                ActiveLisstFields.Add(QuoteFields.futures_rise_amount);
                ActiveLisstFields.Add(QuoteFields.futures_rise_percentage);
            }
            else
            {
                StaticListFields.Add(QuoteFields.rise_amount);
                StaticListFields.Add(QuoteFields.rise_percentage);
                ActiveLisstFields.Add(QuoteFields.rise_amount);
                ActiveLisstFields.Add(QuoteFields.rise_percentage);
            }
            if (Key == Weldalio.Core.QuotationLayoutKeys.GoldSpot)
            {
                StaticListFields.Add(QuoteFields.pre_settlement);
            }
            if (Key == Weldalio.Core.QuotationLayoutKeys.REITs)
            {
                StatuBlock.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Always reports true. The setter discards assignments.
        /// </summary>
        public override bool isLogicSealMember { get => true; set { } }

        /// <summary>
        /// Rebuilds the name cell from CellData's value and colour with fresh marks and sticky
        /// note, without a new request. Unlike DoRequest, a null sticky note is not assigned.
        /// Exceptions are reported to the APM centre rather than passed to the caller.
        /// </summary>
        public void UpdateNote()
        {
            try
            {
                if (CellData == null)
                    return;
                var newCell = new CellData(CellData.value, CellData.foreground_key) { security = Security };
                if (!this.IsShiledFunction(ShieldFunctionType.ShiledNameColor))
                {
                    NumberMark numMark = WidgetPluginService.MarkManager?.GetNumberMarkInfo(Security);
                    CellData extra = new CellData((numMark != null) ? (numMark.Value + 1).ToString() : string.Empty, GetSecurityCheckColorKey(Security));
                    newCell.extra = extra;
                }
                var sticky_note = WidgetPluginService.StickyNoteManager?.GetStickyNote(Security);
                if (!this.IsShiledFunction(ShieldFunctionType.ShiledNameColor) && sticky_note != null)
                {
                    newCell.Lbl_StickyNote = sticky_note;
                }
                NameLab.CellDataText = newCell;
                // Uses the dic field from the last DoRequest, not the merged push snapshot.
                NameLab.SetSecurityNameResourceProperty(TextBlock.ForegroundProperty, FieldColorKeyCoverter.Convert(Security, QuoteFields.security_name, dic, FieldValueColor.Default));
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = nameof(NewSecurityHeaderWidget), Business = "UpdateNote" }, ex);
            }
        }

        /// <summary>
        /// Lets other code forward a percentage to UpdateAvgHandle subscribers; nothing happens
        /// with none.
        /// </summary>
        public void UpdateAverage(double percentage)
        {
            UpdateAvgHandle?.Invoke(percentage);
        }
        public DockPanel HeaderBottomPanel
        {
            get { return BottomDoc; }
        }

        private IEnumerable<ShieldFunctionType> _shieldFunctions;
        /// <summary>
        /// Only the add-self button and the status text are hidden when the set is assigned.
        /// Assigning a set without them does not show them again. Other shield checks in this class
        /// run each time their code path executes.
        /// </summary>
        public IEnumerable<ShieldFunctionType> ShieldFunctions
        {
            get
            {
                return _shieldFunctions;
            }
            set
            {
                _shieldFunctions = value;
                if (this.IsShiledFunction(ShieldFunctionType.ShiledAddSelfButton))
                {
                    BtnSelfCode.Visibility = Visibility.Collapsed;
                }
                if (this.IsShiledFunction(ShieldFunctionType.ShieldAfterTrade))
                {
                    StatuBlock.Visibility = Visibility.Collapsed;
                }
            }
        }

        public bool IsHasCheckTable { get; set; }

        #region
        private WeldalioIcon IconRise;
        private WeldalioIcon IconFall;
        private WeldalioIcon IconNull;

        /// <summary>
        /// The current push subscription, replaced by DoSubscription and closed by StopDataFeed.
        /// </summary>
        IPushWrapper<IRealtimeSubScribeData> pushWrapper { get; set; }
        /// <summary>
        /// The complete field snapshot that push updates merge into. See UpdateInfo.
        /// </summary>
        private Dictionary<Field, object> old_dic;

        private bool HasBindAfterTrending = false;
        private TopMostPopup AfterTrendPopup;
        private Widget TrendWidget;


        /// <summary>
        /// Shows the latest price with the security's decimal count. For example 12.3456 with 2
        /// decimals formats with "F2" as "12.35". A bad, "--" or empty value shows the converter's
        /// compact text in the C2 colour, clears the arrow and returns early. A missing field
        /// leaves "--" and the arrow unchanged.
        /// </summary>
        public void GetLatestContent(Field id, Dictionary<Field, object> FieldData)
        {
            string main_str = "--";

            if (FieldData.TryGetValue(id, out var value))
            {
                if (value.IsBad() || value.ValueAsString() == "--" || value.ToString() == "")
                {
                    LatestPrice.SetForegroundKey(BrushKeys.C2);
                    LatestPrice.Text = FieldTextConverter.Convert(Security, QuoteFields.latest, FieldData, FieldValueFormat.ContentTooTight);
                    if (IsLimitUpOrLimitDown && !this.IsShiledFunction(ShieldFunctionType.ShieldFontBlink))
                    {
                        LatestPrice.TextDecorations = TextDecorations.Underline;
                    }
                    else
                    {
                       if(LatestPrice.TextDecorations != null)
                        {
                            LatestPrice.TextDecorations = null;
                        }
                    }
                    MarkImage.Content = new WeldalioIcon();
                    return;
                }

                var lastest = value.ValueAsDouble();
                // A bad security falls back to 2 decimals.
                uint Code_decimal = Security.IsNullOrBad(Security) ? 2 : Security.GetCodeDecimal();
                main_str = lastest.ToString(string.Format("F{0}", Code_decimal));


                object value2;
                double pre = double.NaN;
                // The arrow compares against prev_close normally, and against pre_settlement for
                // pre-settle and option markets. If the reference field is missing, the arrow is
                // not touched.
                if (!Security.Market.IsCalRisePercentByPreSettle() && !Security.Market.IsOption())
                {
                    if (FieldData.TryGetValue(QuoteFields.prev_close, out value2))
                    {
                        pre = FieldData[QuoteFields.prev_close].ValueAsDouble();
                        GetMarkKey(lastest, pre);
                    }
                }
                else
                {
                    if (FieldData.TryGetValue(QuoteFields.pre_settlement, out value2))
                    {
                        pre = FieldData[QuoteFields.pre_settlement].ValueAsDouble();
                        GetMarkKey(lastest, pre);
                    }
                }
            }
            LatestPriceLaeContent = main_str;
            LatestPrice.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, QuoteFields.latest, FieldData, FieldValueColor.Latest));
        }


        /// <summary>
        /// 绑定盘后定价
        /// </summary>
        private void BindingAfterTrending()
        {
            // Attaches the hover handlers and highlights the status text. Called only while
            // HasBindAfterTrending is false, so each handler is attached once.
            StatuBlock.MouseEnter += new MouseEventHandler(StatuBlock_MouseEnter);
            StatuBlock.MouseLeave += new MouseEventHandler(StatuBlock_MouseLeave);
            StatuBlock.SetForegroundKey(BrushKeys.DataFieldValue);
            HasBindAfterTrending = true;
        }

        /// <summary>
        /// 解绑盘后定价
        /// </summary>
        private void UnBindingAfterTrending()
        {
            // Removing a new delegate instance works, because delegates with the same target and
            // method compare equal. Removing when not attached does nothing.
            StatuBlock.MouseEnter -= new MouseEventHandler(StatuBlock_MouseEnter);
            StatuBlock.MouseLeave -= new MouseEventHandler(StatuBlock_MouseLeave);
            StatuBlock.SetForegroundKey(BrushKeys.Gray6);
            HasBindAfterTrending = false;
        }

        /// <summary>
        /// 文字鼠标移出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StatuBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            // Closes the popup if it was ever created and drops the hover underline.
            if (null != AfterTrendPopup)
                AfterTrendPopup.IsOpen = false;
            (sender as TextBlock).TextDecorations = null;
        }

        /// <summary>
        /// 文字鼠标移入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StatuBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            // The trend widget and popup are created on the first hover only, then reused. The
            // popup is placed to the left of this header. Security is assigned to the trend widget
            // on every hover, so it follows the header's current security.
            if (null == TrendWidget)
            {
                TrendWidget = MakeTrendWidget();
                TrendWidget.Width = 400;
                TrendWidget.Height = 270;
                TrendWidget.SetBorderBrushKey(BrushKeys.L4);
                TrendWidget.BorderThickness = new Thickness(1);
            }
            (sender as TextBlock).TextDecorations = System.Windows.TextDecorations.Underline;
            (TrendWidget as ISecuritySettable).Security = Security;

            if (null == AfterTrendPopup)
            {
                AfterTrendPopup = new TopMostPopup() { Focusable = true, IsActiovePop = false, Topmost = false };
                AfterTrendPopup.Placement = PlacementMode.Left;
                AfterTrendPopup.PlacementTarget = this;
                AfterTrendPopup.Child = TrendWidget;
            }
            AfterTrendPopup.IsOpen = true;

        }

        /// <summary>
        /// Creates the after-trading widget through ModuleHost. It is called once per header, on
        /// the first hover.
        /// </summary>
        private Widget MakeTrendWidget()
        {
            return ModuleHost.CreateWidget(WidgetKeys.AfterTradingWidget);
        }

        #endregion
    }
}

/*
 * Hosts a set of widget pages as draggable tabs under one header row and feeds them a shared
 * security, link group, trade account and product class. Pages come from MenuItemsSource:
 * replacing it, or editing it after the first Loaded, rebuilds the tabs, keeps the user's tab
 * order and pushes the current security and group into each page. Setting SelectedSecurity passes
 * the value to the pages and raises ClickChangeSecurity. It then restarts a quote snapshot and
 * subscription that fill the name, price and rise fields. The header row also holds a search box
 * with a suggestion popup, a group picker popup and a context menu, while thumbs resize the
 * control live or through a dashed preview rectangle.
 */
using Flight.API;
using Flight.Base;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using GalvoLin.Abstractions;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Jalsavan.Sdk;
using Weldalio.Table;
using Weldalio.DataModel.Business;
using ChartGroupBusType = Weldalio.DataVisualization.Interface.ChartGroupBusType;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Implements the window-state hook to pause quotes while minimized and the chart linkage hook
    /// through which another chart's security reaches SetSecurityLink. Its Content is always the
    /// private DragTabControl assigned in InitView.
    /// </summary>
    public class DiyWidgetContainer : ContentControl, IWeldalioWindowStateChanged, IChartSecurityLinkage, IDisposable
    {
        #region 依赖注入属性

        /// <summary>
        /// The side effects live in the CLR wrappers below. A binding or a direct SetValue on these
        /// properties stores the value without running them, because WPF writes dependency
        /// properties through SetValue and not through the wrapper.
        /// </summary>
        public static readonly DependencyProperty SelectedSecurityProperty = DependencyProperty.Register("SelectedSecurity", typeof(Security), typeof(DiyWidgetContainer));
        public static readonly DependencyProperty NeedSearchProperty = DependencyProperty.Register("NeedSearch", typeof(bool), typeof(DiyWidgetContainer));
        public static readonly DependencyProperty ContentHeightProperty = DependencyProperty.Register("ContentHeight", typeof(double), typeof(DiyWidgetContainer));
        public static readonly DependencyProperty ContentMinHeightProperty = DependencyProperty.Register("ContentMinHeight", typeof(double), typeof(DiyWidgetContainer));
        public static readonly DependencyProperty GroupProperty = DependencyProperty.Register("Group", typeof(string), typeof(DiyWidgetContainer));

        /// <summary>
        /// Plain copy of SelectedSecurity, so QuotationPushed can read the current security on a
        /// push thread without calling GetValue, which checks for dispatcher access.
        /// </summary>
        private Security _selectedSecurity = Security.BadSecurity;
        public Security SelectedSecurity
        {
            get { return (Security)GetValue(SelectedSecurityProperty); }
            set
            {
                // An equal value is ignored, so assigning the same security again neither restarts
                // the data feed nor sets it on the pages again.
                if (SelectedSecurity == value)
                {
                    return;
                }

                // The comparison above uses the value as passed; a security that TasContractClass
                // recognises is then rebuilt as a SecurityTAS with the same market and code before
                // it is stored.
                if (TasContractClass.Getinstance().IsTasContract(value))
                    value = new SecurityTAS(value.Market, value.Code);
                // Self stock membership decides the name colour through IsSelfStockState;
                // OnSelfStockChanged keeps it current when the self stock list changes later.
                if (NewProtocol.SelfStock.Contains(value))
                {
                    IsSelfStockState = true;
                }
                else
                {
                    IsSelfStockState = false;
                }
                    

                // Field and dependency property are written together, so the push handler and the
                // UI readers agree on the security before the pages are updated.
                _selectedSecurity = value;
                SetValue(SelectedSecurityProperty, value);
                if (mainTabControl.Items != null && mainTabControl.Items.Count > 0)
                {
                    // Each page that implements ISecuritySettable gets the new security; other
                    // pages are left alone.
                    foreach (TabItem item in mainTabControl.Items)
                    {
                        ISecuritySettable settable = item.Content as ISecuritySettable;
                        if (settable != null)
                        {
                            settable.Security = SelectedSecurity;
                        }
                    }
                }

                // Raised before the feed restarts below, so handlers see the new SelectedSecurity
                // while the header still shows the old quote fields.
                RaiseEvent(new RoutedEventArgs(ClickChangeSecurityEvent, this));
                // UpdateProductClass and RequestSecurityName return tasks that are not awaited, so
                // their results land after the setter returns. StartDataFeed resets the header to
                // "--" at once and then sends its own requests.
                UpdateProductClass(SelectedSecurity);
                RequestSecurityName();
                StartDataFeed();
              
            }
        }

        /// <summary>
        /// Showing the search tool changes the total height but not the content height. With
        /// ContentHeight 300 the control becomes 352 when this is true and 324 when it is false.
        /// The minimum height is refreshed as well.
        /// </summary>
        public bool NeedSearch
        {
            get { return (bool)GetValue(NeedSearchProperty); }
            set
            {
                SetValue(NeedSearchProperty, value);
                SetSearchIconVisiable(NeedSearch);
                SetContainerHeight();
                SetContainerMinHeight();
            }
        }

        /// <summary>
        /// Setting the content height recomputes Height from it. SetContentHeight goes the other
        /// way, and because it assigns this property, Height is rewritten with the same value and
        /// the two stay consistent.
        /// </summary>
        public double ContentHeight
        {
            get { return (double)GetValue(ContentHeightProperty); }
            set
            {
                SetValue(ContentHeightProperty, value);
                SetContainerHeight();
            }
        }

        public double ContentMinHeight
        {
            get { return (double)GetValue(ContentMinHeightProperty); }
            set
            {
                SetValue(ContentMinHeightProperty, value);
                SetContainerMinHeight();
            }
        }

        /// <summary>
        /// Group is the link group label, and an empty string means not linked. The value goes to
        /// every page that implements IMainChartGroupPageInteractive. GroupChange is raised by the
        /// callers that change the group, not by this setter.
        /// </summary>
        public string Group
        {
            get { return (string)GetValue(GroupProperty); }
            set
            {
                SetValue(GroupProperty, value);
                if(mainTabControl.Items!=null&&mainTabControl.Items.Count>0)
                {
                    foreach (TabItem item in mainTabControl.Items)
                    {
                        IMainChartGroupPageInteractive settable = item.Content as IMainChartGroupPageInteractive;
                        if (settable != null)
                        {
                            settable.DiyGroup = value;
                        }
                    }
                }
            }
        }

        public int WidgetItemsCount => this.mainTabControl != null ? this.mainTabControl.Items.Count : 0;

        #endregion

        #region 事件注入
        // 移除模块的 RoutedEvent 路由事件
        public static readonly RoutedEvent RemoveItemClickEvent = EventManager.RegisterRoutedEvent("RemoveItemClick", RoutingStrategy.Bubble, typeof(EventHandler<WidgetRemovedEventArgs>), typeof(DiyWidgetContainer));
        /// <summary>
        /// Raised by RemoveMenu_Click with WidgetRemovedEventArgs that carry the removed page,
        /// after the page has been disposed and taken out of the tabs.
        /// </summary>
        public event RoutedEventHandler RemoveItemClick
        {
            add { AddHandler(RemoveItemClickEvent, value); }
            remove { RemoveHandler(RemoveItemClickEvent, value); }
        }

        // 联动组改变 事件       
        public static readonly RoutedEvent GroupChangeEvent = EventManager.RegisterRoutedEvent("GroupChange", RoutingStrategy.Bubble, typeof(EventHandler<RoutedEventArgs>), typeof(DiyWidgetContainer));
        /// <summary>
        /// Raised after Group changes, either from the group popup or from toggling
        /// IsSecurityChangeable; handlers read the new value from Group.
        /// </summary>
        public event RoutedEventHandler GroupChange
        {
            add { AddHandler(GroupChangeEvent, value); }
            remove { RemoveHandler(GroupChangeEvent, value); }
        }

        // ClickChangeSecurityEvent
        public static readonly RoutedEvent ClickChangeSecurityEvent = EventManager.RegisterRoutedEvent("ClickChangeSecurity", RoutingStrategy.Bubble, typeof(EventHandler<RoutedEventArgs>), typeof(DiyWidgetContainer));
        public event RoutedEventHandler ClickChangeSecurity
        {
            add { AddHandler(ClickChangeSecurityEvent, value); }
            remove { RemoveHandler(ClickChangeSecurityEvent, value); }
        }

        /// <summary>
        /// Raised by Element_MouseLeftButtonDown as a synthetic left-button event with timestamp 0
        /// when the press counts as a drag of the whole container.
        /// </summary>
        public static readonly RoutedEvent DragElementMouseLeftButtonDownEvent = EventManager.RegisterRoutedEvent("DragElementMouseLeftButtonDown", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(DiyWidgetContainer));
        public event MouseButtonEventHandler DragElementMouseLeftButtonDown
        {
            add { AddHandler(DragElementMouseLeftButtonDownEvent, value); }
            remove { RemoveHandler(DragElementMouseLeftButtonDownEvent, value); }
        }

        /// <summary>
        /// Raised by TabItemClick only when the pressed tab's control holds more than one tab.
        /// </summary>
        public static readonly RoutedEvent TabItemMouseLeftButtonDownEvent = EventManager.RegisterRoutedEvent("TabItemMouseLeftButtonDown", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(DiyWidgetContainer));
        public event MouseButtonEventHandler TabItemMouseLeftButtonDown
        {
            add { AddHandler(TabItemMouseLeftButtonDownEvent, value); }
            remove { RemoveHandler(TabItemMouseLeftButtonDownEvent, value); }
        }

        /// <summary>
        /// Re-raises the inner tab control's own selection change with the same removed and added
        /// items, so listeners above can tell it apart from selection changes bubbling out of the
        /// pages.
        /// </summary>
        public static readonly RoutedEvent TabControlSelectionChangedEvent = EventManager.RegisterRoutedEvent("TabControlSelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(DiyWidgetContainer));
        public event SelectionChangedEventHandler TabControlSelectionChanged
        {
            add { AddHandler(TabControlSelectionChangedEvent, value); }
            remove { RemoveHandler(TabControlSelectionChangedEvent, value); }
        }

        public delegate void ThumbResizeRoutedEventHandler(object sender, ThumbResizeRoutedEventArgs e);

        /// <summary>
        /// Raised by ResizeControl after each applied resize, with the thumb's direction. In live
        /// mode this happens on every drag delta, and in delayed mode once, when the drag
        /// completes.
        /// </summary>
        public static readonly RoutedEvent ThumbResizeEvent = EventManager.RegisterRoutedEvent("ThumbResize", RoutingStrategy.Bubble, typeof(ThumbResizeRoutedEventHandler), typeof(DiyWidgetContainer));
        public event ThumbResizeRoutedEventHandler ThumbResize
        {
            add { AddHandler(ThumbResizeEvent, value); }
            remove { RemoveHandler(ThumbResizeEvent, value); }
        }

        /// <summary>
        /// While true, thumb drags neither resize the control nor show the preview rectangle, and
        /// drag deltas are left unhandled so they keep bubbling.
        /// </summary>
        public static readonly DependencyProperty IsLockedProperty = DependencyProperty.Register("IsLocked", typeof(bool), typeof(DiyWidgetContainer));
        public bool IsLocked
        {
            get { return (bool)GetValue(IsLockedProperty); }
            set
            {
                SetValue(IsLockedProperty, value);
            }
        }

        /// <summary>
        /// Replacing the property rebuilds the tabs through OnMenuItemsSourcePropertyChange. Edits
        /// inside the collection rebuild them only through the CollectionChanged handler attached
        /// at the first Loaded.
        /// </summary>
        public static readonly DependencyProperty MenuItemsSourceProperty =
          DependencyProperty.Register("MenuItemsSource", typeof(ObservableCollection<FrameworkElement>), typeof(DiyWidgetContainer),
          new PropertyMetadata(OnMenuItemsSourcePropertyChange));

        /// <summary>
        /// Created with the instance and never replaced, so every loop over the pages and every
        /// layout calculation reads the same tab control.
        /// </summary>
        private readonly DragTabControl mainTabControl = new DragTabControl();
        /// <summary>
        /// Suggestion popup for the search box; StaysOpen false makes it close when the user clicks
        /// outside it.
        /// </summary>
        private readonly Popup _popUp = new Popup() { AllowsTransparency = true };
        /// <summary>
        /// Suggestion list; the 210 height cap makes longer result sets scroll.
        /// </summary>
        private readonly ListBox _optionListBox = new ListBox() { MaxHeight = 210, BorderThickness = new Thickness(1) };
        /// <summary>
        /// GetGroupItems fills this with the empty group and groups 1 to 9, and
        /// Border_MouseLeftButtonUp updates IsChecked on these same items each time the popup
        /// opens.
        /// </summary>
        private ObservableCollection<DiyGroupItem> _groupItemsCollection = new ObservableCollection<DiyGroupItem>();
        /// <summary>
        /// Loaded fires each time the control re-enters the visual tree; this flag limits the
        /// subscription and the linkage registration to the first time.
        /// </summary>
        private bool _isFirstLoad = true;
        /// <summary>
        /// Trade group id from the last SetTradeAccount call; together with SelectedTradeAccount it
        /// decides whether a repeated call returns early.
        /// </summary>
        public string SelectedTradeGroup = string.Empty;
        #endregion

        #region 绑定属性
        /// <summary>
        /// True when the caller runs on the thread that constructed this instance, whose id is
        /// captured in UiThread.
        /// </summary>
        public bool IsUiThread { get { return Thread.CurrentThread.ManagedThreadId == UiThread; } }
        public static DependencyProperty IsHotStatusProperty = DependencyProperty.Register("IsHotStatus", typeof(bool), typeof(DiyWidgetContainer), new PropertyMetadata(false));
        public bool IsHotStatus
        {
            get { return (bool)GetValue(IsHotStatusProperty); }
            set { SetValue(IsHotStatusProperty, value); }
        }
        public static DependencyProperty IsPressedProperty = DependencyProperty.Register("IsPressed", typeof(bool), typeof(DiyWidgetContainer), new PropertyMetadata(false));
        public bool IsPressed
        {
            get { return (bool)GetValue(IsPressedProperty); }
            set { SetValue(IsPressedProperty, value); }
        }
        public static DependencyProperty IsSecurityChangeableProperty = DependencyProperty.Register("IsSecurityChangeable", typeof(bool), typeof(DiyWidgetContainer), new PropertyMetadata(true));

        /// <summary>
        /// 是否可改变联动组
        /// </summary>
        public bool IsSecurityChangeable
        {
            get { return (bool)GetValue(IsSecurityChangeableProperty); }
            set
            {
                // Turning this off parks the current group in GroupCopy and clears Group, and
                // turning it on restores GroupCopy. Example: with Group "3", setting false makes
                // GroupCopy "3" and Group "" and raises GroupChange; setting true then makes Group
                // "3" again and raises GroupChange. When there is no group to park or restore,
                // only the stored value changes. The group button and the remove menu item bind
                // IsEnabled to this.
                SetValue(IsSecurityChangeableProperty, value);
                if (value)
                {
                    if (!string.IsNullOrEmpty(GroupCopy))
                    {
                        Group = GroupCopy;
                        RaiseEvent(new RoutedEventArgs(GroupChangeEvent, this));
                        if (_groupPopup != null)
                        {
                            _groupPopup.IsOpen = false;
                        }
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(Group))
                    {
                        return;
                    }
                    GroupCopy = Group;
                    Group = string.Empty;
                    RaiseEvent(new RoutedEventArgs(GroupChangeEvent, this));
                    if (_groupPopup != null)
                    {
                        _groupPopup.IsOpen = false;
                    }

                }
            }
        }
        /// <summary>
        /// When true, a thumb drag moves a dashed preview rectangle, and the control itself is
        /// resized only when the drag completes.
        /// </summary>
        public bool IsDelayResize { get; set; }

        /// <summary>
        /// 当前类型区分股票类型还是价格行型
        /// </summary>
        public ProductClass ProductClassType { get; set; }
        /// <summary>
        /// Group saved before a pick from the popup or before IsSecurityChangeable cleared it;
        /// IsSecurityChangeable reads it back when it turns on again.
        /// </summary>
        public string GroupCopy = "";
        /// <summary>
        /// Fields delivered by the push subscription. security_name is not among them, so
        /// UpdateQuotation writes the name only from snapshot replies.
        /// </summary>
        private List<QuoteField> _subscribeFields = new List<QuoteField>()
        {
            QuoteFields.latest,
            QuoteFields.prev_close,
            QuoteFields.pre_settlement,
            QuoteFields.rise_amount,
            QuoteFields.rise_percentage,
        };
        /// <summary>
        /// Snapshot fields: the subscribed ones plus security_name.
        /// </summary>
        private List<QuoteField> _requestFields = new List<QuoteField>()
        {
            QuoteFields.security_name,
            QuoteFields.latest,
            QuoteFields.prev_close,
            QuoteFields.pre_settlement,
            QuoteFields.rise_amount,
            QuoteFields.rise_percentage,
        };

        /// <summary>
        /// 记录自选股类型状态
        /// </summary>
        private bool _IsSelfStockState = false;
        /// <summary>
        /// Only a real change recolours the name. OnApplyTemplate sets the first brush, because the
        /// initial false value never passes through this setter.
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
                    //自选股标记修改Self Stock Change
                    SecurityNameForeground = (System.Windows.Media.Brush)Weldalio.UI.Theme.Brushes[_IsSelfStockState ? Weldalio.UI.BrushKeys.DataUnchanged : Weldalio.UI.BrushKeys.SecurityName];
                    
                }
            }
        }

        public static readonly DependencyProperty ShowSecurityNameProperty =
            DependencyProperty.Register("ShowSecurityName", typeof(bool), typeof(DiyWidgetContainer), new PropertyMetadata(false));
        public bool ShowSecurityName
        {
            get { return (bool)GetValue(ShowSecurityNameProperty); }
            set { SetValue(ShowSecurityNameProperty, value); }
        }

        public static readonly DependencyProperty SecurityNameProperty =
            DependencyProperty.Register("SecurityName", typeof(string), typeof(DiyWidgetContainer));
        public string SecurityName
        {
            get { return (string)GetValue(SecurityNameProperty); }
            set { SetValue(SecurityNameProperty, value); }
        }

        public static readonly DependencyProperty SecurityNameForegroundProperty =
            DependencyProperty.Register("SecurityNameForeground", typeof(Brush), typeof(DiyWidgetContainer));
        public Brush SecurityNameForeground
        {
            get { return (Brush)GetValue(SecurityNameForegroundProperty); }
            set { SetValue(SecurityNameForegroundProperty, value); }
        }

        /// <summary>
        /// The "--" defaults match what ClearData writes while no quote is available.
        /// </summary>
        public static readonly DependencyProperty LatestPriceProperty =
            DependencyProperty.Register("LatestPrice", typeof(string), typeof(DiyWidgetContainer), new PropertyMetadata("--"));
        public string LatestPrice
        {
            get { return (string)GetValue(LatestPriceProperty); }
            set { SetValue(LatestPriceProperty, value); }
        }

        public static readonly DependencyProperty LatestPriceForegroundProperty =
            DependencyProperty.Register("LatestPriceForeground", typeof(Brush), typeof(DiyWidgetContainer));
        public Brush LatestPriceForeground
        {
            get { return (Brush)GetValue(LatestPriceForegroundProperty); }
            set { SetValue(LatestPriceForegroundProperty, value); }
        }

        public static readonly DependencyProperty RiseAmountProperty =
           DependencyProperty.Register("RiseAmount", typeof(string), typeof(DiyWidgetContainer), new PropertyMetadata("--"));
        public string RiseAmount
        {
            get { return (string)GetValue(RiseAmountProperty); }
            set { SetValue(RiseAmountProperty, value); }
        }

        public static readonly DependencyProperty RisePercentageProperty =
           DependencyProperty.Register("RisePercentage", typeof(string), typeof(DiyWidgetContainer), new PropertyMetadata("--"));
        #endregion

        public string RisePercentage
        {
            get { return (string)GetValue(RisePercentageProperty); }
            set { SetValue(RisePercentageProperty, value); }
        }

        public ObservableCollection<DiyGroupItem> GroupItemsCollection
        {
            get { return _groupItemsCollection; }
            set { _groupItemsCollection = value; }
        }
        /// <summary>
        /// Fixed heights used by the height formulas: 24 for the tab header row, 28 for the search
        /// panel while NeedSearch is on.
        /// </summary>
        private int TABITEMHEIGHT = 24;
        private int OLDSEARCHPANELHEIGHT = 28;

        /// <summary>
        /// Live subscription jobs for the current security; SubscribQuotation and StopDataFeed stop
        /// and clear them before anything new is added.
        /// </summary>
        private List<DataPushJob> pushJobs = new List<DataPushJob>();

        //当前主线程线程id
        private int UiThread = Thread.CurrentThread.ManagedThreadId;
        /// <summary>
        /// Serialises the UpdateQuotation calls that apply snapshot replies in HandleBegininvoke.
        /// </summary>
        private readonly object _deferred_lock = new object();

        /// <summary>
        /// Account from the last SetTradeAccount call; null until one is set or after it is cleared
        /// with null.
        /// </summary>
        public Flight.Base.BrokerAccount SelectedTradeAccount = null;

        /// <summary>
        /// Carries the group, the account and the trade group id, and is raised only while Group is
        /// non-empty.
        /// </summary>
        public event Action<string, BrokerAccount, string> TradeAccountChanged;

        /// <summary>
        /// Carries the group and the new class, and is raised only while Group is non-empty.
        /// </summary>
        public event Action<string, ProductClass> ProductClassChanged;

        /// <summary>
        /// Builds the visual tree and subscribes to the static SelfStockChanged and RiseTypeChanged
        /// events. Dispose removes both; until then the static events keep this instance reachable.
        /// </summary>
        public DiyWidgetContainer()
        {

            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;
            this.InitView();
            this.PreviewMouseDown += OnPreviewMouseDown;
            this.MouseLeave += DiyWidgetContainer_MouseLeave;
            this.PreviewMouseLeftButtonDown += DiyWidgetContainer_PreviewMouseLeftButtonDown;
            this.Loaded += DiyWidgetContainer_Loaded;
            this.mainTabControl.SelectionChanged += OnTabControlSelectionChanged;
            NewProtocol.SelfStock.SelfStockChanged += OnSelfStockChanged;

            ConsoleEvents.RiseTypeChanged += RiseTypeCommand_binding_Executed;
        }

        /// <summary>
        /// Requests only security_name for SelectedSecurity and writes the converted text to both
        /// the search icon tooltip and SecurityName. An empty reply, or one without an entry for
        /// the security, leaves both unchanged.
        /// </summary>
        private async Task RequestSecurityName()
        {
            var requestFieldList = new List<QuoteField>()
            {
                QuoteFields.security_name,
            };
            var resultV2 = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(SelectedSecurity, requestFieldList), requestFieldList);
            if (resultV2 == null || resultV2.data == null || resultV2.data.Count == 0)
            {
                return;
            }
            Dictionary<Field, object> mapResult;
            if (resultV2.data.TryGetValue(SelectedSecurity, out mapResult))
            {
                _searchIcon.ToolTip = FieldTextConverter.Convert(SelectedSecurity, QuoteFields.security_name, mapResult, FieldValueFormat.Default);
                SecurityName = FieldTextConverter.Convert(SelectedSecurity, QuoteFields.security_name, mapResult, FieldValueFormat.Default);
            }
        }

        /// <summary>
        /// 设置最小高度，两次用途：1设置为高度的时候、2显示工具栏的时候
        /// </summary>
        private void SetContainerMinHeight()
        {
            // The minimum height is the content minimum plus the 24-pixel tab row.
            // ContentMinHeight 100 gives 124 whether or not the search panel is shown.
            this.MinHeight = ContentMinHeight + TABITEMHEIGHT;
        }

        /// <summary>
        /// 设置内容高度，工具栏或者标签项目不一样处理,提供Resize方法使用
        /// </summary>
        private void SetContentHeight()
        {
            // Inverse of SetContainerHeight, used after a resize. Height 352 gives ContentHeight
            // 300 with NeedSearch on and 328 with it off.
            this.ContentHeight = this.Height - (NeedSearch ? OLDSEARCHPANELHEIGHT : 0) - TABITEMHEIGHT;
        }

        /// <summary>
        /// 设置总高度，两次用途：1设置为内容的时候、2显示或者隐藏工具栏的时候
        /// </summary>
        private void SetContainerHeight()
        {
            // Example: ContentHeight 300 gives Height 352 with NeedSearch on and 324 with it off.
            this.Height = this.ContentHeight + (NeedSearch ? OLDSEARCHPANELHEIGHT : 0) + TABITEMHEIGHT;
        }
        /// <summary>
        /// 设置交易账号信息，影响买卖盘Widget设置交易账号信息（empty 值则表示非交易窗口下的交易账户，清空操作时需要传入 empty ）
        /// </summary>
        /// <param name="account"></param>
        public void SetTradeAccount(BrokerAccount account, string tradeGroupID)
        {
            // A non-null account identical to the current one is ignored, whatever the group id.
            if (account != null && account == SelectedTradeAccount)
            {
                return;
            }
            // A null account that is already null, with the same non-null group id, stops here
            // too; a new account under the same group id goes on.
            if (tradeGroupID != null && tradeGroupID == SelectedTradeGroup && account == SelectedTradeAccount)
            {
                return;
            }
            // Account and group id are stored before they go to each ITradeAccountContainer page
            // and to TradeAccountChanged.
            SelectedTradeAccount = account;
            SelectedTradeGroup = tradeGroupID; //增加group资金账号
            if (mainTabControl.Items != null && mainTabControl.Items.Count > 0)
            {
                foreach (TabItem item in mainTabControl.Items)
                {
                    ITradeAccountContainer settable = item.Content as ITradeAccountContainer;
                    if (settable != null)
                    {
                        settable.SetTradeAccount(account, tradeGroupID);
                    }
                }
            }
            if (!string.IsNullOrEmpty(Group))
            {
                TradeAccountChanged?.Invoke(Group, account, tradeGroupID);
            }
        }

        /// <summary>
        /// Looks up the product class only for securities that FutureHelper.IsForbidQuamevikOrder
        /// does not forbid. The code fetched asynchronously is wrapped in Code_F, and a bad code
        /// leaves ProductClassType unchanged.
        /// </summary>
        private async Task UpdateProductClass(Security selectedSecurity)
        {
            if (!FutureHelper.IsForbidQuamevikOrder(selectedSecurity, true))
            {
                Code_F code_F = new Code_F(await FutureHelper.GetQuamevikOrderCode(selectedSecurity));
                if (!code_F.IsBad)
                {
                    SetProductClass(code_F.ProductClass);
                }
            }
        }

        /// <summary>
        /// 设置交易账号信息，影响交易账户下子控件设置当前产品类型（empty 值则表示非交易窗口下的交易账户，清空操作时需要传入 empty ）
        /// </summary>
        /// <param name="account"></param>
        public void SetProductClass(ProductClass productClass)
        {
            // An unchanged class returns at once, which also suppresses ProductClassChanged;
            // otherwise every IProductClass page gets the new class.
            if (productClass == ProductClassType)
            {
                return;
            }
            ProductClassType = productClass;
            if (mainTabControl.Items != null && mainTabControl.Items.Count > 0)
            {
                foreach (TabItem item in mainTabControl.Items)
                {
                    IProductClass productClassContainer = item.Content as IProductClass;
                    if (productClassContainer != null)
                    {
                        productClassContainer.SetProductClass(ProductClassType);
                    }
                }
            }
            if (!string.IsNullOrEmpty(Group))
            {
                ProductClassChanged?.Invoke(Group, ProductClassType);
            }
        }

        //设置查询框和查询图标的显示与隐藏
        public void SetSearchIconVisiable(bool needSearch)
        {
            // Only the icon is shown or hidden; an open search box stays as it is.
            this._searchIcon.Visibility = needSearch ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SetIndexTabLineVisiable(int index, bool isVisiable)
        {
            // Toggles the divider on the right of the tab at index, and skips items that are not
            // DragTabItems. The index goes straight to GetItemAt, so it must lie within Items.
            var tabItem = mainTabControl.Items.GetItemAt(index) as DragTabItem;
            if (tabItem != null)
            {
                tabItem.ShowRightLine = isVisiable;
            }
        }

        private void InitView()
        {
            // Type-keyed resources act as implicit styles, so the tab control, its DragTabItems
            // and the hotkey text box inside this container take their styles from the application
            // resources without naming them.
            this.Resources.Add(typeof(DragTabItem), System.Windows.Application.Current.Resources["DiyContainerTabItemStyle"] as Style);
            var diyContainerWeldalioTabControl = System.Windows.Application.Current.Resources["DiyContainerWeldalioTabControl"] as Style;
            this.Resources.Add(typeof(DragTabControl), diyContainerWeldalioTabControl);
            this.Resources.Add(typeof(TextBoxHotKeyControl), System.Windows.Application.Current.Resources["DiyTextBoxHotKeyControl"] as Style);
            this.InitRightSettingContent();
            this.Content = this.mainTabControl;
        }

        private WeldalioIcon _searchIcon;
        private Border _searchBorder;
        private DockPanel _searchPanel;
        private TextBoxHotKeyControl _innerTextBox;
        private ContextMenu _expandMenu;
        private Popup _groupPopup;
        /// <summary>
        /// Builds two header pieces: a right-hand strip with the search icon, the group button and
        /// the more icon, and a left-hand search box that starts collapsed. The text box drives the
        /// suggestion popup: typing queries suggestions, arrow keys move through them and Return
        /// picks one.
        /// </summary>
        private void InitRightSettingContent()
        {

            this._searchIcon = new WeldalioIcon("DrawingGroup.DiyWidgetContainer.Search")
            {
                Margin = new Thickness(9.33, 0, 0, 0),
                Width = 12,
                Height = 12,
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center
            };
            this._searchIcon.MouseLeftButtonUp += SearchIcon_MouseLeftButtonUp;
            this._searchPanel = new DockPanel()
            {
                LastChildFill = true,
                Margin = new Thickness(8, 0, 0, 0),
            };
            this._innerTextBox = new TextBoxHotKeyControl()
            {
                VerticalContentAlignment = VerticalAlignment.Center,//搜索股票中文字体 垂直方向  中间显示
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center,
                CharacterCasing = CharacterCasing.Upper,
                BorderThickness = new Thickness(0),
            };
            this._innerTextBox.SetBackgroundKey(BrushKeys.L1);
            this._innerTextBox.PreviewKeyDownAction += MainTextbox_PreviewKeyDownAction;
            this._innerTextBox.TextChanged += OnTextChanged;
            this._innerTextBox.GotKeyboardFocus += OnGotKeyboardFocus;
            // Clicking this text leaves search mode through InnerButton_MouseLeftButtonUp, which
            // hides the box and shows the tab headers again.
            TextBlock innerButton = new TextBlock()
            {
                Text = "关闭",
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = 12,
                Width = 24,
                Margin = new Thickness(0, 0, 8, 0)
            };
            innerButton.SetForegroundKey(BrushKeys.C2);
            innerButton.SetBackgroundKey(BrushKeys.L1);
            innerButton.MouseLeftButtonUp += InnerButton_MouseLeftButtonUp;
            // The close text docks right and is added first, so with LastChildFill the text box
            // takes the remaining width.
            DockPanel.SetDock(innerButton, Dock.Right);
            _searchPanel.Children.Add(innerButton);
            _searchPanel.Children.Add(_innerTextBox);
            _searchBorder = new Border()
            {
                BorderThickness = new Thickness(1),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Margin = new Thickness(8, 0, 8, 0),
                Visibility = Visibility.Collapsed,
            };
            _searchBorder.SetBackgroundKey(BrushKeys.L1);
            _searchBorder.Child = _searchPanel;
            // The suggestion popup hangs below the text box, shifted 21 pixels to the left.
            _popUp.HorizontalOffset = -21;
            _popUp.Placement = PlacementMode.Bottom;
            _popUp.StaysOpen = false;
            _popUp.Child = _optionListBox;
            _popUp.PlacementTarget = _innerTextBox;
            _optionListBox.SelectionChanged += OptionListBox_SelectionChanged;

            var groupImage = Theme.Drawings["DrawingGroup.Minus"];
            var focusImage = new Image()
            {
                Source = groupImage,
                Width = 6,
                Height = 2
            };
            // The minus image and the group text bind to Group with swapped converter parameters,
            // so only one of them is shown at a time; the grid background also follows Group
            // through its own converter.
            focusImage.SetBinding(Image.VisibilityProperty, new Binding("Group") { Source = this, Converter = new EnumsConverter(), ConverterParameter = ":Visible|Collapsed" });

            var focusTextBlock = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = 10,
                VerticalAlignment = VerticalAlignment.Center,
            };
            focusTextBlock.SetBinding(TextBlock.TextProperty, new Binding("Group") { Source = this });
            focusTextBlock.SetBinding(Image.VisibilityProperty, new Binding("Group") { Source = this, Converter = new EnumsConverter(), ConverterParameter = ":Collapsed|Visible" });

            var groupGrid = new Grid()
            {
                Children = { focusImage, focusTextBlock },
                Width = 12,
                Height = 12
            };
            groupGrid.SetBinding(Control.BackgroundProperty, new Binding("Group") { Source = this, Converter = new GroupToBackgroundConverter() });
            var groupButton = new Border()
            {
                BorderThickness = new Thickness(1),
                Width = 16,
                Height = 16,
                CornerRadius = new CornerRadius(2),
                Margin = new Thickness(10, 0, 10, 0),
                ToolTip = "设置联动组",
                BorderBrush = Weldalio.UI.Theme.Brushes[BrushKeys.C2]
            };
            groupButton.SetBackgroundKey(BrushKeys.Transparent);
            groupButton.SetBorderBrushKey(BrushKeys.L1);
            groupButton.Child = groupGrid;
            // The group button is disabled while IsSecurityChangeable is false, so no group can be
            // picked while the old one is parked in GroupCopy.
            groupButton.SetBinding(Border.IsEnabledProperty, new Binding("IsSecurityChangeable") { Source = this, Mode = BindingMode.OneWay });
            groupButton.MouseLeftButtonUp += Border_MouseLeftButtonUp;
            var moreIcon = new WeldalioIcon("DrawingGroup.DiyWidgetContainer.More")
            {
                Margin = new Thickness(0, 0, 10, 0),
                Width = 12,
                Height = 12
            };
            moreIcon.MouseLeftButtonUp += MoreIcon_MouseLeftButtonUp;
            var stackPanel = new StackPanel()
            {
                VerticalAlignment = VerticalAlignment.Center,
                Orientation = Orientation.Horizontal,
                Children = { _searchIcon, groupButton, moreIcon }
            };
            // The strip and the search box go into the tab control's side slots. A left press on
            // the tab control goes to Element_MouseLeftButtonDown, which decides whether it starts
            // a drag of the whole container.
            this.mainTabControl.RightSettingContent = stackPanel;
            this.mainTabControl.LeftSettingCtrlContent = _searchBorder;
            this.mainTabControl.MouseLeftButtonDown += Element_MouseLeftButtonDown;
        }

        /// <summary>
        /// 调整SearchBorder大小以适应lefttabctrlcontent
        /// </summary>
        private void ResizeSearchBorder()
        {
            // The search box gets whatever width the tab control leaves after the right strip, the
            // tab header panel and the box's own 8-pixel side margins, with a floor of 50.
            // Example: a 400-wide control with an 80-wide strip and collapsed headers gives 400 -
            // 80 - 0 - 16 = 304; a 120-wide control gives 24, raised to 50.
            double rightSettingWidth = this.mainTabControl.RightSettingContent != null && double.IsNaN(this.mainTabControl.RightSettingContent.ActualWidth) ? 0 : this.mainTabControl.RightSettingContent.ActualWidth;

            double headerPanelWidth = this.mainTabControl.HeaderPanel != null && double.IsNaN(this.mainTabControl.HeaderPanel.ActualWidth) ? 0 : this.mainTabControl.HeaderPanel.ActualWidth;

            double resizeWidth = this.mainTabControl.ActualWidth - rightSettingWidth - headerPanelWidth - this.mainTabControl.LeftSettingCtrlContent.Margin.Right - this.mainTabControl.LeftSettingCtrlContent.Margin.Left;

            if (resizeWidth <= 50)
            {
                resizeWidth = 50;
            }
            this.mainTabControl.LeftSettingCtrlContent.Width = resizeWidth;

        }

        /// <summary>
        /// Builds a new menu on every open, so check marks show IsChecked as it is at that moment.
        /// The security-name toggle comes first when NeedSearch is on, then the selected page's own
        /// items with their children, and Remove module last.
        /// </summary>
        private ContextMenu MakeExpandMenu()
        {
            var menu = new ContextMenu();
            if (this.mainTabControl.SelectedItem != null)
            {
                var diymenu = (this.mainTabControl.SelectedItem as TabItem).Content as IDiyMenuItemSettable;
                if (diymenu != null)
                {
                    foreach (var menuItem in diymenu.MenuItems)
                    {
                        MenuItem item = new MenuItem() { Header = menuItem.Header, IsChecked = menuItem.IsChecked, InputGestureText = menuItem.GestureText };

                        // The click runs the ClickAction captured from this loop pass; an item
                        // without one does nothing.
                        item.Click += (sender, e) =>
                        {
                            if (menuItem?.ClickAction != null)
                            {
                                var action = menuItem.ClickAction;
                                if (action != null)
                                    action();
                            }
                        };

                        if (menuItem.ChildMenuItems != null && menuItem.ChildMenuItems.Count > 0)
                        {
                            foreach (var childmenuItem in menuItem.ChildMenuItems)
                            {
                                MenuItem childitem = new MenuItem() { Header = childmenuItem.Header, IsChecked = childmenuItem.IsChecked };
                                // Child items call their action without a null check, so each
                                // child ClickAction must be set.
                                childitem.Click += (sender, e) =>
                                {
                                    var action = childmenuItem.ClickAction;
                                    action();
                                };
                                item.Items.Add(childitem);
                            }
                        }
                        menu.Items.Add(item);
                    }
                }
            }
            if (this.NeedSearch)
            {
                MenuItem nameVisibleMenu = new MenuItem() { Header = "合约名称" , IsChecked = ShowSecurityName};
                nameVisibleMenu.Click += ShowSecurityName_Click;
                menu.Items.Insert(0, nameVisibleMenu);
            }
            MenuItem removeMenu = new MenuItem() { Header = "移除模块" };
            removeMenu.Click += RemoveMenu_Click;
            // Remove is disabled while IsSecurityChangeable is false.
            removeMenu.SetBinding(MenuItem.IsEnabledProperty, new Binding("IsSecurityChangeable") { Source = this, Mode = BindingMode.OneWay });
            menu.Items.Add(removeMenu);
            return menu;
        }

        /// <summary>
        /// Built once, on first use, by Border_MouseLeftButtonUp. A 12-wide triangle from (0,8)
        /// through (6,0) to (12,8), centred at the top, points up at the button and covers the
        /// 6-pixel top margin of the 170 by 76 border. The -78 offset places the popup roughly
        /// centred under the 16-wide button.
        /// </summary>
        private void CreateGroupPopup()
        {
            var panel = new Grid();

            var upBorder = new Border()
            {
                BorderThickness = new Thickness(1),
                Width = 170,
                Height = 76,
                Padding = new Thickness(8, 7, 8, 7),
                Margin = new Thickness(0, 6, 0, 0)
            };
            upBorder.SetBackgroundKey(BrushKeys.F3);
            upBorder.SetBorderBrushKey(BrushKeys.Transparent);
            PathGeometry pathGeometry = new PathGeometry();
            var lineFigure = new PathFigure()
            {
                StartPoint = new System.Windows.Point(0, 8)
            };
            lineFigure.Segments.Add(new LineSegment { Point = new System.Windows.Point(6, 0) });
            lineFigure.Segments.Add(new LineSegment { Point = new System.Windows.Point(12, 8) });
            pathGeometry.Figures.Add(lineFigure);
            var upTriangle = new Path()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
            };
            upTriangle.SetResourceReference(Shape.FillProperty, Weldalio.UI.BrushKeys.F3);
            upTriangle.SetResourceReference(Shape.StrokeProperty, Weldalio.UI.BrushKeys.Transparent);
            upTriangle.Data = pathGeometry;
            panel.AddChild(upBorder, 0, 0);
            panel.AddChild(upTriangle, 0, 0);
            this._groupPopup = new Popup()
            {
                AllowsTransparency = true,
                Placement = PlacementMode.Bottom,
                PopupAnimation = PopupAnimation.Slide,
                StaysOpen = false
            };
            upBorder.Child = this.GetGroupItems();
            this._groupPopup.Child = panel;
            this._groupPopup.HorizontalOffset = -78;
            this._groupPopup.VerticalOffset = 2;

        }

        /// <summary>
        /// Refills GroupItemsCollection with the empty group, shown by the minus drawing, and then
        /// groups "1" to "9". The items are laid out in a WrapPanel with the application's
        /// DiyGroupTemplate. Clearing first means a repeated call does not duplicate entries.
        /// </summary>
        private ItemsControl GetGroupItems()
        {
            var itemControl = new ItemsControl();
            GroupItemsCollection.Clear();
            GroupItemsCollection.Add(new DiyGroupItem("", Theme.Drawings["DrawingGroup.Minus"]));
            GroupItemsCollection.Add(new DiyGroupItem("1", null));
            GroupItemsCollection.Add(new DiyGroupItem("2", null));
            GroupItemsCollection.Add(new DiyGroupItem("3", null));
            GroupItemsCollection.Add(new DiyGroupItem("4", null));
            GroupItemsCollection.Add(new DiyGroupItem("5", null));
            GroupItemsCollection.Add(new DiyGroupItem("6", null));
            GroupItemsCollection.Add(new DiyGroupItem("7", null));
            GroupItemsCollection.Add(new DiyGroupItem("8", null));
            GroupItemsCollection.Add(new DiyGroupItem("9", null));
            itemControl.ItemsSource = GroupItemsCollection;
            ItemsPanelTemplate ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            itemControl.ItemsPanel = ItemsPanel;
            itemControl.SetValue(ItemsControl.ItemTemplateProperty, System.Windows.Application.Current.Resources["DiyGroupTemplate"]);
            return itemControl;
        }

        private void ResizeRegtangle(CustomThumb thumb, double verticalChange, double horizontalChange)
        {
            // Delayed mode moves only the dashed preview rectangle; nothing happens until
            // OnDragStartedEvent has created it.
            if (this._rectangleResize == null)
            {
                return;
            }
            Rect intmpRect = ResizeCaculate(thumb, verticalChange, horizontalChange);
            _rectangleResize.Width = intmpRect.Width;
            _rectangleResize.Height = intmpRect.Height;
            _rectangleResize.Margin = new Thickness(intmpRect.X, intmpRect.Y, 0, 0);
        }

        private void ResizeControl(CustomThumb thumb, double verticalChange, double horizontalChange)
        {
            // Applies the computed rectangle to the control itself and raises ThumbResize. It then
            // derives ContentHeight from the new Height; that setter writes the same Height back,
            // so height and content height stay consistent.
            Rect intmpRect = ResizeCaculate(thumb, verticalChange, horizontalChange);
            this.Width = intmpRect.Width;
            this.Height = intmpRect.Height;
            this.Margin = new Thickness(intmpRect.X, intmpRect.Y, 0, 0);
            this.RaiseEvent(new ThumbResizeRoutedEventArgs()
            {
                DragDirection = thumb.DragDirection,
                ResizeContainer = this,
                RoutedEvent = DiyWidgetContainer.ThumbResizeEvent
            });
            this.SetContentHeight();
        }

        /// <summary>
        /// 计算用控件Resize后的属性
        /// </summary>
        /// <param name="thumb"></param>
        /// <param name="verticalChange"></param>
        /// <param name="horizontalChange"></param>
        /// <returns></returns>
        private Rect ResizeCaculate(CustomThumb thumb, double verticalChange, double horizontalChange)
        {
            // Position is read from Margin.Left and Margin.Top, so the control is expected to be
            // placed by margins inside a top-left aligned parent. NaN and negative inputs count as
            // 0.
            Rect rect = new Rect();
            double oldMarginTop = CorrectDoubleValue(this.Margin.Top);
            double oldMarginLeft = CorrectDoubleValue(this.Margin.Left);
            double oldWidth = CorrectDoubleValue(this.Width);
            double oldHeight = CorrectDoubleValue(this.Height);
            double newMarginTop = oldMarginTop;//新marginTop
            double newMarginLeft = oldMarginLeft;
            double newWidth = oldWidth;
            // A corner direction runs two of the four branches below: TopLeft moves both the left
            // and the top edge, while BottomRight changes only width and height.
            double newHeight = oldHeight;

            //Left
            if (thumb.DragDirection == DragDirection.TopLeft
                || thumb.DragDirection == DragDirection.MiddleLeft
                || thumb.DragDirection == DragDirection.BottomLeft)
            {
                //水平
                ResizeLeftORTop(oldMarginLeft, oldWidth, horizontalChange, out newMarginLeft, out newWidth);

            }
            //垂直
            if (thumb.DragDirection == DragDirection.TopLeft
                || thumb.DragDirection == DragDirection.TopCenter
                || thumb.DragDirection == DragDirection.TopRight)
            {
                ResizeLeftORTop(oldMarginTop, oldHeight, verticalChange, out newMarginTop, out newHeight);

            }

            //Right
            if (thumb.DragDirection == DragDirection.TopRight
                || thumb.DragDirection == DragDirection.MiddRight
                || thumb.DragDirection == DragDirection.BottomRight)
            {
                //水平
                ResizeRightORBottom(oldWidth, horizontalChange, oldMarginLeft, out newWidth);

            }
            //垂直
            if (thumb.DragDirection == DragDirection.BottomLeft
                || thumb.DragDirection == DragDirection.BottomCenter
                || thumb.DragDirection == DragDirection.BottomRight)
            {
                //垂直
                ResizeRightORBottom(oldHeight, verticalChange, oldMarginTop, out newHeight);

            }
            rect.Width = Math.Max(MinWidth, newWidth);//大于最小宽度，写在这里是为了保持位置和宽度变化的关系
            rect.Height = Math.Max(MinHeight, newHeight);
            double disWidth = rect.Width - oldWidth;
            double disHeight = rect.Height - oldHeight;
            double disMarginTop = newMarginTop - oldMarginTop;
            double disMarginLeft = newMarginLeft - oldMarginLeft;
            // Example: margin left 100, width 200, dragged left by 30, gives margin 70 and width
            // 230; both differences are 30, so x is 70. If MinWidth is 250, the width becomes 250,
            // the differences 50 and -30 no longer match, and x becomes 100 - 50 = 50, which keeps
            // the right edge at 300. A right-edge drag leaves the margin difference at 0 and x at
            // the old margin.
            double x = Math.Abs(disWidth) == Math.Abs(disMarginLeft) || disMarginLeft == 0 ? newMarginLeft : oldMarginLeft - disWidth;
            double y = Math.Abs(disHeight) == Math.Abs(disMarginTop) || disMarginTop == 0 ? newMarginTop : oldMarginTop - disHeight;
            rect.X = x;
            rect.Y = y;

            return rect;
        }

        /// <summary>
        /// 算法Resize某方向位置和宽度纯函数
        /// </summary>
        /// <param name="oldMargin">旧位置</param>
        /// <param name="oldSize">旧尺寸</param>
        /// <param name="changeLength">改变尺寸大小</param>
        /// <param name="newMarginLength">新位置</param>
        /// <param name="newLength">新尺寸</param>
        private void ResizeLeftORTop(double oldMargin, double oldSize, double changeLength, out double newMarginLength, out double newLength)
        {
            // The moved edge cannot pass 0, and the returned margin stays at least 10 short of the
            // far edge. Example: margin 100, size 200, change -30 gives margin 70 and size 230;
            // change -150 stops at margin 0 and size 300.
            const double minextent = 10;
            var newMargin = oldMargin + changeLength > 0 ? oldMargin + changeLength : 0;//调整后的新边距
            newMarginLength = (newMargin + minextent) > (oldSize + oldMargin) ? (oldSize + oldMargin - minextent) : newMargin;//如果调整后超出最小宽度值(MinWidth)
            newLength = oldMargin + oldSize - newMargin;//调整后新控件新宽度
        }

        /// <summary>
        /// 算法Resize某方向尺寸纯函数
        /// </summary>
        /// <param name="oldLength">旧尺寸</param>
        /// <param name="changeLength">改变尺寸大小</param>
        /// <param name="oldMarginLength">旧位置</param>
        /// <param name="newLength">新尺寸</param>
        private void ResizeRightORBottom(double oldLength, double changeLength, double oldMarginLength, out double newLength)
        {
            const double minextent = 10;
            // The size never drops below 10. Size 200 with change -250 gives 10; with change 40 it
            // gives 240.
            newLength = oldLength + changeLength > minextent ? oldLength + changeLength : minextent;//如果调整后超出最小宽度值(MinWidth)
        }

        private double CorrectDoubleValue(double value)
        {
            // Width, Height and margins are NaN while unset; treating NaN and negative values as 0
            // keeps the resize arithmetic finite.
            if (double.IsNaN(value) || value < 0)
            {
                return 0;
            }
            return value;
        }

        private void StartDataFeed()
        {
            // The old feed is always stopped and the header reset to "--" first, so an invalid
            // security or a hidden control ends with no feed and placeholder text. Otherwise a
            // snapshot is requested without awaiting it, and the push subscription is set up right
            // away.
            this.StopDataFeed();
            this.ClearData();
            if (Security.IsNullOrBad(SelectedSecurity))
            {
                return;
            }
            if (!this.IsVisible)
            {
                return;
            }
            this.RequestQuotation();
            this.SubscribQuotation();
        }

        private void StopDataFeed()
        {
            this.pushJobs?.Stop();
            this.pushJobs?.Clear();
        }

        private void ClearData()
        {
            this.SecurityName = "--";
            this.LatestPrice = "--";
            this.RiseAmount = "--";
            this.RisePercentage = "--";
        }

        private async Task RequestQuotation()
        {
            // Snapshot of _requestFields for SelectedSecurity; an empty reply leaves the "--"
            // placeholders in place.
            var result = await NewProtocol.DataCenter.RequestRealtimeV2(SelectedSecurity, _requestFields);
            var realtimedataV2 = new RealtimeReplyData(result, _requestFields);
            result.Reset();
            if (realtimedataV2.data.Count == 0)
            {
                return;
            }

            // The reply is applied on the UI thread: directly when already there, otherwise
            // through a blocking Dispatcher.Invoke.
            if (IsUiThread)
            {
                HandleBegininvoke(realtimedataV2);
            }
            else
            {
                Dispatcher.Invoke(new Action<RealtimeReplyData>(HandleBegininvoke), realtimedataV2);
            }
        }
        private void HandleBegininvoke(RealtimeReplyData reply)
        {
            try
            {
                lock (_deferred_lock)
                {
                    // The reply is indexed by the security selected at this moment. If that entry
                    // is missing, the exception is caught and logged, and the header stays as it
                    // was.
                    UpdateQuotation(reply.data[this.SelectedSecurity], false);
                }
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "HandleBegininvoke.DiyWidgetContainer", "Update Quotataion Error");
            }
        }

        /// <summary>
        /// 报价信息
        /// </summary>
        /// <param name="dic"></param>
        private void UpdateQuotation(Dictionary<Field, object> dic, bool is_push)
        {
            // Pushes carry no security_name, so only snapshots update the name. The other fields
            // are written only when present, so a partial push leaves the rest as they were.
            if (!is_push)
            {
                SecurityName = FieldTextConverter.Convert(SelectedSecurity, (Field)QuoteFields.security_name, dic, FieldValueFormat.Default);
            }
            if (dic.ContainsKey(QuoteFields.latest))
            {
                LatestPrice = FieldTextConverter.Convert(SelectedSecurity, (Field)QuoteFields.latest, dic, FieldValueFormat.FlowPrice);
                // The colour compares the latest price against the pre-settlement, as the
                // PriceAgainstPreSettlement mode selects, and the resulting key is looked up in
                // the theme brushes.
                LatestPriceForeground = (Brush)Theme.Brushes[FieldColorKeyCoverter.Convert(SelectedSecurity, (Field)QuoteFields.latest, dic, FieldValueColor.PriceAgainstPreSettlement)];
            }
            if (dic.ContainsKey(QuoteFields.rise_amount))
            {
                RiseAmount = FieldTextConverter.Convert(SelectedSecurity, (Field)QuoteFields.rise_amount, dic, FieldValueFormat.Price);
            }
            if (dic.ContainsKey(QuoteFields.rise_percentage))
            {
                RisePercentage = FieldTextConverter.Convert(SelectedSecurity, (Field)QuoteFields.rise_percentage, dic, FieldValueFormat.Percent);
            }
        }

        private void SubscribQuotation()
        {
            // Earlier jobs are stopped and dropped before subscribing to the current security
            // alone; each returned job reports to QuotationPushed.
            pushJobs?.Stop();
            pushJobs?.Clear();
            IEnumerable<DataPushJob> push_jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(new List<Security>() { SelectedSecurity }, _subscribeFields);
            foreach (DataPushJob pushJob in push_jobs)
            {
                pushJob.Pushed += QuotationPushed;
            }
            pushJobs.AddRange(push_jobs);
        }
        private void QuotationPushed(DataPushJob push_job, DataResponse rsp_v2)
        {
            // Runs on the thread the push arrives on, which is why it reads the _selectedSecurity
            // field. Pushes without a change for that security are dropped, and the rest are
            // applied through a blocking Dispatcher.Invoke.
            if (!(rsp_v2 as DataResponseV2).AsPushChanged().ContainsKey(_selectedSecurity))
            {
                return;
            }

            GenericSubscribePushData push_data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _subscribeFields);
            Dictionary<Field, object> datalist = push_data.find_data_by_security(_selectedSecurity);
            if (datalist == null)
            {
                return;
            }
            this.Dispatcher.Invoke(() =>
            {
                UpdateQuotation(datalist, true);
            });
        }

        private void SetSecurityNameVisiable(bool isVisiable)
        {
            // Hiding the name also stops the live quote feed, and showing it restarts both the
            // snapshot and the subscription.
            this.ShowSecurityName = isVisiable;
            if (isVisiable)
            {
                this.StartDataFeed();
            }
            else
            {
                this.StopDataFeed();
            }
        }
        #region 对外提供方法
        public void SetWidth(double width)
        {
            // Clamps to MinWidth when it is set; 150 with MinWidth 200 becomes 200.
            if (!double.IsNaN(this.MinWidth) && (width < this.MinWidth))
            {
                width = this.MinWidth;
            }
            this.Width = width;
        }
        public void SetHeight(double height)
        {
            if (!double.IsNaN(this.MinHeight) && (height < this.MinHeight))
            {
                height = this.MinHeight;
            }
            this.Height = height;
        }

        public void SetMainTabControlSelectedItem(FrameworkElement element)
        {
            // Scanning from the end selects the last tab that holds the element when it appears
            // more than once; nothing changes when no tab holds it.
            for (int i = this.mainTabControl.Items.Count - 1; i >= 0; i--)
            {
                if ((this.mainTabControl.Items[i] as TabItem).Content == element)
                {
                    this.mainTabControl.SelectedItem = this.mainTabControl.Items[i];
                    return;
                }
            }
        }

        public void RemoveMenuItem(TabItem item)
        {
            // The tab is removed first, then the element leaves MenuItemsSource. After the first
            // Loaded, that removal triggers a full rebuild, which keeps only elements still in the
            // source, in their CurrentIndex order.
            this.mainTabControl.Items.Remove(item);
            this.MenuItemsSource.Remove(item.Content as FrameworkElement);
        }
        #endregion

        public static DiyWidgetContainer GetParentContainer(FrameworkElement window)
        {
            // Walks three Parent links, from the element to its tab item to the tab control, and
            // returns the container only when the tab control's parent is one. Any other nesting,
            // or a missing link, gives null.
            if (((window.Parent as FrameworkElement)?.Parent as TabControl)?.Parent is DiyWidgetContainer parentContainer)
            {
                return parentContainer;
            }
            else
            {
                return null;
            }
        }

        #region Removing
        public event CancelEventHandler Removing;

        public void InvokeRemoving(CancelEventArgs arg)
        {
            // Lets outside code ask Removing subscribers whether a removal may go on; a handler
            // vetoes by setting Cancel on the passed args, which is what RemoveMenu_Click checks.
            this.Removing?.Invoke(this, arg);
        }
        #endregion

        public IEnumerable<FrameworkElement> GetItemsInOrder()
        {
            // Yields pages lazily in the user's drag order (CurrentIndex), not in Items order, and
            // skips tabs whose content is not a FrameworkElement. Enumeration reads the tabs as
            // they are when it runs.
            var itemOrdered = this.mainTabControl.Items.Cast<DragTabItem>().OrderBy(r => r.CurrentIndex);
            foreach (var i in itemOrdered)
            {
                if (i.Content is FrameworkElement el)
                {
                    yield return el;
                }
            }
        }

        //刷新报价，今日收盘价以及涨幅和自选股排在后面的页签
        private void RiseTypeCommand_binding_Executed()
        {
            // Only visible containers restart their feed; hidden ones are left untouched.
            if (this.IsVisible)
            {
                this.StartDataFeed();
            }
        }

        #region 事件处理
        private void DiyWidgetContainer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Set on any left press inside the container, including presses that children handle,
            // because the preview event tunnels down first.
            this.IsPressed = true;
        }

        //解决mouseleave事件无法判定子控件的问题
        private void DiyWidgetContainer_MouseLeave(object sender, MouseEventArgs e)
        {
            // If GetElementUnderMouse returns this container, IsPressed stays set; any other
            // result, including null, clears it.
            var parent = Weldalio.Sdk.Helpers.GetElementUnderMouse<DiyWidgetContainer>();
            if (parent != null && parent == this)
            {
                return;
            }
            this.IsPressed = false;
        }

        private async void DiyWidgetContainer_Loaded(object sender, RoutedEventArgs e)
        {
            // The first load subscribes to the collection held in MenuItemsSource at that moment,
            // so it must be non-null by then, and registers this container with
            // ChartLinkageManager. Every load asks for the security name again.
            if (this._isFirstLoad)
            {
                this.MenuItemsSource.CollectionChanged += OnMenuItemSourceCollectionChanged;
                this._isFirstLoad = false;
                ChartLinkageManager.GetInstance().AddSecurityLinkChart(this);
            }
            await this.RequestSecurityName();
        }

        private void MoreIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Rebuilt on each click so the menu reflects the page that is selected now.
            this._expandMenu = this.MakeExpandMenu();

            this._expandMenu.PlacementTarget = (sender as WeldalioIcon);
            this._expandMenu.Placement = PlacementMode.Bottom;
            this._expandMenu.IsOpen = true;

        }

        private void OptionListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the selected suggestion in view as arrow keys move past the visible rows.
            this._optionListBox.ScrollIntoView(this._optionListBox.SelectedItem);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Copies the rendered size into Width and Height so the resize math starts from
            // explicit values rather than NaN, then refits the search box.
            this.Width = sizeInfo.NewSize.Width;
            this.Height = sizeInfo.NewSize.Height;
            this.ResizeSearchBorder();
        }

        private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so selectors inside the pages raise it here too; only
            // changes whose source is a DragTabControl are handled.
            if (!(e.Source is DragTabControl))
            {
                return;
            }
            var selectedTab = this.mainTabControl.SelectedItem as DragTabItem;
            if (selectedTab != null)
            {
                this.RaiseEvent(new SelectionChangedEventArgs(TabControlSelectionChangedEvent, e.RemovedItems, e.AddedItems));
                // Dividers return on the old selection and its left neighbour, then are hidden on
                // the new selection and its left neighbour. Example: moving from 2 to 4 shows
                // lines on tabs 2 and 1 and hides them on 4 and 3. Restoring runs first, so
                // between adjacent tabs the hide wins.
                int removedIndex = e.RemovedItems.Count > 0 ? this.mainTabControl.Items.IndexOf(e.RemovedItems[0]) : -1;
                if (removedIndex > -1)
                {
                    SetIndexTabLineVisiable(removedIndex, true);
                }
                if (removedIndex > 0)
                {
                    SetIndexTabLineVisiable(removedIndex - 1, true);
                }
                selectedTab.ShowRightLine = false;
                int addedIndex = e.AddedItems.Count > 0 ? this.mainTabControl.Items.IndexOf(e.AddedItems[0]) : -1;
                if (addedIndex > 0)
                {
                    SetIndexTabLineVisiable(addedIndex - 1, false);
                }
            }
        }

        private void InnerButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Leaves search mode by hiding the box and showing the tab headers. It reads neither
            // argument, so OnResultItemClick can call it with nulls.
            this._searchBorder.Visibility = Visibility.Collapsed;
            this.mainTabControl.HeaderPanel.Visibility = Visibility.Visible;
        }

        private void SearchIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The search box and the tab headers share the header row, so one is collapsed while
            // the other shows. Entering search focuses the text box, which selects its text, and
            // the box is refitted to the header width in both cases.
            if (this._searchBorder.IsVisible)
            {
                this._searchBorder.Visibility = Visibility.Collapsed;
                this.mainTabControl.HeaderPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this._searchBorder.Visibility = Visibility.Visible;
                this.mainTabControl.HeaderPanel.Visibility = Visibility.Collapsed;
                this._innerTextBox.Focus();
            }
            this.ResizeSearchBorder();
        }

        #region 自定义属性处理
        public ObservableCollection<FrameworkElement> MenuItemsSource
        {
            get { return (ObservableCollection<FrameworkElement>)GetValue(MenuItemsSourceProperty); }
            set { this.SetValue(MenuItemsSourceProperty, value); }
        }

        private void OnMenuItemSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove, move or replace rebuilds the whole tab set.
            OnMenuItemsSourceModified(this);
        }

        private static void OnMenuItemsSourcePropertyChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            OnMenuItemsSourceModified(sender as DiyWidgetContainer);
        }

        private static void OnMenuItemsSourceModified(DiyWidgetContainer diyWidgetContainer)
        {
            // Rebuilds every tab. Elements still in the source keep their CurrentIndex order, and
            // Union appends the rest in source order without repeats. Example: tabs A
            // (CurrentIndex 1) and B (CurrentIndex 0) with source [A, B, C] rebuild as B, A, C.
            // Each element gets a new DragTabItem with its header bound to its Name, plus the
            // current Group and, when it is valid, the security.
            var orderCollection = diyWidgetContainer.mainTabControl.Items.Cast<DragTabItem>().OrderBy(r => r.CurrentIndex);

            List<FrameworkElement> orderList = new List<FrameworkElement>();
            foreach (var item in orderCollection)
            {
                var tempElement = item.Content as FrameworkElement;
                if (tempElement != null && diyWidgetContainer.MenuItemsSource.Contains(tempElement))
                {
                    orderList.Add(tempElement);
                }
            }
            var unionCollection = orderList.Union(diyWidgetContainer.MenuItemsSource);
            diyWidgetContainer.mainTabControl.Items.Clear();
            bool needSearch = false;
            foreach (var ele in unionCollection)
            {
                if (ele != null)
                {
                    if (!Security.IsNullOrBad(diyWidgetContainer.SelectedSecurity))
                    {
                        ISecuritySettable settable = ele as ISecuritySettable;
                        if (settable != null)
                        {
                            settable.Security = diyWidgetContainer.SelectedSecurity;
                        }
                    }
                    IMainChartGroupPageInteractive groupPanle = ele as IMainChartGroupPageInteractive;
                    if (groupPanle != null)
                    {
                        groupPanle.DiyGroup = diyWidgetContainer.Group;
                    }
                    var menuItem = new DragTabItem() { Content = ele };
                    menuItem.SetBinding(System.Windows.Controls.HeaderedContentControl.HeaderProperty, new System.Windows.Data.Binding
                    {
                        Mode = BindingMode.OneWay,
                        Path = new PropertyPath("Name"),
                        Source = ele,
                        Converter = new ContainerItemHeaderConverter()
                    });

                    diyWidgetContainer.mainTabControl.Items.Add(menuItem);
                    // Search is shown when any page asks for it. Each Name needs at least four
                    // '_'-separated parts, and bool.Parse must accept the fourth, such as "True",
                    // or this line throws.
                    needSearch |= bool.Parse(ele.Name.Split('_')[3]);//第四个参数放置的是needSearch属性值，此处判定方法不好
                }
            }
            // Assigning through the wrapper updates the search icon and recomputes both heights.
            diyWidgetContainer.NeedSearch = needSearch;
        }

        #endregion

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void OnTextChanged(object obj, TextChangedEventArgs e)
        {
            var textBox = obj as TextBoxHotKeyControl;
            if (textBox == null)
            {
                return;
            }
            // Blank text and the placeholder text leave the current suggestions as they are; any
            // other text starts a new query on each keystroke.
            if (!string.IsNullOrWhiteSpace(textBox.Text) && textBox.Text != "输入代码/名称/拼音")
            {
                string queryKey = textBox.Text;
                QueryAndFillOptions(queryKey);
            }
        }

        private void OnGotKeyboardFocus(object obj, RoutedEventArgs e)
        {
            var textBox = obj as TextBoxHotKeyControl;
            if (textBox == null)
            {
                return;
            }
            // Selecting all text on focus lets the next keystrokes replace the previous code at
            // once.
            textBox.SelectAll();
        }
        #endregion

        #region 权限相关进Resize

        public override void OnApplyTemplate()
        {
            // Thumb drag events bubble, so these handlers catch drags from any CustomThumb inside
            // the container. The parent Grid is kept for the preview rectangle, so delayed
            // resizing needs the control to sit directly in a Grid.
            base.OnApplyTemplate();
            this.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(this.OnDragDelta));
            this.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(this.OnDragStartedEvent));
            this.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(this.OnDragCompletedEvent));
            SecurityNameForeground = (Brush)Weldalio.UI.Theme.Brushes[IsSelfStockState ? Weldalio.UI.BrushKeys.DataUnchanged : Weldalio.UI.BrushKeys.SecurityName];
            Grid grid = this.Parent as Grid;
            if (grid != null)
            {
                this._parentGrid = grid;
            }
        }

        private Grid _parentGrid;

        private Rectangle _rectangleResize;

        #endregion

        #region IQueryStockForBusiness Members
        private void MainTextbox_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, System.Windows.Input.KeyEventArgs e)
        {
            var textBox = o as TextBoxHotKeyControl;
            if (o == null) { return; }
            // Keys act only while the text box has focus. Down and Up move the selection and clear
            // the highlight that QueryAndFillOptions painted on the first row; Up stops at index
            // 0, and Down needs a selection to exist. Return picks the selected suggestion as a
            // click would.
            if (textBox.IsFocused)
            {
                if (e.Key == Key.Down)
                {
                    if (_optionListBox.SelectedIndex != -1)
                    {
                        (_optionListBox.Items[0] as ListBoxItem).Background = null;
                        _optionListBox.SelectedIndex = _optionListBox.SelectedIndex + 1;
                    }
                }
                else if (e.Key == Key.Up)
                {
                    if (_optionListBox.SelectedIndex > 0)
                    {
                        (_optionListBox.Items[0] as ListBoxItem).Background = null;
                        _optionListBox.SelectedIndex = _optionListBox.SelectedIndex - 1;
                    }
                }
                else if (e.Key == Key.Return)
                {
                    var selectItem = _optionListBox.SelectedItem as ListBoxItem;
                    if (selectItem != null)
                    {
                        DiyKeyboardElfItem item = selectItem.Content as DiyKeyboardElfItem;
                        if (item != null)
                        {
                            OnResultItemClick(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///  进行某些元素的拖动快捷键支持（private）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press on the tab control counts only when the element directly under the mouse is
            // a Border whose DockPanel child holds a DragTabPanel at index 1; every other press on
            // it returns without raising the drag event.
            if (sender is TabControl)
            {
                var item = Mouse.DirectlyOver as Border;
                if (!(item != null && (item.Child as DockPanel)?.Children.Count > 1 && (item.Child as DockPanel).Children[1] is DragTabPanel))
                {
                    return;
                }
            }
            this.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
            {
                RoutedEvent = DiyWidgetContainer.DragElementMouseLeftButtonDownEvent,
            });
        }
        #endregion

        public void TabItemClick(object sender, MouseButtonEventArgs e)
        {
            // Public handler that receives a tab header Border, finds its tab through
            // TemplatedParent, and raises TabItemMouseLeftButtonDown only when that tab's control
            // holds at least two tabs, so a lone tab never starts a tab drag.
            Border headerItem = sender as Border;
            if (headerItem != null)
            {
                TabItem itemToBeDragged = headerItem.TemplatedParent as TabItem;
                if (itemToBeDragged != null && (itemToBeDragged.Parent as TabControl)?.Items.Count > 1)
                {
                    this.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                    {
                        RoutedEvent = DiyWidgetContainer.TabItemMouseLeftButtonDownEvent
                    });
                }
            }
        }

        /// <summary>
        ///  按下Thumb进行resize 的时候，进行的拖动相关算法（private）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // While unlocked, every drag delta that reaches the container is marked handled, even
            // from sources other than CustomThumb; a locked container lets them keep bubbling.
            if (!this.IsLocked)
            {
                CustomThumb thumb = e.OriginalSource as CustomThumb;
                if (thumb != null)
                {
                    if (this.IsDelayResize)
                    {
                        this.ResizeRegtangle(thumb, e.VerticalChange, e.HorizontalChange);
                    }
                    else
                    {
                        this.ResizeControl(thumb, e.VerticalChange, e.HorizontalChange);
                    }

                }
                e.Handled = true;
            }
        }

        private void OnDragStartedEvent(object sender, DragStartedEventArgs e)
        {
            if (this.IsLocked)
            {
                return;
            }
            if (e.OriginalSource is CustomThumb)
            {
                if (!this.IsDelayResize)
                    return;

                // The preview rectangle is created once and reused; its red stroke is 2 wide with
                // a dash pattern of 2 on and 1 off.
                if (this._rectangleResize == null)
                {
                    IEnumerable<double> DashArray = new List<double> { 2, 1 };
                    this._rectangleResize = new Rectangle
                    {
                        StrokeThickness = 2,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        StrokeDashArray = new DoubleCollection(DashArray)
                    };
                    this._rectangleResize.SetResourceReference(Shape.StrokeProperty, Weldalio.UI.BrushKeys.Red5);
                }
                _rectangleResize.Width = this.Width;
                _rectangleResize.Height = this.Height;
                _rectangleResize.Margin = this.Margin;
                // Removing before adding leaves the grid with exactly one copy, placed last among
                // its children, and a ZIndex one above the container draws it on top.
                this._parentGrid.Children.Remove(_rectangleResize);
                this._parentGrid.Children.Add(_rectangleResize);
                int currentZIndex = Panel.GetZIndex(this);
                Panel.SetZIndex(_rectangleResize, currentZIndex + 1);
            }
        }

        private void OnDragCompletedEvent(object sender, DragCompletedEventArgs e)
        {
            if (this.IsLocked)
            {
                return;
            }
            CustomThumb thumb = e.OriginalSource as CustomThumb;
            if (thumb != null)
            {
                if (!this.IsDelayResize) return;
                this._parentGrid.Children.Remove(_rectangleResize);
                // The final change is divided by DpiX / 96 before it is applied. At 144 DPI the
                // ratio is 1.5, so a change of 30 is applied as 20.
                var dpiratio = System.Drawing.Graphics.FromHwnd(IntPtr.Zero).DpiX / 96;
                this.ResizeControl(thumb, e.VerticalChange / dpiratio, e.HorizontalChange / dpiratio);
            }
        }

        public void GroupMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Public handler for a group cell Border whose DataContext is a DiyGroupItem. Picking
            // a different group saves the old one in GroupCopy, sets Group, which pushes it to the
            // pages, and raises GroupChange; picking the current group only closes the popup.
            var item = sender as Border;
            if (item != null)
            {
                var group = item.DataContext as DiyGroupItem;
                if (group != null)
                {
                    if (!group.Group.Equals(Group))
                    {
                        GroupCopy = Group;
                        Group = group.Group;
                        RaiseEvent(new RoutedEventArgs(GroupChangeEvent, this));
                    }
                    if (this._groupPopup != null)
                    {
                        this._groupPopup.IsOpen = false;
                    }
                }
            }
        }

        private void Border_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The popup is built on first use, and each opening re-marks the item that matches
            // Group. With Group empty, no item is checked, not even the empty-group entry.
            if (this._groupPopup == null)
            {
                this.CreateGroupPopup();
            }
            foreach (DiyGroupItem item in GroupItemsCollection)
            {
                if (!string.IsNullOrEmpty(Group) && item.Group == Group)
                {
                    item.IsChecked = true;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
            _groupPopup.PlacementTarget = (sender as Border);
            this._groupPopup.IsOpen = true;
        }

        private void RemoveMenu_Click(object sender, RoutedEventArgs e)
        {
            var selectedItem = (this.mainTabControl.SelectedItem as System.Windows.Controls.TabItem);
            if (selectedItem == null)
                return;
            // A Removing handler can veto by setting Cancel, and then the page is left untouched.
            // Otherwise its contents are disposed, the tab and its source entry are removed, and
            // RemoveItemClick is raised with the removed content.
            var args = new CancelEventArgs();
            this.Removing?.Invoke(this, args);
            if (args.Cancel)
            {
                return;
            }
            var selectedItemCtxControl = selectedItem.Content as DependencyObject;
            if (selectedItemCtxControl != null)
            {
                WeldalioWindow.DisposeAllInWidget(selectedItemCtxControl);
            }

            this.RemoveMenuItem(selectedItem);

            var temp = new WidgetRemovedEventArgs() { RoutedEvent = DiyWidgetContainer.RemoveItemClickEvent, Source = this, RemovedWidget = selectedItem.Content };
            RaiseEvent(temp);
        }

        private void ShowSecurityName_Click(object sender, RoutedEventArgs e)
        {
            SetSecurityNameVisiable(!ShowSecurityName);
        }

        private void OnSelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            // An invalid security keeps the current state; otherwise membership is checked again
            // against the updated list.
            if (!Security.IsNullOrBad(SelectedSecurity))
                IsSelfStockState = NewProtocol.SelfStock.Contains(SelectedSecurity);
        }

        private async void QueryAndFillOptions(string queryKey)
        {
            // Runs as async void from TextChanged and queries both the local name cache and the
            // server. The list is cleared only after both replies arrive. Local rows come first,
            // and server rows follow unless already listed. The first row is selected and
            // highlighted, and the popup opens even when nothing was found. Each keystroke starts
            // another query, and their replies may finish in any order.
            var dt = await Weldalio.Sdk.StockNameQuery.StockNameCache.instance.AsyncQueryByKey(queryKey);
            var reply = new CodeListReplyData(await NewProtocol.DataCenter.RequestQuerySecuritiesV2(queryKey));
            this._optionListBox.Items.Clear();
            FilterDBstock(dt);
            FillOptionsFromCodeListItems(reply, dt);

            if (_optionListBox.Items.Count > 0)
            {
                _optionListBox.SelectedIndex = 0;
                (_optionListBox.Items[0] as ListBoxItem).SetBackgroundKey(BrushKeys.T3);
            }

            if (!_popUp.IsOpen)
            {
                _popUp.IsOpen = true;
            }
        }

        private void FilterDBstock(DataTable dt)
        {
            foreach (DataRow row in dt.Rows)
            {
                // Each local row becomes an option built from its MARKET, CODE and NAME columns,
                // with CODE also passed as the fourth CodeListItem argument. These rows skip the
                // market filters applied to server results.
                CodeListItem codeItem = new CodeListItem(row["MARKET"].ToString(), row["CODE"].ToString(), row["NAME"].ToString(), row["CODE"].ToString());

                var item = this.GetListBoxItemByCodeItem(codeItem);

                this._optionListBox.Items.Add(item);
            }
        }

        //将数据库中本地搜索后的结果过滤掉
        private void FillOptionsFromCodeListItems(CodeListReplyData reply, DataTable dt)
        {
            // Server results that match a local row by market and code are skipped. Of the rest,
            // foreign futures whose code without its leading '@' is in
            // CMERealtimeSecurity.DicCodeMarket are also skipped, and only markets that pass
            // IsProductFuturePro are added.
            if (reply.data.Count == 0) return;
            foreach (CodeListItem item in reply.data)
            {
                bool hasExist = false;
                foreach (DataRow exist in dt.Rows)
                {
                    if (exist["MARKET"].ToString().Equals(item.market_str) && exist["CODE"].ToString().Equals(item.code))
                    {
                        hasExist = true;
                        break;
                    }
                }
                if (!hasExist)
                {
                    var listBoxItem = GetListBoxItemByCodeItem(item);
                    Market market = Market.Parse(item.market_str);
                    if (market.Equals(Markets.ForeignFutures) && CMERealtimeSecurity.Instance.DicCodeMarket.ContainsKey(item.code.TrimStart('@')))
                        continue;
                    if (market.IsProductFuturePro())
                        this._optionListBox.Items.Add(listBoxItem);

                }
            }
        }

        private void OnResultItemClick(DiyKeyboardElfItem optionItem)
        {
            // Picking a suggestion closes the popup, sets SelectedSecurity with all of its side
            // effects, leaves search mode and then sends the security to linked charts. The setter
            // never notifies linkage itself, so a security arriving through SetSecurityLink is not
            // sent back out.
            this._popUp.IsOpen = false;
            this.SelectedSecurity = new Security(optionItem.code_item.market_str, optionItem.code_item.code);
            // The tooltip shows the picked name at once; RequestSecurityName overwrites it if its
            // reply carries the name.
            _searchIcon.ToolTip = optionItem.code_item.name;
            this.InnerButton_MouseLeftButtonUp(null, null);

            ChartLinkageRangeParam param = this.GetLinkageRangeParam();
            ChartLinkageManager.GetInstance().NotifySecurityLinkage(param, this.SelectedSecurity);
        }

        private ListBoxItem GetListBoxItemByCodeItem(CodeListItem option)
        {
            // Each option wraps its code item in a DiyKeyboardElfItem, and a left press on it
            // picks that option directly.
            DiyKeyboardElfItem item = new DiyKeyboardElfItem() { code_item = option };
            item.MouseLeftButtonDown += OptionItem_MouseLeftButtonDown;
            var resultListItem = new ListBoxItem()
            {
                Content = item,
            };
            return resultListItem;
        }

        private void OptionItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnResultItemClick(sender as DiyKeyboardElfItem);
        }

        #region Weldalio Window Handle
        private bool _isNeedRequest = true;
        public void HandleWeldalioWindowStateChanged(System.Windows.WindowState main_window_state)
        {
            // _isNeedRequest starts true, so the first Normal or Maximized notice while visible
            // also starts the feed; after that, only a restore from Minimized restarts it.
            if (main_window_state == System.Windows.WindowState.Normal || main_window_state == System.Windows.WindowState.Maximized)
            {

                //最小化进入从后台中断快照后，需要重启快照
                if (this.IsVisible && _isNeedRequest)
                {
                    this.StartDataFeed();
                    _isNeedRequest = false;
                }
            }
            else if (main_window_state == System.Windows.WindowState.Minimized)
            {
                _isNeedRequest = true;
                this.StopDataFeed();
            }
            else
            {
                this.StopDataFeed();
            }
        }
        #endregion

        #region 行业联动
        public void SetSecurityLink(ChartLinkageRangeParam sourceRange, Security security)
        {
            // Called by ChartLinkageManager after the registration made in Loaded; an equal
            // security is ignored, and any other goes through the full SelectedSecurity setter.
            if (this.SelectedSecurity == security)
            {
                return;
            }
            this.SelectedSecurity = security;
        }

        public ChartLinkageRangeParam GetLinkageRangeParam()
        {
            // Describes this container's linkage scope: the hash of its owning window, the
            // WidgetChart group type and the current Group.
            var param = new ChartLinkageRangeParam();
            var belongWindow = Window.GetWindow(this);
            if (belongWindow == null)
            {
                LogHelper.Quote.LogWhenInnerUser("DiyWidgetContainer.GetLinkageRangeParam belongWindow is null");
            }
            param.OwnerWindowHash = belongWindow.GetHashCode();
            param.ChartGroupType = ChartGroupBusType.WidgetChart;
            param.DiyGroup = this.Group;
            return param;
        }
        #endregion
        public void Dispose()
        {
            // Undoes the linkage registration from the first load and the two static event
            // subscriptions made in the constructor.
            ChartLinkageManager.GetInstance().RemoveSecurityLinkChart(this);
            NewProtocol.SelfStock.SelfStockChanged -= OnSelfStockChanged;
            ConsoleEvents.RiseTypeChanged -= RiseTypeCommand_binding_Executed;
        }

    }
}

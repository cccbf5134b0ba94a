/*
 * Shows the call side of an option chain in WPF: a lazily built quote grid of option securities,
 * with an optional placeholder row at the position the host passes in, and a title fed by a
 * realtime subscription on the underlying FutureSecurity. The host feeds rows through
 * FillOptionGridData and UpdateLastPrice, and opens or folds the grid through VisibleSecurityGrid
 * and CollapsedSecurityGrid; the first open creates the widget and applies state cached in fields
 * such as _allSecurities, _securityTypeDic and _horizontalScrollValue. Title clicks only raise the
 * visible or collapsed events, so folding happens only when the host calls back. Pushes follow
 * visibility: becoming visible subscribes, hiding or folding stops pushes, and Dispose also
 * removes the rise-mode config listener added in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.OptionStrategy;
using Weldalio.UI;
using Weldalio.Util;
using Jalsavan.Sdk;
using Weldalio.DataModel.Business;
using Weldalio.Table;

namespace Weldalio.CompositeControl.OptionControl;

/// <summary>
/// CallOptionSecurityGridCtl.xaml 的交互逻辑
/// </summary>
public partial class CallOptionSecurityGridCtl : UserControl
{
    /// <summary>
    /// Created on the first open by CreateOptionSecurityGrid and null before that, so members
    /// outside the open paths check for null before casting it to its grid interfaces.
    /// </summary>
    private Widget _callSecurityGrid;
    /// <summary>
    /// Fields requested for FutureSecurity in Subscribe; DoSubScribeReply passes the same list to
    /// GenericSubscribePushData to read the push back.
    /// </summary>
    private List<QuoteField> _subScribeFields = new List<QuoteField> { QuoteFields.full_code, QuoteFields.security_name, QuoteFields.futures_rise_percentage, QuoteFields.futures_rise_amount };
    // 回调用，从本类帮往外导出
    public event Action<string, Security, bool> VisibleSecurityGridEvent;
    /// <summary>
    /// Raised by Collapse_MouseUp with BtnKey, FutureSecurity and IsSerialOption; the control
    /// itself folds only when CollapsedSecurityGrid is called, and the same holds for
    /// VisibleSecurityGridEvent and VisibleSecurityGrid.
    /// </summary>
    public event Action<string, Security, bool> CollapsedSecurityGridEvent;
    /// <summary>
    /// Raised after the grid selection moves to a different good security; SelectedOptionSecurity
    /// already holds the new value when handlers run.
    /// </summary>
    public event EventHandler SecuritySelectionChangedEvent;

    private bool _isDiy;
    /// <summary>
    /// Option security to the text that OptionCommon.GetExercisePrice reads a strike from;
    /// FillOptionGridData takes its Keys order as the row order, and SetBackgroundColor reads it
    /// again whenever the rows are reloaded.
    /// </summary>
    private Dictionary<Security, string> _callSecurityData = new Dictionary<Security, string>();
    private bool _isGridSecurityTradeEnable;
    /// <summary>
    /// Set when SelectedLatestPriceSecurity runs before the grid exists;
    /// VisibleSecurityGridWithTemporary replays the selection after creating the grid and then
    /// clears the flag.
    /// </summary>
    private bool _isSelectedLatestPriceSecurity;
    /// <summary>
    /// Last horizontal scroll value from either setter, reapplied to a grid created later.
    /// </summary>
    private int _horizontalScrollValue;
    /// <summary>
    /// Index of the placeholder row in _allSecurities, or -1 when no placeholder is used;
    /// UpdateLastPrice removes the row at this index before inserting the new one.
    /// </summary>
    private int _badSecurityIndex = -1;
    private List<Security> _allSecurities;
    private bool _isOptionStartegyGroupEnable;
    /// <summary>
    /// Default row to select: the option at the placeholder position, or its nearest usable
    /// neighbour, as chosen in FillOptionGridData.
    /// </summary>
    private Security _nearestSecurity = Security.BadSecurity;
    private List<RelatedQuotationDefinition> _headerCacheList;
    /// <summary>
    /// Moneyness per option, rebuilt by SetBackgroundColor and kept so a grid created later
    /// receives the same colouring.
    /// </summary>
    private Dictionary<Security, OptionType> _securityTypeDic = new Dictionary<Security, OptionType>();
    private bool _gridHeaderIsHide;
    private bool _collapseEnable;
    private OptionKindType _optionKindType;
    private double _lastPrice;
    private OptionDataBoardType _dataBoardType;
    public bool SortOrderAscending { get; set; } = true;

    /// <summary>
    /// Copied into SecurityGridModel when the grid is built; UpdateShouldRequestWhenInvisible also
    /// pushes it into the live grid config.
    /// </summary>
    public bool ShouldRequestWhenInvisible { get; set; }
    /// <summary>
    /// 发送盘中键盘精灵消息
    /// </summary>
    public event SendSecurityInfoMessage CallOptionSendProcessMessage;

    /// <summary>
    /// Column definitions handed to SetBoardType only when the grid is created; setting it
    /// afterwards does not change an existing grid.
    /// </summary>
    public List<RelatedQuotationDefinition> HeaderCacheList
    {
        get => _headerCacheList;
        set
        {
            _headerCacheList = value;
        }
    }

    public List<Security> AllSecurities
    {
        get => _allSecurities;
        set
        {
            _allSecurities = value;
            // True when the new list holds a security in the OptionStrategy market; whenever this
            // is true the list is non-null, which the setter needs because it iterates
            // _allSecurities.
            IsOptionStrategyGroupEnable = _allSecurities != null && _allSecurities.Where(sec => sec.Market == Markets.OptionStrategy).Any();
            // The serial border shows only when the underlying has an entry in
            // OptionCommon.OptionSerialSecuritiesDic and the list holds a serial-option security;
            // a null or empty list collapses it.
            if (OptionCommon.OptionSerialSecuritiesDic.ContainsKey(FutureSecurity) && _allSecurities != null && _allSecurities.Any())
            {
                var markets = _allSecurities.Where(sec => sec.Market.IsSerialOption());
                SerialBorder.Visibility = markets.Any() ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                SerialBorder.Visibility = Visibility.Collapsed;
            }
        }
    }

    public bool IsOptionStrategyGroupEnable
    {
        get => _isOptionStartegyGroupEnable;
        set
        {
            _isOptionStartegyGroupEnable = value;
            if (_callSecurityGrid != null)
            {
                (_callSecurityGrid as IOptionStrategyGroupable).IsOptionStrategyGroupEnable = value;
                // Enabling builds a group map for every security through
                // OptionStrategySecurityHelper; disabling leaves the grid's existing
                // SecurityGroupDic as it was. Before the grid exists only the flag is stored, and
                // CreateOptionSecurityGrid then builds the map with GetOptionStrategySecuritiesDic
                // instead.
                if (value)
                {
                    var dic = new Dictionary<Security, List<Security>>();
                    foreach (var sec in _allSecurities)
                    {
                        var list = OptionStrategySecurityHelper.GetOptionStrategySecurities(sec);
                        dic[sec] = list;
                    }

                    (_callSecurityGrid as IOptionStrategyGroupable).SecurityGroupDic = dic;
                }
            }
        }
    }

    public bool GridHeaderIsHide
    {
        get => _gridHeaderIsHide;
        set
        {
            _gridHeaderIsHide = value;
            // Hidden header draws left and bottom borders; a visible header draws only the left
            // one and switches collapsing off, which through CollapseEnable also hides both arrow
            // buttons.
            if (value)
            {
                TitleBorder.BorderThickness = new Thickness(1, 0, 0, 1);
            }
            else
            {
                TitleBorder.BorderThickness = new Thickness(1, 0, 0, 0);
                CollapseEnable = false;
            }

            if (_callSecurityGrid != null)
            {
                (_callSecurityGrid as ISecurityGridViewInterface).GridHeaderIsHide = value;
            }
        }
    }

    public bool CollapseEnable
    {
        get => _collapseEnable;
        set
        {
            _collapseEnable = value;
            // Disabling hides both arrows at once, while enabling leaves them hidden until the
            // next VisibleSecurityGrid or CollapsedSecurityGrid sets them.
            if (value)
            {
                TitleBorder.IsEnabled = true;
            }
            else
            {
                TitleBorder.IsEnabled = false;
                UpCollapseBtn.Visibility = Visibility.Collapsed;
                DownCollapseBtn.Visibility = Visibility.Collapsed;
            }
        }
    }

    public OptionKindType OptionKind
    {
        get => _optionKindType;
        set
        {
            _optionKindType = value;
            // The Call title is centred; any other kind is right-aligned.
            if (value == OptionKindType.Call)
            {
                CallTextTb.HorizontalAlignment = HorizontalAlignment.Center;
            }
            else
            {
                CallTextTb.HorizontalAlignment = HorizontalAlignment.Right;
            }
        }
    }

    public double LastPrice
    {
        get => _lastPrice;
        set
        {
            // Stored even while the grid does not exist, because CreateOptionSecurityGrid copies
            // _lastPrice into the new widget; NaN makes SetBackgroundColor mark every row at the
            // money.
            _lastPrice = value;
            if (_callSecurityGrid != null)
            {
                (_callSecurityGrid as ISecurityOptionInterface).LatestPrice = value;
            }
        }
    }

    public Security FutureSecurity { get; set; }
    public Security SelectedOptionSecurity { get; set; }
    public int LeftDays { get; set; }
    public string BtnKey { get; set; }
    public bool IsSerialOption { get; private set; }

    public OptionDataBoardType DataBoardType
    {
        get => _dataBoardType;
        set
        {
            _dataBoardType = value;
            // Only Temporary changes MainBorder. The constructor may already have shown it for a
            // main contract before this property was set, so assigning Temporary afterwards hides
            // it again.
            if (value == OptionDataBoardType.Temporary)
            {
                MainBorder.Visibility = Visibility.Collapsed;
            }
        }
    }

    public bool IsFold { get; set; }

    /// <summary>
    /// The placeholder row is left out only for a folded Temporary board; for example Temporary
    /// with IsFold true gives false, while a Normal board always gives true.
    /// </summary>
    public bool IsNeedAddEmpty
    {
        get
        {
            if (DataBoardType == OptionDataBoardType.Temporary && IsFold)
            {
                return false;
            }
            return true;
        }
    }

    public OptionTradeSecurityCtlManager OptionTradeCtlManager { get; set; }

    /// <summary>
    /// InitializeComponent has to run before GridHeaderIsHide is assigned, because that setter
    /// touches TitleBorder and the collapse buttons. The visibility handler is attached last, so
    /// subscribing starts only after the fields are filled in.
    /// </summary>
    public CallOptionSecurityGridCtl(Security futureSecurity, string btnKey, bool isSerialOption, int leftDays, bool isGridHeaderHide, bool isSecurityTrade, bool isDiy)
    {
        FutureSecurity = futureSecurity;
        BtnKey = btnKey;
        LeftDays = leftDays;
        InitializeComponent();
        GridHeaderIsHide = isGridHeaderHide;
        IsSerialOption = isSerialOption;
        _isDiy = isDiy;
        // DataBoardType still holds its default value here, since the host sets it after
        // construction.
        if (Weldalio.Sdk.MainContractClass.Getinstance().IsMainContract(FutureSecurity) && DataBoardType != OptionDataBoardType.Temporary)
        {
            MainBorder.Visibility = Visibility.Visible;
        }
        _isGridSecurityTradeEnable = isSecurityTrade;
        // 监听涨跌幅模式切换
        Jalsavan.Sdk.AppService.ConfigAccessor.Subscribe<Weldalio.Sdk.ChartShowConfig, int>(s => s.RiseAndFallMode, RiseTypeChangedAsync);
        IsVisibleChanged += CallOptionSecurityGridCtl_IsVisibleChanged;
    }

    private void CallOptionSecurityGridCtl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Subscribe is not awaited here; hiding stops both the title pushes and the grid pushes.
        var visible = (bool)e.NewValue;
        if (visible)
        {
            Subscribe();
        }
        else
        {
            PushStop();
        }
    }

    private void CallOptionSecurityGridCtl_SecuritySelectionChanged(object sender, EventArgs e)
    {
        var iGridSelect = _callSecurityGrid as ISecurityGridSelectionInterface;
        if (iGridSelect != null)
        {
            // Only the first selected security counts; bad securities such as the placeholder row
            // and a reselection of the same security are ignored, so the event fires once per real
            // change.
            if (iGridSelect.SelectedSecurities?.Count > 0 && Security.IsGood(iGridSelect.SelectedSecurities[0]) && iGridSelect.SelectedSecurities[0] != SelectedOptionSecurity)
            {
                SelectedOptionSecurity = iGridSelect.SelectedSecurities[0];
                SecuritySelectionChangedEvent?.Invoke(this, e);
            }
        }
    }

    private void CallOptionSecurityGridCtl_SendProcessMessage(Security security, KeyboardElfResultCastArgs _args = null)
    {
        // Forwards only good securities, and always passes null as the second argument.
        if (Security.IsGood(security))
            CallOptionSendProcessMessage?.Invoke(security, null);
    }

    /// <summary>
    /// Builds the strategy leg map from the codes. Each OptionStrategy code is split on commas into
    /// legs and each leg on colons, and a leg with more than two parts becomes Security(part0,
    /// part1). For example "a:b:c,d:e:f" gives two legs, (a,b) and (d,e), while a leg "a:b" is
    /// dropped. Bad securities and securities outside OptionStrategy get no entry.
    /// </summary>
    private Dictionary<Security, List<Security>> GetOptionStrategySecuritiesDic()
    {
        Dictionary<Security, List<Security>> optionStrategyList = new Dictionary<Security, List<Security>>();
        if (_allSecurities != null)
        {
            foreach (var secu in _allSecurities)
            {
                var tmpStrategyList = new List<Security>();
                if (!Security.IsGood(secu) || secu.Market != Markets.OptionStrategy) continue;
                var strings = secu.Code.ToString().Split(',');
                foreach (var item in strings)
                {
                    var secuArr = item.Split(':');
                    if (secuArr.Length > 2)
                        tmpStrategyList.Add(new Security(secuArr[0], secuArr[1]));
                }
                optionStrategyList[secu] = tmpStrategyList;
            }
        }
        return optionStrategyList;
    }

    /// <summary>
    /// The bid/ask click component is added only for Normal boards and takes OptionTradeCtlManager
    /// as it is at creation time, so the manager must be set before the first open.
    /// </summary>
    private Widget CreateOptionSecurityGrid()
    {
        var quatationParams = new GoToQuatationPageParam();
        quatationParams.IsDiyWidget = _isDiy;
        var customCompParams = new Dictionary<PaintGridComponentType, GridComponentBaseParams>
        {
            { PaintGridComponentType.QuotationPage, quatationParams },
        };
        if (DataBoardType == OptionDataBoardType.Normal)
        {
            BidAskColumnClickStrategyParam bidAskClickParam = new BidAskColumnClickStrategyParam
            {
                SupportFieldList = new HashSet<Field>
                {
                    QuoteFields.bid_price_1,
                    QuoteFields.ask_price_1,
                },
                CtlManager = OptionTradeCtlManager
            };
            customCompParams.Add(PaintGridComponentType.BidAskColumnClick, bidAskClickParam);
        }

        // Sort order none keeps the rows in the order of the list passed to OutSetLocalSecurities,
        // which holds the placeholder at its position.
        var widget = SecurityGridHelper.CreateSecurityGridByType(new SecurityGridModel()
        {
            ReqBlock = Blocks.local_securities,
            BoardType = board_type.call_option,
            SortField = QuoteFields.zero,
            SortOrder = SortOrder.none,
            GridDisplayName = "期权",
            DefaultFrozenColumnCount = 0,
            CustomComponentParams = customCompParams,
            CurrentPaintGridType = PaintGridType.QuotationPage,
            IsFromMultipleGridPage = true,
            ShouldRequestWhenInvisible = ShouldRequestWhenInvisible
        });
        // A hidden header puts the widget in the InLayout group; otherwise it gets no group.
        if (GridHeaderIsHide)
        {
            widget.CastGroup = WidgetGroups.InLayout;
        }
        else
        {
            widget.CastGroup = WidgetGroups.NoGroup;
        }

        (widget as ISecurityGridViewInterface).GridHeaderIsHide = GridHeaderIsHide;
        (widget as ISecurityGridViewInterface).ColumnWidthChangeable = false;
        (widget as ISecurityGridViewInterface).ColumnDraggable = false;
        (widget as ISecurityGridViewInterface).RowHeight = OptionChainCtl.RowHeight;
        (widget as ISecurityGridScrollBar).VerticalScrollbarIsVisible = false;
        (widget as ISecurityGridScrollBar).HorizontalScrollbarIsVisible = false;
        (widget as ISecurityGridScrollBar).IsLeftRightHotKeyEnable = false;
        (widget as ISecurityGridSelectionInterface).AutoSelectedFirstSecurity = false;
        (widget as ISecurityGridSelectionInterface).SecuritySelectionChanged += CallOptionSecurityGridCtl_SecuritySelectionChanged;
        (widget as IChangeCodeNotify).SendProcessMessage += CallOptionSecurityGridCtl_SendProcessMessage;
        (widget as ISecurityOptionInterface).LatestPrice = _lastPrice;
        // Cached header definitions, when present, replace the default columns for the call board.
        if (_headerCacheList != null)
        {
            (widget as IBoardTypeSettable).SetBoardType(board_type.call_option, _headerCacheList);
        }
        else
        {
            (widget as IBoardTypeSettable).SetBoardType(board_type.call_option);
        }

        // Trading on the grid and strategy grouping are switched on only for Normal boards.
        if (DataBoardType == OptionDataBoardType.Normal)
        {
            (widget as ISecurityOptionInterface).IsGridSecurityTradeEnable = _isGridSecurityTradeEnable;
            (widget as IOptionStrategyGroupable).IsOptionStrategyGroupEnable = _isOptionStartegyGroupEnable;
            (widget as IOptionStrategyGroupable).SecurityGroupDic = GetOptionStrategySecuritiesDic();
        }
        return widget;
    }

    /// <summary>
    /// Runs when the rise/fall mode setting changes, and only while visible. It fetches fresh quote
    /// data for the underlying, returns early if the security name is missing, refreshes the title
    /// and then subscribes again. Because it is async void, every exception is caught and logged
    /// here.
    /// </summary>
    private async void RiseTypeChangedAsync()
    {
        try
        {
            if (IsVisible)
            {
                var dic = await OptionCommon.RequestLastPriceAsync(FutureSecurity);
                string securityName;
                if (dic != null && dic.ContainsKey(QuoteFields.security_name))
                {
                    securityName = FieldTextConverter.Convert(FutureSecurity, QuoteFields.security_name, dic);
                }
                else
                {
                    return;
                }

                double lastPrice = double.NaN;
                string secStatus = string.Empty, unserpuortInfo = string.Empty, rise = string.Empty, brushKey = string.Empty;
                var isSuccess = OptionCommon.GetSecurityPriceInfo(FutureSecurity, dic, double.MinValue, ref lastPrice, ref secStatus, ref unserpuortInfo, ref rise, ref brushKey);
                SetRisePriceTbTextAndBrush(securityName, rise, brushKey);
                // Subscribe stops the current pushes before it starts a new subscription.
                await Subscribe();
            }
        }
        catch (Exception ex)
        {
            APMLogger.AddQuoteExceptionAndLocal(ex, "CallOptionSecurityGridCtl");
        }
    }

    public void SetExpireText(string expireText)
    {
        ExpireTb.Text = expireText;
    }

    /// <summary>
    /// Temporary boards show name, days left and rise in the title and hide the expiry text; other
    /// boards show only the expiry, and the arguments are not used. A negative LeftDays is clamped,
    /// so -3 shows 剩余0天.
    /// </summary>
    public void SetRisePriceTbTextAndBrush(string securityName, string rise, string brushKey)
    {
        if (DataBoardType == OptionDataBoardType.Temporary)
        {
            SecurityNameTb.Visibility = Visibility.Visible;
            LeftDaysTb.Visibility = Visibility.Visible;
            RisePercentTb.Visibility = Visibility.Visible;
            ExpireTb.Visibility = Visibility.Collapsed;

            SecurityNameTb.Text = securityName;
            LeftDays = LeftDays < 0 ? 0 : LeftDays;
            LeftDaysTb.Text = $"剩余{LeftDays}天";
            RisePercentTb.Text = rise;
            RisePercentTb.SetResourceReference(TextBlock.ForegroundProperty, brushKey);
        }
        else
        {
            SecurityNameTb.Visibility = Visibility.Collapsed;
            LeftDaysTb.Visibility = Visibility.Collapsed;
            RisePercentTb.Visibility = Visibility.Collapsed;
            ExpireTb.Visibility = Visibility.Visible;
        }
    }

    /// <summary>
    /// Builds the row list from the Keys of securityData and inserts a placeholder at emptyIndex,
    /// or appends it when emptyIndex is past the end. For example 5 options with emptyIndex 2 give
    /// nearest o2 and rows [o0,o1,placeholder,o2,o3,o4]; emptyIndex 7 gives nearest o4 and the
    /// placeholder last. When IsNeedAddEmpty is false, nearest is picked the same way but no row is
    /// added.
    /// </summary>
    public void FillOptionGridData(Dictionary<Security, string> securityData, int emptyIndex)
    {
        _callSecurityData = securityData;
        List<Security> optionList = securityData.Keys.ToList();
        _badSecurityIndex = IsNeedAddEmpty ? emptyIndex : -1;
        if (emptyIndex < optionList.Count)
        {
            _nearestSecurity = optionList[emptyIndex];
            if (IsNeedAddEmpty == true)
            {
                optionList.Insert(emptyIndex, Security.BadSecurity);
            }
        }
        else
        {
            _nearestSecurity = optionList[optionList.Count - 1];
            if (IsNeedAddEmpty == true)
            {
                optionList.Add(Security.BadSecurity);
            }
        }

        // When the candidate is null, bad or unsupported, the search walks backward from
        // emptyIndex-1 and then forward from emptyIndex+1 through the list after insertion,
        // replacing the candidate until it holds a usable security.
        if (Security.IsNullOrBad(_nearestSecurity) || _nearestSecurity.isUnsurpport)
        {
            for (var i = emptyIndex - 1; i >= 0; i--)
            {
                if (Security.IsNullOrBad(_nearestSecurity) || _nearestSecurity.isUnsurpport)
                {
                    _nearestSecurity = optionList[i];
                }
                else
                {
                    break;
                }
            }
        }

        if (Security.IsNullOrBad(_nearestSecurity) || _nearestSecurity.isUnsurpport)
        {
            for (var i = emptyIndex + 1; i < optionList.Count; i++)
            {
                if (Security.IsNullOrBad(_nearestSecurity) || _nearestSecurity.isUnsurpport)
                {
                    _nearestSecurity = optionList[i];
                }
                else
                {
                    break;
                }
            }
        }

        // Height is one RowHeight per row, placeholder included, plus HeadHeight when the header
        // is visible; for 6 rows that is 6 * RowHeight.
        if (GridHeaderIsHide)
        {
            CallOptionGridBorder.Height = OptionChainCtl.RowHeight * optionList.Count;
        }
        else
        {
            CallOptionGridBorder.Height = OptionChainCtl.RowHeight * optionList.Count + OptionChainCtl.HeadHeight;
        }
        // Assigned last so the strategy and serial checks in the AllSecurities setter see the
        // final list, placeholder included.
        AllSecurities = optionList;
    }

    /// <summary>
    /// Stores the price, then reloads the grid. With a placeholder, a reload happens only when
    /// emptyIndex is non-negative and differs from the current index: the old row is removed if its
    /// index is in range and the new one is inserted. For example, a placeholder at 2 in 6 rows
    /// with emptyIndex 4 is removed (5 rows) and inserted at 4. Without a placeholder every call
    /// recolours and reloads.
    /// </summary>
    public void UpdateLastPrice(double lastPrice, int emptyIndex)
    {
        LastPrice = lastPrice;

        if (_allSecurities == null || _allSecurities.Count == 0)
        {
            return;
        }

        if (IsNeedAddEmpty == true)
        {
            if (_badSecurityIndex != emptyIndex && emptyIndex >= 0)
            {
                if (_badSecurityIndex >= 0 && _badSecurityIndex < _allSecurities.Count)
                {
                    _allSecurities.RemoveAt(_badSecurityIndex);
                }
                _badSecurityIndex = emptyIndex;
                if (_badSecurityIndex < _allSecurities.Count)
                {
                    _allSecurities.Insert(_badSecurityIndex, Security.BadSecurity);
                }
                else
                {
                    _allSecurities.Add(Security.BadSecurity);
                }

                // Grid pushes are stopped before the list is replaced, and the moneyness is
                // recomputed with the new LastPrice before the reload.
                if (_callSecurityGrid != null)
                {
                    (_callSecurityGrid as ISecurityGrid).PushStop();
                    SetBackgroundColor(_callSecurityData);
                    (_callSecurityGrid as ISecurityGrid).OutSetLocalSecurities(_allSecurities);
                }
            }
        }
        else
        {
            if (_callSecurityGrid != null)
            {
                (_callSecurityGrid as ISecurityGrid).PushStop();
                SetBackgroundColor(_callSecurityData);
                (_callSecurityGrid as ISecurityGrid).OutSetLocalSecurities(_allSecurities);
            }
        }
    }

    /// <summary>
    /// Compares LastPrice with each option's strike: above the strike is in the money, below is out
    /// of the money, equal is at the money; with LastPrice 3.2, strike 3.0 gives InTheMoney and
    /// strike 3.5 gives OutOfTheMoney. A NaN price marks every option at the money. The map is
    /// cleared first, so Add cannot hit a duplicate key.
    /// </summary>
    public void SetBackgroundColor(Dictionary<Security, string> securityData)
    {
        _securityTypeDic.Clear();
        foreach (var keyValue in securityData)
        {
            // 是否虚值需要涨跌幅计算
            if (!double.IsNaN(LastPrice))
            {
                double exercisePrice = OptionCommon.GetExercisePrice(keyValue.Value, out var isSuccess);
                if (LastPrice > exercisePrice)
                {
                    _securityTypeDic.Add(keyValue.Key, OptionType.InTheMoney);
                }
                else if (LastPrice < exercisePrice)
                {
                    _securityTypeDic.Add(keyValue.Key, OptionType.OutOfTheMoney);
                }
                else
                {
                    _securityTypeDic.Add(keyValue.Key, OptionType.AtTheMoney);
                }
            }
            else
            {
                _securityTypeDic.Add(keyValue.Key, OptionType.AtTheMoney);
            }
        }

        if (_callSecurityGrid != null)
        {
            (_callSecurityGrid as ISecurityOptionInterface).SetSecuritiesType(_securityTypeDic);
        }
    }

    /// <summary>
    /// Scrolls through the scrollbar, while SetHorizontalOffsetValue sets the offset directly; both
    /// cache the value for a grid built later.
    /// </summary>
    public void SetHorizontalScrollBarValue(int value)
    {
        _horizontalScrollValue = value;
        if (_callSecurityGrid != null)
        {
            (_callSecurityGrid as ISecurityGridScrollBar).SetScrollbarValue(value, true);
        }
    }

    public void SetHorizontalOffsetValue(int value)
    {
        _horizontalScrollValue = value;
        var grid = _callSecurityGrid as ISecurityGridScrollBar;
        if (grid != null)
        {
            grid.SetHorizontalOffset(value);
        }
    }

    /// <summary>
    /// Unfolds the grid. Temporary boards hand off to VisibleSecurityGridWithTemporary; otherwise
    /// the up arrow shows only when collapsing is allowed. The first call builds the grid and
    /// applies the cached scroll, moneyness and request flag; every call reloads the rows and
    /// subscribes.
    /// </summary>
    public void VisibleSecurityGrid()
    {
        IsFold = false;
        if (DataBoardType == OptionDataBoardType.Temporary)
        {
            VisibleSecurityGridWithTemporary(true);
            return;
        }
        if (CollapseEnable)
        {
            UpCollapseBtn.Visibility = Visibility.Visible;
        }
        else
        {
            UpCollapseBtn.Visibility = Visibility.Collapsed;
        }

        DownCollapseBtn.Visibility = Visibility.Collapsed;
        CallOptionGridBorder.Visibility = Visibility.Visible;
        if (_callSecurityGrid == null)
        {
            _callSecurityGrid = CreateOptionSecurityGrid();
            CallOptionGridBorder.Child = _callSecurityGrid;
            (_callSecurityGrid as ISecurityGridScrollBar).SetScrollbarValue(_horizontalScrollValue, true);
            (_callSecurityGrid as ISecurityOptionInterface).SetSecuritiesType(_securityTypeDic);
            UpdateShouldRequestWhenInvisible(ShouldRequestWhenInvisible);
        }
        (_callSecurityGrid as ISecurityGrid).OutSetLocalSecurities(_allSecurities);
        Subscribe();
    }

    /// <summary>
    /// Folds the grid: the down arrow shows only when collapsing is allowed, the grid border is
    /// hidden, and both title and grid pushes stop.
    /// </summary>
    public void CollapsedSecurityGrid()
    {
        IsFold = true;
        if (DataBoardType == OptionDataBoardType.Temporary)
        {
            VisibleSecurityGridWithTemporary(false);
            return;
        }
        UpCollapseBtn.Visibility = Visibility.Collapsed;
        if (CollapseEnable)
        {
            DownCollapseBtn.Visibility = Visibility.Visible;
        }
        else
        {
            DownCollapseBtn.Visibility = Visibility.Collapsed;
        }
        CallOptionGridBorder.Visibility = Visibility.Collapsed;
        PushStop();
    }

    /// <summary>
    /// On Temporary boards the grid border stays visible both folded and open, and only the arrows
    /// swap. Pushes stop first, the grid is built if needed and reloaded, a pending latest-price
    /// selection is replayed once, and then it subscribes again.
    /// </summary>
    private void VisibleSecurityGridWithTemporary(bool isOpen)
    {
        PushStop();
        if (isOpen)
        {
            DownCollapseBtn.Visibility = Visibility.Collapsed;
            UpCollapseBtn.Visibility = Visibility.Visible;
        }
        else
        {
            DownCollapseBtn.Visibility = Visibility.Visible;
            UpCollapseBtn.Visibility = Visibility.Collapsed;
        }
        CallOptionGridBorder.Visibility = Visibility.Visible;
        if (_callSecurityGrid == null)
        {
            _callSecurityGrid = CreateOptionSecurityGrid();
            CallOptionGridBorder.Child = _callSecurityGrid;
            (_callSecurityGrid as ISecurityGridScrollBar).SetScrollbarValue(_horizontalScrollValue, true);
            (_callSecurityGrid as ISecurityOptionInterface).SetSecuritiesType(_securityTypeDic);
            UpdateShouldRequestWhenInvisible(ShouldRequestWhenInvisible);
        }
        (_callSecurityGrid as ISecurityGrid).OutSetLocalSecurities(_allSecurities);
        if (_isSelectedLatestPriceSecurity)
        {
            SelectedLatestPriceSecurity();
            _isSelectedLatestPriceSecurity = false;
        }
        Subscribe();
    }

    /// <summary>
    /// Outside DIY mode with rows present, the current selection is kept if it is still in the
    /// list, otherwise the nearest security is selected; without a grid the request is remembered
    /// in _isSelectedLatestPriceSecurity. DIY mode clears the selection instead.
    /// </summary>
    public void SelectedLatestPriceSecurity()
    {
        if (!_isDiy && _allSecurities != null && _allSecurities.Count > 0)
        {
            if (_callSecurityGrid != null)
            {
                if (!Security.IsNullOrBad(SelectedOptionSecurity) && _allSecurities.Contains(SelectedOptionSecurity))
                {
                    (_callSecurityGrid as ISecurityGridSelectionInterface).SetSelectedSecurity(SelectedOptionSecurity);
                }
                else if (!Security.IsNullOrBad(_nearestSecurity))
                {
                    (_callSecurityGrid as ISecurityGridSelectionInterface).SetSelectedSecurity(_nearestSecurity);
                }
            }
            else
            {
                // 未创表格时切换最新价
                _isSelectedLatestPriceSecurity = true;
            }
        }

        if (_isDiy)
        {
            if (_callSecurityGrid != null)
            {
                (_callSecurityGrid as ISecurityGridSelectionInterface).ClearSelection();
            }
        }
    }

    /// <summary>
    /// Also makes the grid widget visible again before passing the new header fields.
    /// </summary>
    public void SetGridColumnHeader(List<Field> headerFields, bool isUpdate = true)
    {
        if (_callSecurityGrid != null)
        {
            _callSecurityGrid.Visibility = Visibility.Visible;
            (_callSecurityGrid as ISecurityGridViewInterface).SetGridColumnHeader(headerFields, false, isUpdate);
        }
    }

    /// <summary>
    /// Does nothing while the control is hidden or before the grid exists.
    /// </summary>
    public void ClearSelection()
    {
        if (IsVisible && _callSecurityGrid != null)
        {
            (_callSecurityGrid as ISecurityGridSelectionInterface).ClearSelection();
        }
    }

    /// <summary>
    /// Stops the title subscription on the underlying and then the grid's own pushes.
    /// </summary>
    public void PushStop()
    {
        StopTitlePushJobs();
        if (_callSecurityGrid != null)
        {
            (_callSecurityGrid as ISecurityGrid).PushStop();
        }
    }

    /// <summary>
    /// Stops this control's own push jobs, leaving the grid's subscription alone.
    /// </summary>
    private void StopTitlePushJobs()
    {
        // The handler is detached before stopping, so a push that arrives late no longer reaches
        // DoSubScribeReply.
        foreach (var pushJob in _pushJobs)
        {
            pushJob.Pushed -= DoSubScribeReply;
        }
        _pushJobs.Stop();
        _pushJobs.Clear();
    }

    private List<DataPushJob> _pushJobs = new List<DataPushJob>();
    /// <summary>
    /// Subscribes the title to the underlying only while visible. Visibility is checked again after
    /// the await, so a control hidden during the wait stops the job it just got; callers that do
    /// not await it get the same result.
    /// </summary>
    public async Task Subscribe()
    {
        if (IsVisible)
        {
            PushStop();
            var pushJob = await DataCenterWrap.SubscribeRealtimeV2(FutureSecurity, _subScribeFields);
            // A job added by another call during the wait is stopped so only this one stays.
            StopTitlePushJobs();
            pushJob.Pushed += DoSubScribeReply;
            _pushJobs.Add(pushJob);
            if (!IsVisible)
            {
                PushStop();
            }
        }
    }

    private void DoSubScribeReply(DataPushJob pushJob, DataResponse rspV2)
    {
        // Pushes that carry no change for the underlying are ignored.
        if (!(rspV2 as DataResponseV2).AsPushChanged().ContainsKey(FutureSecurity)) return;
        var pushData = new GenericSubscribePushData(rspV2 as DataResponseV2, _subScribeFields);
        var dic = pushData.find_data_by_security(FutureSecurity);
        double lastPrice = double.NaN;
        string percentagetext = string.Empty, priceBrush = string.Empty, secStatus = string.Empty, unserpuortInfo = string.Empty;
        bool isSuccess = OptionCommon.GetSecurityPriceInfo(FutureSecurity, dic, double.MinValue, ref lastPrice, ref unserpuortInfo, ref secStatus, ref percentagetext, ref priceBrush);

        // The title is updated only when the push holds a security name and the price parse
        // succeeds; LastPrice is set directly, while the text change goes through the application
        // dispatcher.
        if (dic.TryGetValue(QuoteFields.security_name, out var secName) && isSuccess)
        {
            LastPrice = lastPrice;
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                SetRisePriceTbTextAndBrush(secName.ToString(), percentagetext, priceBrush);
            });
        }
    }

    /// <summary>
    /// Stops all pushes, disposes the grid if one was built, and removes the config listener added
    /// in the constructor.
    /// </summary>
    public void Dispose()
    {
        PushStop();
        _callSecurityGrid?.Dispose();
        Jalsavan.Sdk.AppService.ConfigAccessor.Unsubscribe<Weldalio.Sdk.ChartShowConfig, int>(s => s.RiseAndFallMode, RiseTypeChangedAsync);
    }
    /// <summary>
    /// Stores the flag for a grid created later and updates the live grid config when the grid and
    /// its config exist.
    /// </summary>
    public void UpdateShouldRequestWhenInvisible(bool value)
    {
        ShouldRequestWhenInvisible = value;
        var iw = _callSecurityGrid as IPaintGridBusinessConfig;
        if (iw != null && iw.CurrentSecurityGridConfig != null)
        {
            iw.CurrentSecurityGridConfig.ShouldRequestWhenInvisible = value;
        }
    }
    /// <summary>
    /// Temporary boards choose the event from IsFold; other boards choose it from whether the grid
    /// border is visible right now. In both cases the event only asks the host to fold or open the
    /// grid.
    /// </summary>
    private void Collapse_MouseUp(object sender, MouseButtonEventArgs e)
    {
        if (DataBoardType == OptionDataBoardType.Temporary)
        {
            if (IsFold)
            {
                VisibleSecurityGridEvent?.Invoke(BtnKey, FutureSecurity, IsSerialOption);
            }
            else
            {
                CollapsedSecurityGridEvent?.Invoke(BtnKey, FutureSecurity, IsSerialOption);
            }
            return;
        }

        if (CallOptionGridBorder.IsVisible)
        {
            CollapsedSecurityGridEvent?.Invoke(BtnKey, FutureSecurity, IsSerialOption);
        }
        else
        {
            VisibleSecurityGridEvent?.Invoke(BtnKey, FutureSecurity, IsSerialOption);
        }
    }
}

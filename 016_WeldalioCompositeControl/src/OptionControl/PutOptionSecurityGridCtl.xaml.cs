/*
 * Shows one put-side option chain grid under a title bar that holds collapse buttons and expiry
 * text, and creates the grid widget only when it is first displayed. A caller first fills the
 * control with FillOptionGridData, passing securities keyed to exercise-price text and a
 * placeholder index. It then shows the control with VisibleSecurityGrid, which pushes the prepared
 * row list into the grid. UpdateLastPrice later moves the placeholder row and reclassifies rows
 * against the new price. The row list, type map, scroll position and request flag are kept in
 * fields so they can be applied when the grid is created. Collapse clicks, selection changes and
 * code messages are passed out as events.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.OptionStrategy;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.DataModel.Business;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// PutOptionSecurityGridCtl.xaml 的交互逻辑
    /// </summary>
    public partial class PutOptionSecurityGridCtl : UserControl
    {
        /// <summary>
        /// 期权列表
        /// </summary>
        private Widget _putSecurityGrid = null;

        /// <summary>
        /// 临时面板还是数据面板标记
        /// </summary>
        private bool _isDiy = false;

        /// <summary>
        /// 期权对应的期货
        /// </summary>
        private Security _nearestSecurity = null;

        /// <summary>
        /// 表格横向滚动条位置
        /// </summary>
        private int _horizontalScrollValue = 0;

        /// <summary>
        /// 期权列表
        /// </summary>
        private List<Security> _allSecurities = null;

        /// <summary>
        /// 是否启动组合合约合约交易功能
        /// </summary>
        private bool _isOptionStartegyGroupEnable = false;

        /// <summary>
        /// Set from the constructor's isSecurityTrade argument and handed to the grid only when the
        /// grid is created for a Day board.
        /// </summary>
        private bool _isGridSecurityTradeEnable;

        /// <summary>
        /// 标题栏各列缓存数据
        /// </summary>
        private List<RelatedQuotationDefinition> _headerCacheList = null;

        /// <summary>
        /// 表头是否隐藏
        /// </summary>
        private bool _gridHeaderIsHide = false;

        /// <summary>
        /// 是否允许折叠
        /// </summary>
        private bool _collapseEnable = false;

        /// <summary>
        /// 看涨期权还是看涨期权
        /// </summary>
        private OptionKindType _optionKindType = default;

        /// <summary>
        /// 期权对应期货最新价格
        /// </summary>
        private double _lastPrice = 0;

        /// <summary>
        /// Raised by Collapse_MouseUp with BtnKey, FutureSecurity and IsSerialOption. The control
        /// does not change its own visibility on that click, so showing the grid is left to whoever
        /// handles the event.
        /// </summary>
        public event Action<string, Security, bool> VisibleSecurityGridEvent;

        /// <summary>
        /// Counterpart of VisibleSecurityGridEvent, raised when the click asks for the grid to be
        /// hidden.
        /// </summary>
        public event Action<string, Security, bool> CollapsedSecurityGridEvent;

        /// <summary>
        /// Raised only after SelectedOptionSecurity has been updated to a new, good first selection
        /// from the grid.
        /// </summary>
        public event EventHandler SecuritySelectionChangedEvent;

        /// <summary>
        /// Carries the grid's SendProcessMessage onward, but only for good securities.
        /// </summary>
        public event SendSecurityInfoMessage PutOptionSendProcessMessage;

        /// <summary>
        /// 不可见时继续轮询
        /// </summary>
        public bool ShouldRequestWhenInvisible { get; set; } = false;

        /// <summary>
        /// 标题栏各列缓存数据
        /// </summary>
        public List<RelatedQuotationDefinition> HeaderCacheList
        {
            get => _headerCacheList;
            set
            {
                // Only read when the grid is created, so assigning it afterwards does not change
                // the columns of an existing grid.
                _headerCacheList = value;
            }
        }

        /// <summary>
        /// 表头是否隐藏
        /// </summary>
        public bool GridHeaderIsHide
        {
            get => _gridHeaderIsHide;
            set
            {
                _gridHeaderIsHide = value;
                // A hidden header gives the title border a bottom edge of 1. A shown header gives
                // it a bottom edge of 0 and switches collapsing off, which also hides both
                // collapse buttons.
                if (value)
                {
                    TitleBorder.BorderThickness = new Thickness(0, 0, 1, 1);
                }
                else
                {
                    TitleBorder.BorderThickness = new Thickness(0, 0, 1, 0);
                    CollapseEnable = false;
                }

                // When no grid exists yet, CreateOptionSecurityGrid picks the value up instead.
                // The constructor sets this property before any grid exists.
                if (_putSecurityGrid != null)
                {
                    (_putSecurityGrid as ISecurityGridViewInterface).GridHeaderIsHide = value;
                }
            }
        }

        /// <summary>
        /// 组合策略功能开关
        /// </summary>
        public bool IsOptionStrategyGroupEnable
        {
            get
            {
                return _isOptionStartegyGroupEnable;
            }
            set
            {
                // The flag is stored even without a grid, but CreateOptionSecurityGrid applies it
                // only to Day boards.
                _isOptionStartegyGroupEnable = value;
                if (_putSecurityGrid != null)
                {
                    (_putSecurityGrid as IOptionStrategyGroupable).IsOptionStrategyGroupEnable = value;
                    // Turning the feature on rebuilds the strategy dictionary from the current
                    // _allSecurities. Turning it off leaves the grid's previous dictionary in
                    // place.
                    if (value)
                    {
                        (_putSecurityGrid as IOptionStrategyGroupable).SecurityGroupDic = GetOptionStrategySecuritiesDic();
                    }
                }
            }
        }

        /// <summary>
        /// 是否允许折叠
        /// </summary>
        public bool CollapseEnable
        {
            get
            {
                return _collapseEnable;
            }
            set
            {
                _collapseEnable = value;
                // Enabling only re-enables the title border. The buttons stay as they are until
                // OptionKind, VisibleSecurityGrid or CollapsedSecurityGrid sets them.
                if (value)
                {
                    TitleBorder.IsEnabled = true;
                }
                else
                {
                    // Disabling hides both buttons and disables the title border.
                    UpCollapseBtn.Visibility = Visibility.Collapsed;
                    DownCollapseBtn.Visibility = Visibility.Collapsed;
                    TitleBorder.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// 看涨期权还是看涨期权
        /// </summary>
        public OptionKindType OptionKind
        {
            get
            {
                return _optionKindType;
            }
            set
            {
                _optionKindType = value;
                // Only the Put kind shows the expiry text. When collapsing is allowed, it also
                // shows one collapse button: Up while the grid border is visible, Down while it is
                // collapsed.
                if (value == OptionKindType.Put)
                {
                    ExpireTb.Visibility = Visibility.Visible;
                    PutTextTb.HorizontalAlignment = HorizontalAlignment.Center;
                    if (CollapseEnable)
                    {
                        if (PutOptionGridBorder.Visibility == Visibility.Visible)
                        {
                            UpCollapseBtn.Visibility = Visibility.Visible;
                            DownCollapseBtn.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            UpCollapseBtn.Visibility = Visibility.Collapsed;
                            DownCollapseBtn.Visibility = Visibility.Visible;
                        }
                    }
                }
                else
                {
                    // Any other kind left-aligns the title text and hides the expiry text and both
                    // buttons.
                    PutTextTb.HorizontalAlignment = HorizontalAlignment.Left;
                    UpCollapseBtn.Visibility = Visibility.Collapsed;
                    DownCollapseBtn.Visibility = Visibility.Collapsed;
                    ExpireTb.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 期权对应期货最新价格
        /// </summary>
        public double LastPrice
        {
            get => _lastPrice;
            set
            {
                // Only forwards the price to the grid. Row classification is redone by
                // UpdateLastPrice through SetBackgroundColor.
                _lastPrice = value;
                if (_putSecurityGrid != null)
                {
                    (_putSecurityGrid as ISecurityOptionInterface).LatestPrice = value;
                }
            }
        }

        /// <summary>
        /// 期权对应的期货合约
        /// </summary>
        public Security FutureSecurity { get; set; }

        /// <summary>
        /// 当前选中的Option
        /// </summary>
        public Security SelectedOptionSecurity { get; set; }

        public int LeftDays { get; set; }

        public string BtnKey { get; set; }

        /// <summary>
        /// Assigned only in the constructor and passed back in both collapse events.
        /// </summary>
        public bool IsSerialOption { get; private set; }

        /// <summary>
        /// When the grid is created, Day boards get the bid/ask click component plus the trading
        /// and strategy settings. Temporary boards bypass the collapse buttons and placeholder
        /// rules.
        /// </summary>
        public OptionDataBoardType DataBoardType { get; set; } = OptionDataBoardType.Day;

        public bool IsFold { get; set; } = false;

        /// <summary>
        /// True for every non-Temporary board, and for a Temporary board that is not folded. For
        /// example, Temporary with IsFold true gives false, so no placeholder row is added.
        /// </summary>
        public bool IsNeedAddEmpty => DataBoardType != OptionDataBoardType.Temporary || !IsFold;

        public bool SortOrderAscending { get; set; } = true;

        /// <summary>
        /// Read only when a Day grid is created, so it must be set before the first
        /// VisibleSecurityGrid call to reach the bid/ask component.
        /// </summary>
        public OptionTradeSecurityCtlManager OptionTradeCtlManager { get; set; }

        /// <summary>
        /// 获取表格的引用
        /// </summary>
        public Widget SecurityGrid => _putSecurityGrid;

        /// <summary>
        /// 期权数据
        /// key：期权 value：行权价
        /// </summary>
        private Dictionary<Security, string> _putSecurityData = new Dictionary<Security, string>();

        /// <summary>
        /// Position of the placeholder row inside _allSecurities, or -1 when no placeholder is
        /// used.
        /// </summary>
        private int _badSecurityIndex = -1;

        /// <summary>
        /// 期权类型字典
        /// </summary>
        private Dictionary<Security, OptionType> _securityTypeDic = new Dictionary<Security, OptionType>();

        /// <summary>
        /// InitializeComponent has to run before GridHeaderIsHide is set, because that setter
        /// writes to TitleBorder. The strategy flag is written straight to its field, so no grid
        /// work or dictionary build happens here. Both the strategy flag and the trade flag come
        /// from isSecurityTrade.
        /// </summary>
        public PutOptionSecurityGridCtl(Security futureSecurity, string btnKey, bool isSerialOption, int leftDays, bool isGridHeaderHide, bool isSecurityTrade, bool isDiy)
        {
            this.FutureSecurity = futureSecurity;
            this.BtnKey = btnKey;
            this.LeftDays = leftDays;
            InitializeComponent();
            GridHeaderIsHide = isGridHeaderHide;
            IsSerialOption = isSerialOption;
            _isDiy = isDiy;
            _isOptionStartegyGroupEnable = isSecurityTrade;
            _isGridSecurityTradeEnable = isSecurityTrade;
        }

        /// <summary>
        /// 获取期权旗下的期权组合。
        /// </summary>
        /// <returns>
        /// 期权组合字典：期权合约对应其期权组合。
        /// </returns>
        private Dictionary<Security, List<Security>> GetOptionStrategySecuritiesDic()
        {
            Dictionary<Security, List<Security>> dic = new Dictionary<Security, List<Security>>();
            // Returns an empty dictionary, not null, when no rows have been filled yet.
            if (_allSecurities == null || _allSecurities.Count == 0)
            {
                return dic;
            }
            // Every row is looked up, placeholder rows included. A repeated security keeps only
            // its last lookup.
            foreach (var item in _allSecurities)
            {
                var optionStrategySecurities = OptionStrategySecurityHelper.GetOptionStrategySecurities(item);
                dic[item] = optionStrategySecurities;
            }
            return dic;
        }

        /// <summary>
        /// 创建期权合约列表
        /// </summary>
        /// <returns></returns>
        private Widget CreateOptionSecurityGrid()
        {
            // The link component is always added and carries the Diy flag. The bid/ask component
            // is added only for Day boards; it routes clicks on the first bid and ask price
            // columns through OptionTradeCtlManager.
            var config = new GoToQuatationPageParam();
            config.IsDiyWidget = _isDiy;
            var componentParams = new Dictionary<PaintGridComponentType, GridComponentBaseParams>();
            componentParams.Add(PaintGridComponentType.LinkType, config);
            if (this.DataBoardType == OptionDataBoardType.Day)
            {
                var bidAskModel = new BidAskColumnClickStrategyParam()
                {
                    SupportFieldList = new HashSet<Field>() { QuoteFields.bid_price_1, QuoteFields.ask_price_1 },
                    CtlManager = OptionTradeCtlManager
                };
                componentParams.Add(PaintGridComponentType.BidAskType, bidAskModel);
            }
            // Uses the local securities block, so rows come from OutSetLocalSecurities rather than
            // from a requested list. ShouldRequestWhenInvisible is copied in at creation time.
            var model = new SecurityGridModel()
            {
                ReqBlock = Blocks.local_securities,
                BoardType = board_type.option_chain_titled,
                SortField = QuoteFields.zero,
                SortOrder = SortOrder.DESC,
                GridDisplayName = "期权",
                DefaultFrozenColumnCount = 0,
                CustomComponentParams = componentParams,
                CurrentPaintGridType = PaintGridType.SingleLink,
                IsFromMultipleGridPage = true,
                ShouldRequestWhenInvisible = ShouldRequestWhenInvisible
            };
            Widget securityGrid = SecurityGridHelper.CreateSecurityGridByType(model);
            // From here the grid is fixed in layout. Its group follows header visibility, and it
            // has no column resizing or dragging, no scrollbars, no left/right hot keys and no
            // automatic first selection. Its row height is OptionChainCtl.RowHeight, the same
            // figure FillOptionGridData uses to size the border.
            if (GridHeaderIsHide)
            {
                securityGrid.CastGroup = WidgetGroups.InLayout;
            }
            else
            {
                securityGrid.CastGroup = WidgetGroups.NoGroup;
            }
            (securityGrid as ISecurityGridViewInterface).GridHeaderIsHide = GridHeaderIsHide;
            (securityGrid as ISecurityGridViewInterface).ColumnWidthChangeable = false;
            (securityGrid as ISecurityGridViewInterface).ColumnDraggable = false;
            (securityGrid as ISecurityGridViewInterface).RowHeight = OptionChainCtl.RowHeight;
            (securityGrid as ISecurityGridScrollBar).VerticalScrollbarIsVisible = false;
            (securityGrid as ISecurityGridScrollBar).HorizontalScrollbarIsVisible = false;
            (securityGrid as ISecurityGridScrollBar).IsLeftRightHotKeyEnable = false;
            (securityGrid as ISecurityGridSelectionInterface).AutoSelectedFirstSecurity = false;
            (securityGrid as ISecurityGridSelectionInterface).SecuritySelectionChanged += PutOptionSecurityGridCtl_SecuritySelectionChanged;
            (securityGrid as IChangeCodeNotify).SendProcessMessage += PutOptionSecurityGridCtl_SendProcessMessage;
            (securityGrid as ISecurityOptionInterface).LatestPrice = _lastPrice;
            // Cached header definitions, when set, are passed along with the board type; otherwise
            // the board type is set without them.
            if (_headerCacheList != null)
            {
                (securityGrid as IBoardTypeSettable).SetBoardType(board_type.option_chain_titled, _headerCacheList);
            }
            else
            {
                (securityGrid as IBoardTypeSettable).SetBoardType(board_type.option_chain_titled);
            }
            // Trading and strategy grouping are set only for Day boards.
            if (this.DataBoardType == OptionDataBoardType.Day)
            {
                (securityGrid as ISecurityOptionInterface).IsGridSecurityTradeEnable = _isGridSecurityTradeEnable;
                (securityGrid as IOptionStrategyGroupable).IsOptionStrategyGroupEnable = _isOptionStartegyGroupEnable;
                (securityGrid as IOptionStrategyGroupable).SecurityGroupDic = GetOptionStrategySecuritiesDic();
            }
            return securityGrid;
        }

        /// <summary>
        /// 设置到期时间文本
        /// </summary>
        /// <param name="expireText"></param>
        public void SetExpireText(string expireText)
        {
            ExpireTb.Text = expireText;
        }

        /// <summary>
        /// 设置期权数据
        /// </summary>
        /// <param name="securityData"></param>
        /// <param name="emptyIndex"></param>
        public void FillOptionGridData(Dictionary<Security, string> securityData, int emptyIndex)
        {
            // Keeps the dictionary for later reclassification; row order follows the dictionary's
            // key order. Expects at least one security and a non-negative emptyIndex, because both
            // branches index into the list.
            _putSecurityData = securityData;
            List<Security> securityList = securityData.Keys.ToList();
            _badSecurityIndex = IsNeedAddEmpty ? emptyIndex : -1;
            // Example with rows A B C D E and emptyIndex 2: C becomes the nearest candidate and,
            // with a placeholder, the list becomes A B placeholder C D E. With emptyIndex 5 or
            // more, E is the candidate and the placeholder is appended.
            if (emptyIndex < securityList.Count)
            {
                _nearestSecurity = securityList[emptyIndex];
                if (IsNeedAddEmpty)
                {
                    securityList.Insert(emptyIndex, Security.BadSecurity);
                }
            }
            else
            {
                _nearestSecurity = securityList[securityList.Count - 1];
                if (IsNeedAddEmpty)
                {
                    securityList.Add(Security.BadSecurity);
                }
            }

            // If the candidate is bad or unsupported, the search walks back from emptyIndex-1
            // toward 0; those indices are unchanged by the insertion. In the example, an
            // unsupported C is replaced by B, then by A if needed.
            for (int i = emptyIndex - 1; i >= 0 && (Security.IsNullOrBad(_nearestSecurity) || _nearestSecurity.isUnsurpport == true); i--)
            {
                _nearestSecurity = securityList[i];
            }
            if (Security.IsNullOrBad(_nearestSecurity) || _nearestSecurity.isUnsurpport)
            {
                // Only if nothing earlier qualified, the search walks forward from emptyIndex+1,
                // which after an insertion holds the original candidate. In the example that is C
                // again, then D. If nothing qualifies, the last row looked at is kept.
                for (int i = emptyIndex + 1; i < securityList.Count && (Security.IsNullOrBad(_nearestSecurity) || _nearestSecurity.isUnsurpport == true); i++)
                {
                    _nearestSecurity = securityList[i];
                }
            }

            // The height counts the placeholder row too. For example, six rows give 6 × RowHeight,
            // plus HeadHeight when the header is shown.
            if (GridHeaderIsHide)
            {
                PutOptionGridBorder.Height = OptionChainCtl.RowHeight * securityList.Count;
            }
            else
            {
                PutOptionGridBorder.Height = OptionChainCtl.HeadHeight + OptionChainCtl.RowHeight * securityList.Count;
            }
            // _allSecurities holds the list built here, and UpdateLastPrice edits that same list
            // in place.
            _allSecurities = securityList;
            // Goes through the property, so an existing grid gets the flag, and a fresh strategy
            // dictionary whenever any row belongs to the OptionStrategy market.
            IsOptionStrategyGroupEnable = _allSecurities.Where(sec => sec.Market == Markets.OptionStrategy).Any();
        }

        /// <summary>
        /// 更新当前最新价对应的虚值实键，带空实键
        /// </summary>
        /// <param name="lastPrice"></param>
        /// <param name="emptyIndex"></param>
        public void UpdateLastPrice(double lastPrice, int emptyIndex)
        {
            // LastPrice is set first so SetBackgroundColor below classifies rows against the new
            // price. Nothing else happens until FillOptionGridData has supplied data.
            LastPrice = lastPrice;
            if (_putSecurityData == null || _putSecurityData.Count == 0)
            {
                return;
            }
            if (IsNeedAddEmpty)
            {
                //判断是否空值索引为变化了
                if (_badSecurityIndex != emptyIndex && emptyIndex >= 0)
                {
                    // With a placeholder, rows are moved and re-pushed only when the index changed
                    // and is not negative. An unchanged index leaves the grid, including its
                    // classification, as it was. Example: moving from 2 to 4 on A B placeholder C
                    // D E gives A B C D E after removal, then A B C D placeholder E after
                    // insertion.
                    if (_badSecurityIndex >= 0 && _badSecurityIndex < _allSecurities.Count)
                    {
                        _allSecurities.RemoveAt(_badSecurityIndex);
                    }
                    _badSecurityIndex = emptyIndex;
                    // An index past the end appends the placeholder instead of inserting it.
                    if (_badSecurityIndex < _allSecurities.Count)
                    {
                        _allSecurities.Insert(_badSecurityIndex, Security.BadSecurity);
                    }
                    else
                    {
                        _allSecurities.Add(Security.BadSecurity);
                    }
                    // Pushing is paused, the types are sent, then the edited list is pushed, so
                    // the grid receives the classification before the rows. Without a grid, the
                    // change waits for VisibleSecurityGrid.
                    if (_putSecurityGrid != null)
                    {
                        (_putSecurityGrid as ISecurityGrid).PushStop();
                        SetBackgroundColor(_putSecurityData);
                        (_putSecurityGrid as ISecurityGrid).OutSetLocalSecurities(_allSecurities);
                    }
                }
            }
            else
            {
                // Without a placeholder, every price update reclassifies and re-pushes the rows.
                if (_putSecurityGrid != null)
                {
                    (_putSecurityGrid as ISecurityGrid).PushStop();
                    SetBackgroundColor(_putSecurityData);
                    (_putSecurityGrid as ISecurityGrid).OutSetLocalSecurities(_allSecurities);
                }
            }
        }

        /// <summary>
        /// 根据ATM设置不同的底色
        /// </summary>
        /// <param name="exerciseList"></param>
        public void SetBackgroundColor(Dictionary<Security, string> exerciseList)
        {
            // Rebuilds the type map from scratch for the given securities only, so a placeholder
            // row gets no entry. For a put, a price below the strike gives PutInside, above gives
            // PutOut and equal gives PutAt. For example, LastPrice 3500 against a strike of 3600
            // gives PutInside.
            this._securityTypeDic.Clear();
            foreach (KeyValuePair<Security, string> kv in exerciseList)
            {
                double exercisePrice;

                // The strike comes from parsing the value text. If the strike is NaN, every
                // comparison below is false and the row lands in PutAt.
                exercisePrice = OptionCommon.GetExercisePrice(kv.Value, out _);
                if (!double.IsNaN(LastPrice))
                {
                    if (LastPrice < exercisePrice)
                    {
                        this._securityTypeDic.Add(kv.Key, OptionType.PutInside);
                    }
                    else if (LastPrice > exercisePrice)
                    {
                        this._securityTypeDic.Add(kv.Key, OptionType.PutOut);
                    }
                    else
                    {
                        this._securityTypeDic.Add(kv.Key, OptionType.PutAt);
                    }
                }
                else
                {
                    // A NaN last price marks every row PutAt.
                    this._securityTypeDic.Add(kv.Key, OptionType.PutAt);
                }
            }
            // Without a grid, the map is kept and applied when the grid is created.
            if (_putSecurityGrid != null)
            {
                (_putSecurityGrid as ISecurityOptionInterface).SetSecuritiesType(this._securityTypeDic);
            }
        }

        /// <summary>
        /// 设置水平滚动条的数值
        /// </summary>
        /// <param name="value"></param>
        public void SetHorizontalScrollBarValue(int value)
        {
            // The value is stored in both scroll setters so a grid created later starts at the
            // same position.
            _horizontalScrollValue = value;
            if (_putSecurityGrid != null)
            {
                (_putSecurityGrid as ISecurityGridScrollBar).SetScrollbarValue(value, true);
            }
        }

        /// <summary>
        /// 设置水平滚动条的位置
        /// </summary>
        /// <param name="value"></param>
        public void SetHorizontalOffsetValue(int value)
        {
            _horizontalScrollValue = value;
            var scroll = _putSecurityGrid as ISecurityGridScrollBar;
            if (scroll != null)
            {
                scroll.SetHorizontalOffset(value);
            }
        }

        /// <summary>
        /// 展开期权表格
        /// </summary>
        public void VisibleSecurityGrid()
        {
            // Temporary boards take their own path, which shows no collapse buttons.
            if (DataBoardType == OptionDataBoardType.Temporary)
            {
                VisibleSecurityGridWithTemporary();
                return;
            }
            PutOptionGridBorder.Visibility = Visibility.Visible;
            // For a Put with collapsing allowed, Up is shown. For a Put without it, the buttons
            // are left as they are. Other kinds hide both.
            if (OptionKind == OptionKindType.Put)
            {
                if (CollapseEnable)
                {
                    UpCollapseBtn.Visibility = Visibility.Visible;
                    DownCollapseBtn.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                UpCollapseBtn.Visibility = Visibility.Collapsed;
                DownCollapseBtn.Visibility = Visibility.Collapsed;
            }
            // The grid is built on the first show only, then given the cached scroll position and
            // type map. The request flag is applied afterwards, since the grid's config exists
            // only once the grid does. Every call then pushes _allSecurities again, so
            // FillOptionGridData is expected to have run first.
            if (_putSecurityGrid == null)
            {
                _putSecurityGrid = CreateOptionSecurityGrid();
                PutOptionGridBorder.Child = _putSecurityGrid;
                (_putSecurityGrid as ISecurityGridScrollBar).SetScrollbarValue(_horizontalScrollValue, true);
                (_putSecurityGrid as ISecurityOptionInterface).SetSecuritiesType(this._securityTypeDic);
                UpdateShouldRequestWhenInvisible(ShouldRequestWhenInvisible);
            }
            (_putSecurityGrid as ISecurityGrid).OutSetLocalSecurities(_allSecurities);
        }

        /// <summary>
        /// 收起期权表格
        /// </summary>
        public void CollapsedSecurityGrid()
        {
            // On a Temporary board this shows the grid instead of hiding it.
            if (DataBoardType == OptionDataBoardType.Temporary)
            {
                VisibleSecurityGridWithTemporary();
                return;
            }
            // Hiding only collapses the border; the grid keeps existing, and PushStop is not
            // called here.
            PutOptionGridBorder.Visibility = Visibility.Collapsed;
            if (OptionKind == OptionKindType.Put)
            {
                if (CollapseEnable)
                {
                    UpCollapseBtn.Visibility = Visibility.Collapsed;
                    DownCollapseBtn.Visibility = Visibility.Visible;
                }
            }
            else
            {
                UpCollapseBtn.Visibility = Visibility.Collapsed;
                DownCollapseBtn.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// 临时面板显示内容
        /// </summary>
        private void VisibleSecurityGridWithTemporary()
        {
            // Temporary boards show no collapse buttons. Otherwise this matches the grid creation
            // in VisibleSecurityGrid.
            UpCollapseBtn.Visibility = Visibility.Collapsed;
            DownCollapseBtn.Visibility = Visibility.Collapsed;
            PutOptionGridBorder.Visibility = Visibility.Visible;
            if (_putSecurityGrid == null)
            {
                _putSecurityGrid = CreateOptionSecurityGrid();
                PutOptionGridBorder.Child = _putSecurityGrid;
                (_putSecurityGrid as ISecurityGridScrollBar).SetScrollbarValue(_horizontalScrollValue, true);
                (_putSecurityGrid as ISecurityOptionInterface).SetSecuritiesType(this._securityTypeDic);
                UpdateShouldRequestWhenInvisible(ShouldRequestWhenInvisible);
            }
            (_putSecurityGrid as ISecurityGrid).OutSetLocalSecurities(_allSecurities);
        }

        /// <summary>
        /// 选中最新一个价格
        /// </summary>
        public void SelectedLatestPriceSecurity()
        {
            // Outside Diy mode, a previous selection that is still in the list is restored.
            // Otherwise the nearest supported row chosen by FillOptionGridData is selected.
            // Nothing happens before the grid exists or when there are no rows.
            if (!_isDiy && _allSecurities != null && _allSecurities.Count > 0 && _putSecurityGrid != null)
            {
                if (Security.IsNullOrBad(SelectedOptionSecurity) == false
                    && _allSecurities.Contains(SelectedOptionSecurity))
                {
                    (_putSecurityGrid as ISecurityGridSelectionInterface).SetSelectedSecurity
                        (SelectedOptionSecurity);
                }
                else if (Security.IsNullOrBad(_nearestSecurity) == false)
                {
                    (_putSecurityGrid as ISecurityGridSelectionInterface).SetSelectedSecurity(_nearestSecurity);
                }
            }

            // Diy mode clears any selection instead.
            if (_isDiy && _putSecurityGrid != null)
            {
                (_putSecurityGrid as ISecurityGridSelectionInterface).ClearSelection();
            }
        }

        /// <summary>
        /// 设置期权的列头
        /// </summary>
        public void SetGridColumnHeader(List<Field> headerFields, bool isUpdate = true)
        {
            if (_putSecurityGrid != null)
            {
                // Resetting the remembered selection makes the next SelectedLatestPriceSecurity
                // fall back to the nearest row. It also lets the selection handler treat any good
                // pick as new. With no grid, neither the header nor this value changes.
                SelectedOptionSecurity = Security.BadSecurity;
                (_putSecurityGrid as ISecurityGridViewInterface).SetGridColumnHeader(headerFields, false, isUpdate);
            }
        }

        /// <summary>
        /// 获取证券-字段值列表
        /// </summary>
        /// <param name="securityList"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public Dictionary<Security, object> GetSecurityFieldValueDic(List<Security> securityList, QuoteField field)
        {
            // Securities whose value is not cached are left out, so the result can be shorter than
            // the input.
            Dictionary<Security, object> dic = new Dictionary<Security, object>();
            foreach (var item in securityList)
            {
                object requestValue = GetSecurityFieldValue(item, field);
                if (requestValue != null)
                {
                    dic[item] = requestValue;
                }
            }
            return dic;
        }
        /// <summary>
        /// 获取证券field缓存值
        /// </summary>
        /// <param name="security"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public object GetSecurityFieldValue(Security security, QuoteField field)
        {
            // Returns null when the grid is missing, does not expose the cache, or has no entry
            // for that security or field.
            Dictionary<Security, Dictionary<Weldalio.Core.Field, object>> cache =
                (_putSecurityGrid as ISecurityDataCacheGettable)?.SecurityFieldDataCache;
            if (cache != null
                && cache.TryGetValue(security, out var dic)
                && dic.TryGetValue(field, out object value))
            {
                return value;
            }
            return null;
        }

        public void ClearSelection()
        {
            if (_putSecurityGrid != null)
            {
                ((_putSecurityGrid as ISecurityGridSelectionInterface)).ClearSelection();
            }
        }

        /// <summary>
        /// 通讯停止
        /// </summary>
        public void PushStop()
        {
            if (this._putSecurityGrid != null)
            {
                ((_putSecurityGrid as ISecurityGrid)).PushStop();
            }
        }

        /// <summary>
        /// Stops pushing before disposing the grid widget.
        /// </summary>
        public void Dispose()
        {
            PushStop();
            if (this._putSecurityGrid != null)
            {
                (_putSecurityGrid as Widget).Dispose();
            }
        }

        private void PutOptionSecurityGridCtl_SecuritySelectionChanged(object sender, EventArgs e)
        {
            // Only the first selected security counts. Bad securities, such as the placeholder
            // row, and a repeat of the current selection are ignored. SelectedOptionSecurity is
            // updated before the event so handlers read the new value.
            var grid = _putSecurityGrid as ISecurityGridSelectionInterface;
            if (grid != null)
            {
                if (grid.SelectedSecurities?.Count > 0 && Security.IsGood(grid.SelectedSecurities[0])
                    && grid.SelectedSecurities[0] != SelectedOptionSecurity)
                {
                    SelectedOptionSecurity = grid.SelectedSecurities[0];
                    SecuritySelectionChangedEvent?.Invoke(this, e);
                }
            }
        }

        private void PutOptionSecurityGridCtl_SendProcessMessage(Security security, KeyboardElfResultCastArgs _args = null)
        {
            if (Security.IsGood(security))
            {
                PutOptionSendProcessMessage?.Invoke(security, _args);
            }
        }

        /// <summary>
        /// 折叠按钮触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Collapse_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Temporary boards decide from IsFold: folded asks to show, unfolded asks to hide.
            // Other boards use the border's IsVisible, which in WPF is also false while the
            // control itself is not shown; in that case the click asks to show.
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
            }
            else
            {
                if (PutOptionGridBorder.IsVisible == true)
                {
                    CollapsedSecurityGridEvent?.Invoke(this.BtnKey, FutureSecurity, IsSerialOption);
                }
                else
                {
                    VisibleSecurityGridEvent?.Invoke(this.BtnKey, FutureSecurity, IsSerialOption);
                }
            }

        }


        /// <summary>
        /// 宽松报价
        /// </summary>
        /// <param name="value"></param>
        public void UpdateShouldRequestWhenInvisible(bool value)
        {
            // Stored so a grid created later copies it into its model, and written into the live
            // grid's config when one exists.
            ShouldRequestWhenInvisible = value;
            if (_putSecurityGrid is IPaintGridBusinessConfig businessConfig && businessConfig.CurrentSecurityGridConfig is not null)
            {
                businessConfig.CurrentSecurityGridConfig.ShouldRequestWhenInvisible = value;
            }
        }

    }

    /// <summary>
    /// 行情表头格式化
    /// </summary>
    public class SecurityGridHeadModel : Weldalio.Sdk.NotifyPropertyChanged
    {
        private int _index = 0;
        /// <summary>
        /// Each setter passes the new value and backing field to the base class's
        /// OnPropertyChanged, which handles change notification.
        /// </summary>
        public int Index
        {
            get => _index;
            set => OnPropertyChanged(value, ref _index);
        }

        /// <summary>
        /// 证券字段ID
        /// </summary>
        private uint _fieldID = 0;
        /// <summary>
        /// 证券字段ID
        /// </summary>
        public uint FieldID
        {
            get => _fieldID;
            set => OnPropertyChanged(value, ref _fieldID);
        }

        /// <summary>
        /// 证券字段名称
        /// </summary>
        private string _fieldName = string.Empty;
        /// <summary>
        /// 证券字段名称
        /// </summary>
        public string FieldName
        {
            get => _fieldName;
            set => OnPropertyChanged(value, ref _fieldName);
        }

        /// <summary>
        /// 列宽
        /// </summary>
        private double _itemWidth = 80;
        /// <summary>
        /// 列宽
        /// </summary>
        public double ItemWidth
        {
            // New columns start 80 wide and right-aligned.
            get => _itemWidth;
            set => OnPropertyChanged(value, ref _itemWidth);
        }

        /// <summary>
        /// 列显示位置
        /// </summary>
        private HorizontalAlignment _columnAlignment = HorizontalAlignment.Right;
        /// <summary>
        /// 列显示位置
        /// </summary>
        public HorizontalAlignment ColumnAlignment
        {
            get => _columnAlignment;
            set => OnPropertyChanged(value, ref _columnAlignment);
        }
    }
}

/*
 * Holds the per-table state of a quotation table: block, sort field and order, header items,
 * exclusion filters and menu factories. GetSecurities fetches one page in one of three ways: an
 * extra processor when one is set, local sorting for stock-pool blocks, or a strategy from
 * SecuritySortStrategyFactory. It then stores that page in SortedPool. SetGridIdentity loads
 * header definitions from HeadSchemeService and filters them into ListAllHeaderItems, which
 * GetRequestFields later reads and may rename. GerContextMenu copies the current state into a
 * TableFunctionParameter for a header or row menu. Unless set here, services come from the
 * TableInternalInstance singleton.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Table.BaseModel;
using Weldalio.Sdk.Datas.Telsatix;
using Weldalio.Widgets.WeldalioTable;
using Weldalio.Widgets.WeldalioTable.InternalModule.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Weldalio.Table
{
    public class TableBusinessBase
    {
        private Block _block;

        /// <summary>
        /// Filtered header definitions; GetExtraField searches them by trimmed field name and
        /// UpdateItemInListAllHeaderItems by ID, so both need this set first.
        /// </summary>
        public List<IDDtos> ListAllHeaderItems { get; set; }

        /// <summary>
        /// When set, GetSecurities uses only this and skips the stock-pool and strategy paths.
        /// </summary>
        public IExtraSecuritiesProcessor ExtraSecuritiesProcessor { get; set; }


        /// <summary>
        /// 本地自选股列表
        /// </summary>
        public ICollection<Security> LocalSecurities { get; set; }

        public RealtimeReplyData StockPoolData { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public int TableFunction { get;set; }

        /// <summary>
        /// The table's historical mode; none unless the table is given one.
        /// </summary>
        public HistoricalDataProvider HistoricalDataProvider { get; set; }
        public RowRulesType RowsHighType { get; set; }


        /// <summary>
        /// A new table sorts by rise_percentage until told otherwise.
        /// </summary>
        private Field _sortField = QuoteFields.rise_percentage;

        public Field SortField
        {
            get => _sortField;
            set
            {
                // PropertyChanged is raised only when the new value differs by the != operator.
                if (_sortField != value)
                {
                    _sortField = value;
                    OnPropertyChanged("SortField");
                }
            }
        }
        public Block Block
        {
            get => _block;
            set
            {
                if (_block != value)
                {
                    _block = value;
                }
                // Unlike SortField, Block raises PropertyChanged on every set, even when the same
                // block is assigned again.
                OnPropertyChanged("Block");
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Copied into each context menu's parameter.
        /// </summary>
        public int VisibleRowCount { get; set; }

        /// <summary>
        /// The table running this business focused (selected) another security.
        /// </summary>
        public event Action<object, Security> FocusSecurityChanged;

        internal void OnFocusSecurityChanged(object sender, Security security) => FocusSecurityChanged?.Invoke(sender, security);

        /// <summary>
        /// The last page <see cref="GetSecurities"/> sorted.
        /// </summary>
        public SortedSecurityPool SortedPool { get; } = new SortedSecurityPool();

        public TableGridIdentity GridIdentity { get; set; }

        private IHeadSchemeInterface _headSchemeService;

        /// <summary>
        /// The header schemes this table's columns come from: the tables' shared service unless
        /// this table is given its own.
        /// </summary>
        public IHeadSchemeInterface HeadSchemeService
        {
            // The fallback is read on every get, so a later change to the shared service is picked
            // up while no own service is set; setting null returns to the shared one.
            get => _headSchemeService ?? TableInternalInstance.Instance.HeadSchemeService;
            set => _headSchemeService = value;
        }


        /// <summary>
        /// Starts as Security.BadSecurity and is handed to the sort strategy in GetSecurities.
        /// </summary>
        public Security Security { get; set; } = Security.BadSecurity;
        public virtual bool IsCanClickHeader(Field field)
        {
            // The list starts empty, so every field is clickable until fields are added to
            // ListUnSupportClickHeaderFieldID.
            return !ListUnSupportClickHeaderFieldID.Contains(field);
        }
        public virtual bool IsCanResetFirstWhenClickHeader()
        {
            return true;
        }
        public SortOrder SortOrder { get; set; } = SortOrder.Descending;
        /// <summary>
        /// 报价板块是否支持属性的添加和还原
        /// </summary>
        public bool HeaderSupportsSetting { get; set; } = true;
        public List<Field> ListUnSupportClickHeaderFieldID { get; set; } = new List<Field>();

        #region 沪深A股
        protected ExcludeOption ExcludeOption { get; set; }
        protected List<string> ExcludeCodes { get; set; }

        /// <summary>
        /// GetSecurities copies ExcludeSecurities and ExcludeBlocks into the sort arguments only
        /// when the block is sh_sz_a.
        /// </summary>
        protected List<Security> ExcludeSecurities { get; set; }
        protected ExcludeBlockIds ExcludeBlockIds { get; set; }
        protected List<Block> ExcludeBlocks { get; set; }
        #endregion

        public virtual List<CustomModelBase> GetCustomModels()
        {
            // A new empty list on each call; subclasses override to supply custom models.
            return new List<CustomModelBase>();
        }


        public virtual Task<ListSecuritiesAndTotalCount> GetSecurities
            (int visibleBegin, int visibleRowCount, SortOrder sortOrderType, Field sortField, HashSet<Field> requestFields)
        {
            // Uses the shared request service from TableInternalInstance.
            return GetSecurities(visibleBegin, visibleRowCount, sortOrderType, sortField, requestFields, TableInternalInstance.Instance.RequestService);
        }

        /// <summary>
        /// The same through the given request service (the newer businesses override this form).
        /// </summary>
        public virtual async Task<ListSecuritiesAndTotalCount> GetSecurities
            (int visibleBegin, int visibleRowCount, SortOrder sortOrderType, Field sortField, HashSet<Field> requestFields, IRequestService requestService)
        {

            // Only the stock-pool and strategy paths use sortArgs; the extra processor gets the
            // raw range and sort values.
            var sortArgs = new SortArgs(visibleBegin, visibleRowCount, sortOrderType, sortField);
            // Exclusions apply to the sh_sz_a block alone; every other block is sorted unfiltered.
            if (Block == Blocks.sh_sz_a)
            {
                sortArgs.ExcludeCodes = this.ExcludeSecurities;
                sortArgs.ExcludeBlock = this.ExcludeBlocks;
            }

            var listSecuritiesAndTotalCount = new ListSecuritiesAndTotalCount();
            if (this.ExtraSecuritiesProcessor != null)
            {
                // The processor receives a fresh empty result to fill, so nothing from an earlier
                // page carries over.
                listSecuritiesAndTotalCount = await this.ExtraSecuritiesProcessor?.ProcessSecuritiesAsync(listSecuritiesAndTotalCount, Block, sortOrderType, sortField, visibleBegin, visibleRowCount, requestService);
            }
            else if (this.IsStockPool())
            {
                List<Security> listService = new List<Security>();
                // A null or empty LocalSecurities leaves an empty list; otherwise a copy is
                // passed, not the collection itself.
                if (LocalSecurities?.Count > 0)
                {
                    listService = LocalSecurities.ToList();
                }

                LocalStockPoolSortStrategy localStockPoolSortStrategy = new LocalStockPoolSortStrategy();
                listSecuritiesAndTotalCount = await localStockPoolSortStrategy.GetSecuritiesAsync(this, listService, Block, sortArgs, requestService);
            }
            else
            {
                // The factory picks the strategy from the block and sort field.
                listSecuritiesAndTotalCount = await SecuritySortStrategyFactory.CreateStrategy(Block, sortField, this).GetSecuritiesAsync(Block, sortArgs, Security, this, requestFields, requestService);
            }
            UpdateBlockCount(listSecuritiesAndTotalCount.TotalCount);
            // The pool is overwritten with whichever page was just produced, including an empty
            // one.
            SortedPool.Set(listSecuritiesAndTotalCount.ListSecurities, listSecuritiesAndTotalCount.TotalCount);
            return listSecuritiesAndTotalCount;
        }

        /// <summary>
        /// Returns the fields to request for the displayed columns, and true when at least one
        /// Telsatix or Iwencai column had a stored name that differed from its current display name.
        /// Such names are rewritten both in the item and in ListAllHeaderItems.
        /// </summary>
        public (HashSet<Field>, bool) GetRequestFields(List<IDDtos> ListCurrentDisplayHeaderItems)
        {
            // An empty display list gives an empty set and false, because prev_close is added only
            // when some field is requested.
            var requestFields = new HashSet<Field>();
            bool isExistChangeField = false;
            foreach (var item in ListCurrentDisplayHeaderItems)
            {
                var field = TableFieldHelper.GetFieldFromIDDtos(item);

                if (field is TelsatixField || field is IwencaiField)
                {
                    if (field.DisplayName != item.FieldName)
                    {
                        isExistChangeField = true;
                        item.FieldName = field.DisplayName;
                        this.UpdateItemInListAllHeaderItems(item);
                    }
                }

                // This runs after any rename above, so the lookup uses the current display name;
                // e.g. a latest column whose header item has format ENumTipsStopBkType adds
                // stop_brand as well as latest.
                QuoteField contextMenuField = this.GetExtraField(field, item.FieldName);
                if (!contextMenuField.Equals(QuoteFields.zero))
                {
                    requestFields.Add(contextMenuField);
                }

                requestFields.Add(field);
            }
            if (requestFields.Count > 0)
            {
                // Any non-empty request also asks for prev_close.
                requestFields.Add(QuoteFields.prev_close);
            }

            return (requestFields, isExistChangeField);
        }

        /// <summary>
        /// 更新listAllHeaderItems中相同ID的Hevo.Table.BaseModel.IDDtos对象
        /// </summary>
        /// <param name="iddtos">要更新的Hevo.Table.BaseModel.IDDtos对象</param>
        public void UpdateItemInListAllHeaderItems(IDDtos iddtos)
        {
            // Only the first item with a matching ID is updated; no match leaves the list as it
            // was.
            foreach (var item in this.ListAllHeaderItems)
            {
                if (item.ID == iddtos.ID)
                {
                    item.FieldName = iddtos.FieldName;
                    return;
                }
            }
        }
        private QuoteField GetExtraField(Field field, string fieldName)
        {
            // Only rise_percentage and latest columns can bring in stop_brand, and only when the
            // first header item whose trimmed FieldName equals fieldName has that format.
            if (field.Equals(QuoteFields.rise_percentage) || field.Equals(QuoteFields.latest))
            {
                if (this.ListAllHeaderItems.Count > 0)
                {
                    var customItem = this.ListAllHeaderItems.FirstOrDefault(
                        o => o.FieldName.Trim() == fieldName);
                    if (customItem != null && customItem.Format == FieldValueFormat.ENumTipsStopBkType)
                    {
                        return QuoteFields.stop_brand;
                    }
                }
            }
            // QuoteFields.zero means no extra field; GetRequestFields skips it.
            return QuoteFields.zero;
        }

        /// <summary>
        /// A null excludeSecurities leaves both ExcludeCodes and ExcludeSecurities null. Both are
        /// snapshots taken now, so later changes to the passed sequence are not seen.
        /// </summary>
        /// <summary>
        /// The newer filter: these securities and the securities of these blocks are left out.
        /// </summary>
        public void SetSortFilter(IEnumerable<Security> excludeSecurities, IEnumerable<Block> excludeBlocks)
        {
            this.ExcludeCodes = excludeSecurities?.Select(item => item.Code.ToString()).ToList();
            this.ExcludeSecurities = excludeSecurities?.ToList();
            // A null excludeBlocks leaves ExcludeBlocks null.
            this.ExcludeBlocks = excludeBlocks?.ToList();
        }

        /// <summary>
        /// This overload does not touch ExcludeBlocks, so blocks set by the other overload remain
        /// in use for sh_sz_a.
        /// </summary>
        public void SetSortFilter(ExcludeOption excludeOption, IEnumerable<Security> excludeSecurities, ExcludeBlockIds excludeBlockIds)
        {
            this.ExcludeOption = excludeOption;
            this.ExcludeCodes = excludeSecurities?.Select(item => item.Code.ToString()).ToList();
            this.ExcludeBlockIds = excludeBlockIds;
            this.ExcludeSecurities = excludeSecurities?.ToList();
        }

        public void AddFieldBySecurity(List<Security> securities, HashSet<Field> listFileds)
        {
            if (securities != null)
            {
                // The caller's set is changed in place: pre_settlement is added when any
                // security's market is future or spot; a null list adds nothing.
                if (securities.Any(Security=>Security.Market.IsFutureOrSpot())
                    && !listFileds.Contains(QuoteFields.pre_settlement))
                {
                    listFileds.Add(QuoteFields.pre_settlement);
                }
            }
        }

        /// <summary>
        /// 设置当前标题栏的数据
        /// </summary>
        /// <param name="boardTypeName">板块类型名称</param>
        /// <param name="boardTypes">板块类型</param>
        /// <param name="id">标题ID</param>
        /// <param name="IsGetSystem">true表示获取系统默认的标题，false表示获取当前保存的标题</param>
        public void SetGridIdentity(string boardTypeName, int boardTypes, string id = null, bool IsGetSystem = false)
        {
            // Builds the identity from the board type, type code and optional id, then loads it as
            // below.
            SetGridIdentity(TableGridIdentity.CreateGridIdentity(boardTypeName, boardTypes, id), IsGetSystem);
        }

        public void SetGridIdentity(TableGridIdentity gridIdentity, bool IsGetSystem = false)
        {
            List<IDDtos> listItemsInfo;
            if (IsGetSystem)
            {
                listItemsInfo = HeadSchemeService.GetItemsSystemDefs(gridIdentity);
            }
            else
            {
                listItemsInfo = HeadSchemeService.GetItemsDefs(gridIdentity);
            }
            // A null result from the scheme service keeps the previous GridIdentity and header
            // items.
            if (listItemsInfo == null)
            {
                return;
            }

            // GridIdentity is set only when definitions were found, so it always matches the
            // loaded headers.
            GridIdentity = gridIdentity;

            List<IDDtos> listAllHeaderItems = this.ParseQuotationHeader(listItemsInfo);
            this.ListAllHeaderItems = listAllHeaderItems;

        }
        /// <summary>
        /// Drops any ID listed in UnSurportIds, then keeps items whose ID is at most 0 or whose
        /// FieldName is non-empty; e.g. ID 5 with an empty name is dropped, but ID 0 with an empty
        /// name is kept.
        /// </summary>
        private List<IDDtos> ParseQuotationHeader(List<IDDtos> defs)
        {
            List<IDDtos> listHeaderInfo = new List<IDDtos>();
            foreach (IDDtos idDtos in defs)
            {
                if (HeadSchemeService.UnSurportIds.IndexOf((uint)idDtos.ID) >= 0 )
                {
                    continue;
                }
                if (idDtos.ID <= 0 || !string.IsNullOrEmpty(idDtos.FieldName))
                {
                    if (idDtos.RealID == QuoteFields.full_code.FieldID
                        || idDtos.RealID == QuoteFields.security_name.FieldID)
                    {
                        // The passed definition objects themselves are changed: code and name
                        // columns are aligned left.
                        idDtos.Alignment = ColumnAlignment.Left;
                    }
                    listHeaderInfo.Add(idDtos);
                }
            }
            return listHeaderInfo;
        }

        /// <summary>
        /// True only for the listed blocks, compared with Equals; these blocks take the local
        /// stock-pool path in GetSecurities.
        /// </summary>
        public bool IsStockPool()
        {
            Block blockId = this.Block;
            return blockId.Equals(Blocks.AchievementStock_pool) ||
                blockId.Equals(Blocks.MultitrayStock_pool) ||
                blockId.Equals(Blocks.stock_pool) ||
                blockId.Equals(Blocks.ai_similiarty_type) ||
                blockId.Equals(Blocks.ai_similarty_belong_block_type) ||
                blockId.Equals(Blocks.SecondaryStockPool) ||
                blockId.Equals(Blocks.HoldStock) ||
                blockId.Equals(Blocks.UnlistedStockPool) ||
                blockId.Equals(Blocks.MarketView_ZTGG) ||
                blockId.Equals(Blocks.MarketView_ZBGG) ||
                blockId.Equals(Blocks.HkHomePage_ZMGS) ||
                blockId.Equals(Blocks.HkHomePage_24H)||
                blockId.Equals(Blocks.ETF_heavystock) ||
                blockId.Equals(Blocks.ETFHoldSharesStock) ||
                blockId.Equals(Blocks.full_screen_type_history_highest) ||
                blockId.Equals(Blocks.full_screen_type_lgt)  ||
                blockId.Equals(Blocks.full_screen_type_zc)  ||
                blockId.Equals(Blocks.my_limitUp)||
                blockId.Equals(Blocks.LocalStrategy);
        }

      
        public HeaderSwitchMenus HeaderSwitchMenus { get; set; }

        /// <summary>
        /// The header menu also lists the favourite schemes to switch to.
        /// </summary>
        public void EnableHeaderSwitch()
        {
            // Each call replaces the menus with a new instance built with true.
            HeaderSwitchMenus = new HeaderSwitchMenus(true);
        }

        /// <summary>
        /// Both factories are created on first use in GerContextMenu and kept afterwards.
        /// </summary>
        private MenuFactory HeaderMenuFactory;
        private MenuFactory ContextMenuFactory;
        public IMenuFactory _IMenuFactory;

        /// <summary>
        /// Returns an empty menu when sender is not a QuotationTableControl. A click whose CursorTop
        /// is within RowHeaderHeight counts as a header click; it returns null when there are no
        /// HeaderSwitchMenus or HeaderSupportsSetting is false. Both factories are created once and
        /// reused, and the parameter is rebuilt on every call.
        /// </summary>
        public virtual ContextMenu GerContextMenu(object sender, ContextMenuEventArgs e, int rowBeginIndex, Block storeBlock)
        {
            var weldalioTableView = (sender as QuotationTableControl)?.TableView;
            if (weldalioTableView == null)
                return new ContextMenu();
            var parameter = new TableFunctionParameter();
            // Past the check above, sender must also implement IWeldalioTableInterface. The
            // selection is copied, so later selection changes do not alter this menu's parameter.
            var selectedSecurities = (sender as IWeldalioTableInterface).SelectedSecurities;
            parameter.SelectedSecurities = selectedSecurities.ToList();
            parameter.Block = this.Block;
            parameter.StoreBlock = storeBlock;
            parameter.SortOrder = this.SortOrder;
            parameter.SortField = this.SortField;
            parameter.RowBeginIndex = rowBeginIndex;
            parameter.VisibleRowCount = this.VisibleRowCount;
            // Lets menu actions fetch pages again through this business.
            parameter.GetSecuritiesHandler = this.GetSecurities;
            parameter.RequestService = TableInternalInstance.Instance.RequestService;
            parameter.LinkSecurity = (sender as QuotationTableControl)?.Security;
            parameter.MenuFunctionHandler = sender as IMenuFunctionHandler;
            parameter.ViewPanel = weldalioTableView;
            // A cursor at or above the header height opens the header menu; anything lower opens
            // the row menu.
            if (e.CursorTop <= weldalioTableView.RowHeaderHeight)
            {
                // Header
                if (this.HeaderSwitchMenus == null
                    || !this.HeaderSupportsSetting)
                    return null;
                if (this.HeaderMenuFactory == null)
                {
                    this.HeaderMenuFactory = new MenuFactory(this.HeaderSwitchMenus);
                }
                ((IHeaderSwitchMenusInterface)this.HeaderSwitchMenus).GridIdentity = this.GridIdentity;
                ((IHeaderSwitchMenusInterface)this.HeaderSwitchMenus).MenuTarget = sender as QuotationTableControl;
                ((IHeaderSwitchMenusInterface)this.HeaderSwitchMenus).ReloadedTypeFunc = (sender as QuotationTableControl).ReloadedType;
                // The shared menus get this call's parameter, so they act on the state current at
                // the time of opening.
                this.HeaderSwitchMenus.TableFunctionParameter = parameter;
                return this.HeaderMenuFactory.GetContextMenu();
            }

            // The row factory is built once from _IMenuFactory, so SetMenuBussiness must run
            // before the first row menu opens.
            if (this.ContextMenuFactory == null)
            {
                this.ContextMenuFactory = new MenuFactory(this._IMenuFactory);
            }

            // Without a menu business set, the row menu is built without this call's parameter.
            if (sender is QuotationTableControl && _IMenuFactory != null)
            {
                _IMenuFactory.SetFunctionParameter(parameter);
            }
            return this.ContextMenuFactory.GetContextMenu();
        }

        public void SetMenuBussiness(IMenuFactory iMenuFactory)
        {
            // Read by GerContextMenu when the row menu factory is first built and on each row
            // menu.
            this._IMenuFactory = iMenuFactory;
        }
        public bool IsCastIndexStock { get; set; }
        /// <summary>
        /// 下单panel
        /// </summary>
        public DockPanel OrderPanel { get; set; }
        /// <summary>
        /// 设置下单的panel实例和菜单的实例
        /// 在实现类要设置接口的实例以及设置block等参数
        /// </summary>
        /// <param name="iMenuFunctionHandler"></param>
        public virtual void SetOrderPanelAndMenu(IMenuFunctionHandler iMenuFunctionHandler)
        {
        }
        /// <summary>
        /// 下单panel初始化完成
        /// </summary>
        public virtual void SetOrderPanelAndMenuFinished(IMenuFunctionHandler iMenuFunctionHandler)
        {
        }

        #region 更新板块证券数
        private void UpdateBlockCount(int totalCount)
        {
        }
        #endregion


        /// <summary>
        /// Empty in the base; overrides decide whether rows can be dragged.
        /// </summary>
        public virtual void HandleDragRowAble()
        {
        }
    }
}

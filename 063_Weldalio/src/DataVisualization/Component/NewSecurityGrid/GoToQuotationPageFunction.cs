/*
 * Handles a double-click on a security grid row by switching the owning window to the quotation
 * page and telling it which security, and in which ordered list, to show. The double-click handler
 * records the selected security and the grid's block. GoToQuotationPage then casts a first command
 * that carries only that security and, when list replacement is on, starts
 * RequestGoToQuotationPage without awaiting it. That method picks how to build the full ordered
 * list from the kind of block, often by asking a data service to sort securities by the grid's
 * current sort field and order. Branches that succeed end in HandleGoToQuotationPage, which finds
 * the selected security's index in the list and casts a second command with the list, sort
 * settings and origin. _selectedSecurity, _gridBlock and _ownerWindow are set before the async
 * work starts and are read by each later step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Weldalio.Api.Quotes;
using Weldalio.BusinessModule;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using Jalsavan.Sdk;

namespace Weldalio.DataVisualization.Component.NewSecurityGrid
{
    //从其他模块点击过来
    class GoToQuotationPageFunction : IPaintGridFunction, IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister
    {
        /// <summary>
        /// When true, the grid is already on the quotation page, so its data feed keeps running
        /// during the jump.
        /// </summary>
        bool mIsInQuotationPage = false;
        /// <summary>
        /// Set at the start of each jump. It later receives the final command for futures small
        /// windows or for grids without a parent window, and it is passed to the watchlist sort
        /// request.
        /// </summary>
        LayoutWindow _ownerWindow;
        /// <summary>
        /// When true, double-clicks are ignored entirely. The value is also passed along to the
        /// watchlist sort request.
        /// </summary>
        bool _isDiyWidget;

        public bool IsInQuotationPage { set { mIsInQuotationPage = value; } get { return mIsInQuotationPage; } }
        /// <summary>
        /// Sentinel until the first accepted double-click. Each later double-click overwrites it,
        /// and the async list-building steps read it.
        /// </summary>
        private Security _selectedSecurity = Security.BadSecurity;
        /// <summary>
        /// The grid's block, captured at double-click time. RequestGoToQuotationPage branches on it
        /// to decide where the list comes from.
        /// </summary>
        private Block _gridBlock = Blocks.bad;
        /// <summary>
        /// Chooses the origin (my stock, my concern, my positions) in HandleGoToQuotationPage and
        /// is passed to the watchlist sort request.
        /// </summary>
        private WatchListType _currentSelfStockShowType = WatchListType.none;//记录行情列表左下三个按钮之一来自：自选，持仓，组合  20150502
        /// <summary>
        /// When true, the data feed keeps running, the first command goes to the primary window,
        /// and the final command goes to the owner window after waking the main window if it is
        /// minimized.
        /// </summary>
        private bool _isFuturesSmallWindow;
        /// <summary>
        /// When true, every block passed through HandleGotoSecurityListAsync is relabelled with the
        /// grid's display name.
        /// </summary>
        private bool _isFuturesMutiplesPage;

        #region IPaintGridProcesser成员
        public PaintGridComponentType ComponentType
        {
            get { return PaintGridComponentType.GoToQuotationPage; }
        }
        #endregion
        #region IPaintGridDataProvider成员

        public IPaintGridOuterDataProvider DataProvider
        {
            set;
            get;
        }

        #endregion

        #region IPaintGridContainerProvider成员

        public IPaintGridContainer Containers
        {
            get;
            set;
        }
        #endregion
        #region IPaintGridFunctionEventRegister

        public List<PaintGridEventType> NeededEvents { get; set; }
        /// <summary>
        /// Stays true when no parameters are given. When false, only the first single-security
        /// command is sent, with a bad block and the FromMOREDATA origin, and no list request
        /// follows.
        /// </summary>
        private bool _isReplaceList = true;
        /// <summary>
        /// Registers only for DoubleClicked. With null parameters every flag keeps its default:
        /// list replacement on, other flags off, watchlist type none.
        /// </summary>
        public GoToQuotationPageFunction(GoToQuatationPageParam parameters)
        {
            NeededEvents = new List<PaintGridEventType>();
            NeededEvents.Add(PaintGridEventType.DoubleClicked);
            if (parameters != null)
            {
                _isFuturesSmallWindow = parameters.IsFuturesSmallWindow;
                IsInQuotationPage = parameters.IsInQuotationPage;
                _currentSelfStockShowType = parameters.CurrentSelfStockShowType;
                _isDiyWidget = parameters.IsDiyWidget;
                _isFuturesMutiplesPage = parameters.IsFuturesMutiplesPage;
                _isReplaceList = parameters.IsReplaceList;//是否单证券跳转
            }
        }
        public ISecurityGrid SecurityGrid {get;set;}
        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            switch (type)
            {
                case PaintGridEventType.DoubleClicked:
                    {
                        if (_isDiyWidget)
                        {
                            return;
                        }
                        // Acts only when the grid is visible and a data provider is attached,
                        // because every later step reads the sort field and order from
                        // DataProvider.
                        if (SecurityGrid != null && (SecurityGrid as Widget).IsVisible && DataProvider != null)
                        {
                            QuotationPageSecurityArgs arg = e as QuotationPageSecurityArgs;
                            // Only QuotationPageSecurityArgs carry a selection. Null, bad or
                            // unsupported securities are ignored, and the previous selection stays
                            // as it was.
                            if (arg != null && !Security.IsNullOrBad(arg.SelectedSecurity) && !arg.SelectedSecurity.isUnsurpport)
                            {
                                _selectedSecurity = arg.SelectedSecurity;
                                _gridBlock = SecurityGrid.GridBlock;
                                GoToQuotationPage();
                            }
                        }
                    }
                    break;
            }
        }
        #endregion

        #region IPaintGridComponent成员
        public void RegistComponent()
        {
            
        }

        public void RemoveComponent()
        {
        }

        public event GridNotifyHostEventHandler NotifyHostEvent;
        #endregion
        #region Implement
        private void GoToQuotationPage()
        {
            try
            {
                //设置此分组首张显示为当前证券
                _ownerWindow = (SecurityGrid as Widget).GetOwnerWindow();
                // The grid's own feed is stopped when it is about to be left behind, but not when
                // the grid is already on the quotation page or is a futures small window.
                if (!IsInQuotationPage && !_isFuturesSmallWindow)//227490
                {
                    (SecurityGrid as Widget).StopDataFeed();
                }

                // Industry-type grids do not start a jump here.
                if (!Security.IsNullOrBad(_selectedSecurity) && !_gridBlock.Equals(Blocks.industry_type))
                {
                    // Option-strategy securities return before the page switch or any command.
                    if (_selectedSecurity.Market == Markets.OptionStrategy) //不可能出现组合证券，更新行情页目前跳转都插入新的Block
                    {
                        return;
                    }
                    // The first command shows the chosen security at once with an empty list. The
                    // sorted list arrives later through RequestGoToQuotationPage.
                    KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
                    if (_isReplaceList)
                    {
                        args.BlockID= _gridBlock;
                    }
                    else
                    {
                        //单证券逻辑
                        args.BlockID = Blocks.bad;
                    }
                    args.ListSecurity = new List<Security>();
                    args.NewSecurity = _selectedSecurity;
                    if (_isReplaceList)
                    {
                        args.FromType = WhereFromType.FromSNF;
                    }
                    else
                    {
                        args.FromType = WhereFromType.FromMOREDATA;
                    }
                    // The quotation page is shown first. The command then goes to the primary
                    // window for a futures small window, and otherwise to the grid's parent
                    // window.
                    _ownerWindow.MainWidget.GotoPage(PageNames.QuotationPage);
                    ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(args, _isFuturesSmallWindow ? LayoutWindowManager.PrimaryWindow : (SecurityGrid as Widget).ParentWindow);
                    // The list request is not awaited. Its failures are logged by the
                    // OnlyOnFaulted continuation, not by the catch below, which covers only the
                    // synchronous steps.
                    if (SecurityGrid.DisplayedSecurities != null)
                    {
                        if (_isReplaceList)
                        {
                            RequestGoToQuotationPage().ContinueWith(t => APMLogger.AddQuoteExceptionAndLocal(t.Exception, "GoToQuotationPage.RequestGoToQuotationPage"), TaskContinuationOptions.OnlyOnFaulted);     
                        }                   
                    }
                }
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "GoToQuotationPage.GoToQuotationPageFunction");
            }
        }
        /// <summary>
        /// The checks run in this order and the first match wins, so a block that passes several
        /// tests uses the earliest branch. A bad block or selection does nothing.
        /// </summary>
        async Task RequestGoToQuotationPage()
        {
            if (_gridBlock.IsBad || Security.IsNullOrBad(_selectedSecurity))
            {
                return;
            }
            else if (_gridBlock == Blocks.my_recent)
            {
                // Recently viewed securities come straight from the user configuration and are
                // then sorted like any other list.
                List<Security> securities = UserConfig.Current.securities;
                GotoQuoationPageFromSortSecurities(_gridBlock, securities);
            }
            else if (_gridBlock.isBlockStockId())
            {
                // The grid's local securities, with unsupported ones filtered out, are sorted the
                // same way as the recent list.
                List<Security> securities = await SecuritiesExtention.FilterUnSupportSecurities(SecurityGrid.LocalSecurities);
                GotoQuoationPageFromSortSecurities(_gridBlock, securities);
            }
            else if (_gridBlock == Blocks.local_securities)
            {
                await GoToQuotationPageFromLocalSecurities();
            }
            else if (_gridBlock == Blocks.my_favourite)
            {
                await GoToQuotationPageFromFavorite();
            }
            else if (_gridBlock == Blocks.industry_type)
            {
                await GoToQuotationPageFromIndustry();
            }
            else if (_gridBlock.isMarketBlock())
            {
                // For market blocks the server returns the block already sorted by the grid's
                // field and order, and the list is passed straight on.
                SortArgs gridSortArgs = new SortArgs(0, 0, DataProvider.SortOrderType, DataProvider.SortField);
                SortedSecurityReply sortedReply = await BlockSecurityRequestManager.GetSortSecuritiesByBlockid(_gridBlock, gridSortArgs);
                HandleGotoSecurityListAsync((sortedReply.securities), _gridBlock);
            }
            else if (_gridBlock == Blocks.foreign_futures)
            {
                try
                {
                    // Foreign futures are fetched without sort arguments.
                    // GotoQuoationPageFromSortSecurities then applies the grid's sort, and any
                    // error in this branch is logged here.
                    SortedSecurityReply sortedReply = await BlockSecurityRequestManager.GetSortSecuritiesByBlockid(Blocks.foreign_futures);
                    GotoQuoationPageFromSortSecurities(_gridBlock, sortedReply.securities);
                }
                catch (Exception ex)
                {
                    APMLogger.AddQuoteExceptionAndLocal(ex, "SecurityGridWidget.request_go_to_quotation_page");
                }
            }
            else
            {
                // Awaited, so a failure in the fallback request reaches the caller's task.
                await GotoQuoationPageFromblock(_gridBlock);
            }
        }

        /// <summary>
        /// Asks for the block's securities sorted with the grid's settings. A timeout is logged and
        /// dropped, and the list is used only when the reply reports a positive total and a
        /// non-empty list.
        /// </summary>
        async Task GotoQuoationPageFromblock(Block block)
        {
            if (block.IsBad)
            {
                return;
            }
            SortArgs gridSortArgs = new SortArgs(0, 0,DataProvider.SortOrderType, DataProvider.SortField);
            SortedSecurityReply sortedReply = await BlockSecurityRequestManager.GetSortSecuritiesByBlockid(_gridBlock, gridSortArgs);
            if (sortedReply.isTimeOut)
            {
                LogHelper.Quote.LogWarn("Goto Quotation page request sorted collectionV2 request time out!");
                return;
            }
            if (sortedReply.total > 0)
            {
                if (sortedReply.securities?.Count > 0)
                    HandleGotoSecurityListAsync((sortedReply.securities), block);
            }
        }

        /// <summary>
        /// Null or empty input does nothing. With the zero or a local sort field, the list is used
        /// in the order given. On an options estimated-delivery-price board, the block is
        /// relabelled with the grid's display name and the order is kept. Otherwise the data center
        /// sorts the list, and a timeout drops the jump.
        /// </summary>
        async Task GotoQuoationPageFromSortSecurities(Block block, List<Security> securitites)
        {
            if (securitites == null || securitites.Count <= 0)
            {
                return;
            }
            if (DataProvider.SortField.Equals(QuoteFields.zero) || DataProvider.SortField.IsLocal())
            {
                HandleGoToQuotationPage(block, securitites);
                return;
            }
            IBoardTypeSettable borderSetable = SecurityGrid as IBoardTypeSettable;
            if (borderSetable != null && borderSetable.GetBordType() == board_type.market_options_estimated_delivery_price)
            {
                Block b = new Block(block.id,SecurityGrid.DisplayName);
                HandleGoToQuotationPage(b, securitites);
                return;
            }
            SortArgs gridSortArgs = new SortArgs(0, 0, DataProvider.SortOrderType, DataProvider.SortField);
            IEnumerable<DataResponseV2> response = await DataCenterExtension.RequestSortedSecuritiesV2(NewProtocol.DataCenter, securitites, gridSortArgs);
            if (response.IsTimeOutResponse())
            {
                LogHelper.Quote.LogWarn("GotoQuoationPageFromSortSecurities request time out!");
                return;
            }
            SortedCollectionReplyData sortedReply = new SortedCollectionReplyData(response, gridSortArgs,false);
            HandleGotoSecurityListAsync((sortedReply.securities), block);
        }

        async Task GoToQuotationPageFromLocalSecurities()
        {
            // With the zero or a local sort field, local securities are filtered of bad and
            // unsupported entries and sent under a block relabelled with the grid's display name.
            if (DataProvider.SortField.Equals(QuoteFields.zero) || DataProvider.SortField.IsLocal())
            {
                List<Security> securities = new List<Security>();
                foreach (Security security in SecurityGrid.LocalSecurities)
                {
                    if (!Security.IsNullOrBad(security) && !security.isUnsurpport)
                    {
                        securities.Add(security);
                    }
                }
                Block newBlock = new Block(_gridBlock.id, SecurityGrid.DisplayName);
                HandleGoToQuotationPage(newBlock, securities);
                return;
            }
            List<Security> localSecurities = SecurityGrid.LocalSecurities;
            // With no local securities, the displayed securities are used unsorted. Otherwise the
            // local list is sorted through the data center.
            if (localSecurities == null || localSecurities.Count == 0)
            {
                HandleGoToQuotationPage(_gridBlock, SecurityGrid.DisplayedSecurities);
                return;
            }
            await GotoQuoationPageFromSortSecurities(_gridBlock, localSecurities);
        }

        async Task GoToQuotationPageFromFavorite()
        {
            // When sorting by daily position increase, the grid's local list is sent as it stands;
            // a null list is ignored downstream.
            if (DataProvider.SortField.FieldID.Equals(QuoteFields.position_increase_daily.FieldID))
            {
                HandleGotoSecurityListAsync((SecurityGrid.LocalSecurities), _gridBlock);
                return;
            }
            // Otherwise the sorted watchlist is requested, keyed by the grid's hash code as a
            // string, and is then passed through the generic sort step.
            SortedSecurityReply sortedReply = await BlockSecurityRequestManager.GetSortSelfSecurities(_currentSelfStockShowType, _ownerWindow, _isDiyWidget, _isFuturesSmallWindow, SecurityGrid.GetHashCode().ToString());
            await GotoQuoationPageFromSortSecurities(_gridBlock, sortedReply.securities);
        }

        async Task GoToQuotationPageFromIndustry()
        {
            // Without a selection or with a bad sort field, the displayed securities are used if
            // there are any; otherwise the case is only logged.
            if (Security.IsNullOrBad(_selectedSecurity) || DataProvider.SortField.IsBad)
            {
                if (SecurityGrid.DisplayedSecurities != null && SecurityGrid.DisplayedSecurities.Count > 0)
                {
                    HandleGoToQuotationPage(_gridBlock, SecurityGrid.DisplayedSecurities);
                }
                else
                {
                    LogHelper.Quote.LogInfo("GoToQuotationPageFromIndustry selected security or sortfield bad!");
                }
                return;
            }
            try
            {
                // Requests securities related to the selected one, sorted by the grid's field and
                // order. A bad response or an exception falls back to the displayed securities
                // when any exist.
                DataResponseV2 response = await DataCenterExtension.RequestRelatedSecuritiesV2(NewProtocol.DataCenter,
                    _selectedSecurity, 0, 0,
                    DataProvider.SortField as QuoteField, DataProvider.SortOrderType);
                if (response.IsBad)
                {
                    if (SecurityGrid.DisplayedSecurities != null && SecurityGrid.DisplayedSecurities.Count > 0)
                    {
                        HandleGoToQuotationPage(_gridBlock, SecurityGrid.DisplayedSecurities);
                    }
                    return;
                }
                SortedCollectionReplyData realySortedReplyV2 = new SortedCollectionReplyData(response);
                HandleGotoSecurityListAsync((realySortedReplyV2.securities), _gridBlock);
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "GoToQuotationPageFromIndustry");
                if (SecurityGrid.DisplayedSecurities != null && SecurityGrid.DisplayedSecurities.Count > 0)
                {
                    HandleGoToQuotationPage(_gridBlock, SecurityGrid.DisplayedSecurities);
                }
            }
        }
        /// <summary>
        /// Relabels blocks before the final step: industry-type and local-securities blocks, and
        /// any block on a futures multiples page, become a new Block with the same id and the
        /// grid's display name. A null list does nothing.
        /// </summary>
        private void HandleGotoSecurityListAsync(List<Security> data, Block block)
        {
            if (data == null)
            {
                return;
            }
            block = block == Blocks.industry_type ?
                (new Block(block.id, SecurityGrid.DisplayName)) : block;
            if (block == Blocks.local_securities || _isFuturesMutiplesPage)
            {
                block = (new Block(block.id, SecurityGrid.DisplayName));
            }
            HandleGoToQuotationPage(block, data);
        }
        /// <summary>
        /// Locates the selected security in the list with IndexOf, so if it is absent, nothing is
        /// sent. Example: list [A, B, C] with B selected gives position 1, NewSecurity B and Index
        /// 1.
        /// </summary>
        private void HandleGoToQuotationPage(Block onBlock,List<Security> securities)
        {
            try
            {
                if (securities == null || Security.IsNullOrBad(_selectedSecurity))
                {
                    return;
                }

                // The grid's default local securities, filtered of bad and unsupported entries,
                // travel with the command together with the default sort field and order.
                List<Security> defaultSecurities = new List<Security>();
                foreach (Security security in SecurityGrid.DefaultLocalSecurities)
                {
                    if (!Security.IsNullOrBad(security) && !security.isUnsurpport)
                    {
                        defaultSecurities.Add(security);
                    }
                }
                int position = securities.IndexOf(_selectedSecurity);//load_region
                KeyboardElfResultCastArgs eventArgs = new KeyboardElfResultCastArgs();
                if (securities != null && position < securities.Count && position >= 0)
                {
                    eventArgs.NewSecurity = securities[position];
                    eventArgs.Index = position;
                    eventArgs.CurrentOrder = DataProvider.SortOrderType;
                    // An AH_PREMIUM sort is sent as the zero sort id; every other field is sent
                    // unchanged.
                    if (DataProvider.SortField.Equals(QuoteFields.AH_PREMIUM))
                    {//查看排313号的问题不存在是因为 数据为空的问题
                        eventArgs.SortId = QuoteFields.zero;
                    }
                    else
                    {
                        eventArgs.SortId = DataProvider.SortField;
                    }
                    eventArgs.LinkSecurity = _selectedSecurity;
                    // FromLocal is the default origin. The watchlist type below can override it.
                    eventArgs.FromType = WhereFromType.FromLocal;
                    eventArgs.Source = (object)this;
                    eventArgs.TotalCount = DataProvider.TotalCount;
                    //在自选列表点击某个证券进入行情界面的时候
                    eventArgs.BlockID = onBlock;
                    eventArgs.ListSecurity = securities;
                    if (_currentSelfStockShowType == WatchListType.myStock)
                    {
                        eventArgs.FromType = WhereFromType.FromMyStock;
                    }
                    else if (_currentSelfStockShowType == WatchListType.myConcern)
                    {
                        eventArgs.FromType = WhereFromType.FromMyConcern;
                    }
                    else if (_currentSelfStockShowType == WatchListType.myPosition)
                    {
                        eventArgs.FromType = WhereFromType.FromMyPositions;
                    }
                    eventArgs.defaultSortField = DataProvider.DefaultSortField;
                    eventArgs.defaultSortOrder = DataProvider.DefaultSortOrderType;
                    eventArgs.defaultLocalSecurities = defaultSecurities;
                    // The command goes to the owner window for futures small windows, waking the
                    // main window first if it is minimized. Otherwise it goes to the grid's parent
                    // window, or to the owner window when there is no parent.
                    if (_isFuturesSmallWindow)
                    {
                        if (_ownerWindow.WindowState == System.Windows.WindowState.Minimized)
                        {
                            ConsoleEvents.InvokeSmallWindowAwakeMainWindow();
                        }
                        ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(eventArgs, _ownerWindow);
                    }
                    else
                    {
                        if ((SecurityGrid as Widget).ParentWindow == null)
                        {
                            ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(eventArgs, _ownerWindow);
                        }
                        else
                        {
                            ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(eventArgs, (SecurityGrid as Widget).ParentWindow);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "HandleGoToQuotationPage");
            }
        }
        #endregion
    }
}

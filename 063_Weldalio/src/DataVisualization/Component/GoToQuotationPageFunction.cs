/*
 * Turns a security selection in a paint grid into a jump to the quotation page, and hands that
 * page the securities the user was browsing, in the grid's current order. OnNotifyCustomizedEvent
 * records the chosen security and the grid's block. GoToQuotationPage then switches the owner
 * window's page and, when the list is to be replaced, starts RequestGoToQuotationPage in the
 * background. That method picks a source list by block kind (recent, local, favourites, industry,
 * market or block-stock, foreign futures, or any other block), and asks the data center for a
 * sorted list where the sort field needs server data. The paths that succeed end in
 * HandleGoToQuotationPage. It fills KeyboardElfResultCastArgs with the selected position, the sort
 * and the default-sort details, and runs the keyboard_elf_result_cast command on the right window.
 * The selection fields are shared, so a new selection replaces them while an earlier request may
 * still be reading them after an await.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.ModuleModel;
using Jalsavan.Sdk;
using Weldalio.BusinessModule;
using System.Threading.Tasks;
using Weldalio.Util;
using System.Windows;
using Weldalio.Sdk.FuturePro;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.DataVisualization.Component
{
    internal class GoToQuotationPageFunction : IPaintGridFunction
    {
        /// <summary>
        /// Resolved from the grid widget on each GoToQuotationPage call. It is the cast target in
        /// the futures small-window path and when the grid has no ParentWindow.
        /// </summary>
        private LayoutWindow _ownerWindow;

        /// <summary>
        /// When false, and the grid is not a futures small window, the grid's data feed is stopped
        /// before the page switch.
        /// </summary>
        public bool IsInQuotationPage { get; set; }

        /// <summary>
        /// A DIY widget ignores selections completely; the flag is also passed on to the favourites
        /// request.
        /// </summary>
        private bool _isDiyWidget;

        private bool _isFuturesSmallWindow;

        private bool _isFuturesMutiplesPage;

        public PaintGridComponentType ComponentType
        {
            get
            {
                return PaintGridComponentType.GoToQuatationPage;
            }
        }

        public IPaintGridOuterDataProvider DataProvider { get; set; }

        public IPaintGridContainer Containers { get; set; }

        public List<PaintGridEventType> NeededEvents { get; set; }

        public ISecurityGrid SecurityGrid { get; set; }

        public bool IsNeedReverseNotify { get; set; }

        public event GridNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// The last accepted selection and the grid's block at that moment. Both are read again
        /// after every await in the request chain.
        /// </summary>
        Security _selectedSecurity = Security.BadSecurity;

        Block _gridBlock = Blocks.bad;

        /// <summary>
        /// True unless the parameters say otherwise. When true, the whole ordered list goes through
        /// RequestGoToQuotationPage. When false, only the new security is cast, with an empty list
        /// and a bad block.
        /// </summary>
        bool _isReplaceList = true;

        public GoToQuotationPageFunction(GoToQuatationPageParam parameters)
        {
            NeededEvents = new List<PaintGridEventType>();
            NeededEvents.Add(PaintGridEventType.SecuritySelected);
            // With null parameters, every flag stays false except _isReplaceList, which stays
            // true.
            if (parameters != null)
            {
                this._isFuturesSmallWindow = parameters.IsFuturesSmallWindow;
                this.IsInQuotationPage = parameters.IsInQuotationPage;
                this._isDiyWidget = parameters.IsDiyWidget;
                this._isFuturesMutiplesPage = parameters.IsFuturesMutiplesPage;
                this._isReplaceList = parameters.IsReplaceList;
            }

        }
        #region IPaintGridFunction Members

        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            if (type == PaintGridEventType.SecuritySelected)
            {
                if (_isDiyWidget) return;

                // Only a visible grid with a data provider reacts, so selections in hidden grids
                // never trigger navigation.
                if (SecurityGrid != null && (SecurityGrid as Widget).IsVisible && DataProvider != null)
                {
                    QuotationPageSecurityArgs args = e as QuotationPageSecurityArgs;
                    // Null, bad and unsupported securities are dropped here, so _selectedSecurity
                    // only changes to a valid security.
                    if (args != null && !Security.IsNullOrBad(args.SelectedSecurity) && !args.SelectedSecurity.isUnsurpport)
                    {
                        this._selectedSecurity = args.SelectedSecurity;
                        this._gridBlock = SecurityGrid.GridBlock;

                        GoToQuotationPage();
                    }
                }
            }
        }

        public void RemoveComponent()
        {
        }

        #endregion

        private void GoToQuotationPage()
        {
            try
            {
                _ownerWindow = WidgetExtension.GetOwnerWindow(SecurityGrid as Widget);

                // The feed is stopped only for grids outside the quotation page; a grid already on
                // that page, or in a futures small window, keeps streaming.
                if (!IsInQuotationPage && !_isFuturesSmallWindow)
                {
                    (SecurityGrid as Widget).StopDataFeed();
                }

                if (!Security.IsNullOrBad(_selectedSecurity))
                {
                    // Option strategy securities return here, before any page switch or list cast.
                    if (_selectedSecurity.Market == Markets.OptionStrategy) return;
                    _ownerWindow.MainWidget.GotoPage(PageNames.QuotationPage, null);
                }

                KeyboardElfResultCastArgs e = new KeyboardElfResultCastArgs();
                // These args are sent only when _isReplaceList is false. Otherwise the full list
                // is cast later by HandleGoToQuotationPage.
                e.BlockID = this._isReplaceList ? this._gridBlock : Blocks.bad;
                e.ListSecurity = new List<Security>();
                e.NewSecurity = _selectedSecurity;
                e.FromType = this._isReplaceList ? WhereFromType.ReplaceForMutiplesQuo : WhereFromType.ReplaceForMutiples;

                // A futures small window sends the cast to the primary layout window instead of
                // the grid's parent window.
                if(!this._isReplaceList) ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(e, _isFuturesSmallWindow ? LayoutWindowManager.PrimaryWindow : (SecurityGrid as Widget).ParentWindow);

                // Not awaited. Faults are logged by the continuation, and the catch below only
                // sees failures raised before the request's first await.
                if (SecurityGrid.DisplayedSecurities != null&& this._isReplaceList)
                {
                    RequestGoToQuotationPage().ContinueWith(t => APMLogger.AddQuoteExceptionAndLocal(t.Exception, "GoToQuotationPage.RequestGoToQuotationPage", ""), TaskContinuationOptions.OnlyOnFaulted);
                }
            }
            catch (Exception ee)
            {
                APMLogger.AddQuoteExceptionAndLocal(ee, "GoToQuotationPage.GoToQuotationPageFunction", "");
            }
        }

        private async Task RequestGoToQuotationPage()
        {
            // Nothing can be positioned without a valid block and a valid selection.
            if (this._gridBlock.IsBad || Security.IsNullOrBad(_selectedSecurity)) return;

            // Recent securities come from the user config list and then go through the sort path.
            if (this._gridBlock == Blocks.my_recent)
            {
                List<Security> securitites = UserConfig.Current.securities;
                GotoQuoationPageFromSortSecurities(this._gridBlock, securitites);
            }
            else if (this._gridBlock == Blocks.local_securities)
            {
                await GoToQuotationPageFromLocalSecurities();
            }
            else if (this._gridBlock == Blocks.my_favourite)
            {
                await GoToQuotationPageFromFavorite();

            }
            else if (this._gridBlock == Blocks.industry_type)
            {
                await GoToQuotationPageFromIndustry();
            }
            else if (Weldalio.Core.BlockExtension.isMarketBlock(this._gridBlock)|| this._gridBlock.isBlockStockId)
            {
                // Market and block-stock blocks ask the server for the block's list, using the
                // grid's current sort field and order.
                SortArgs gridSortArgs = new SortArgs(0,0,DataProvider.SortOrderType,DataProvider.SortField) ;
                SortedSecurityReply gridcollectionV2 = await BlockSecurityRequestManager.GetSortSecuritiesByBlockid(_gridBlock, gridSortArgs, (SecurityGrid as ISecuritySettable)?.Security);
                await HandleGotoSecurityListAsync(gridcollectionV2.securities, _gridBlock);
            }
            else if (this._gridBlock == Blocks.foreign_futures)
            {
                try
                {
                    // Foreign futures ignore the grid's sort and request the block ordered by
                    // QuoteFields.zero, descending. The grid's own sort is applied afterwards by
                    // GotoQuoationPageFromSortSecurities.
                    var gridcollectionV2 = await BlockSecurityRequestManager.GetSortSecuritiesByBlockid(Blocks.foreign_futures, new SortArgs(0, 0, SortOrder.Descending, QuoteFields.zero), null);
                    GotoQuoationPageFromSortSecurities(this._gridBlock, gridcollectionV2.securities);
                }
                catch (Exception e)
                {
                    Weldalio.Util.APMLogger.AddQuoteExceptionAndLocal(e, "SecurityGridWidget.request_go_to_quotation_page", "");
                }
            }
            else
            {
                // Awaited, so a failure in the fallback request reaches the caller's task.
                await GotoQuoationPageFromblock(this._gridBlock);
            }
        }

        async Task GotoQuoationPageFromblock(Block block)
        {
            // A bad block, a timeout or an empty reply ends here with no cast. Only a reply whose
            // total is above zero and whose securities list is non-empty is passed on.
            if (block.IsBad) return;
            SortArgs gridSortArgs = new SortArgs(0, 0, DataProvider.SortOrderType, DataProvider.SortField);
            SortedSecurityReply gridcollectionV2 = await BlockSecurityRequestManager.GetSortSecuritiesByBlockid(_gridBlock, gridSortArgs, (SecurityGrid as ISecuritySettable)?.Security);
            if (gridcollectionV2.isTimeOut)
            {
                LogHelper.Quote.LogWarn("Goto Quotation page request sorted collectionV2 request time out!");
                return;
            }
            else if (gridcollectionV2.total > 0)
            {
                if (gridcollectionV2.securities?.Count > 0)
                {
                    await HandleGotoSecurityListAsync(gridcollectionV2.securities, block);
                }
            }

        }

        async Task GotoQuoationPageFromSortSecurities(Block block, List<Security> securitites)
        {
            if (securitites == null || securitites.Count <= 0) return;
            // Sorting by QuoteFields.zero or by a local field needs no server round trip, so the
            // list is used in the order it already has.
            if (DataProvider.SortField.Equals(QuoteFields.zero) || DataProvider.SortField.IsLocal())
            {
                HandleGoToQuotationPage(block, securitites);
                return;
            }
            IBoardTypeSettable settable = SecurityGrid as IBoardTypeSettable;
            if (settable != null && settable.GetBordType() == board_type.PointareaQQ)
            {
                // QQ模拟交易，排序后列表里的股票数量可能不同，这里读取的股票列表为原始列表；
                Block blockTemp = new Block(block.id, SecurityGrid.DisplayName);
                // The temporary block keeps the id but takes the grid's display name.
                HandleGoToQuotationPage(blockTemp, securitites);
                return;
            }
            SortArgs gridSortArgs = new SortArgs(0, 0, DataProvider.SortOrderType, DataProvider.SortField);

            IEnumerable<DataResponseV2> dataCollectionV2Temp = await DataCenterWrap.RequestSortedSecuritiesV2(securitites, gridSortArgs);
            // A timed-out sort request logs a warning and drops the navigation.
            if (dataCollectionV2Temp.IsTimeOutResponse())
            {
                LogHelper.Quote.LogWarn("GotoQuoationPageFromSortSecurities request time out!");
                return;
            }

            // The raw responses are rebuilt into an ordered list with the same sort arguments, so
            // positions match the grid's order.
            SortedCollectionReplyData gridCollectionTemp = new SortedCollectionReplyData(dataCollectionV2Temp, gridSortArgs);
            await HandleGotoSecurityListAsync(gridCollectionTemp.securities, block);
        }

        async Task GoToQuotationPageFromLocalSecurities()
        {
            // For an unsorted or locally sorted grid, bad and unsupported entries are filtered out
            // of the local list. It is then sent under a block that carries the grid's display
            // name.
            if (DataProvider.SortField.Equals(QuoteFields.zero) || DataProvider.SortField.IsLocal())
            {
                List<Security> securities = new List<Security>();
                foreach (var item in SecurityGrid.LocalSecurities)
                {
                    if (!Security.IsNullOrBad(item) && !item.isUnsurpport)
                        securities.Add(item);
                }

                var block = new Weldalio.Core.Block(_gridBlock.id, SecurityGrid.DisplayName);
                HandleGoToQuotationPage(block, securities);
                return;
            }

            List<Security> localSecurities = SecurityGrid.LocalSecurities;
            // With no local list, the displayed securities are used as they are; otherwise the
            // local list goes through the sort path.
            if (localSecurities == null || localSecurities.Count == 0)
            {
                HandleGoToQuotationPage(this._gridBlock, SecurityGrid.DisplayedSecurities);
            }
            else
            {
                await GotoQuoationPageFromSortSecurities(this._gridBlock, localSecurities);
            }
        }

        private WatchListType GetCurrentWatchListType()
        {
            if (SecurityGrid is IPaintGridBusinessConfig configSettable)
            {
                return configSettable.CurrentSecurityGridConfig.CurrentWatchListType;
            }
            // Grids without a business config are treated as the Position watch list.
            return WatchListType.Position;
        }
        async Task GoToQuotationPageFromFavorite()
        {
            // When sorted by position_increase_daily, the grid's local list is used as it is, with
            // no server request.
            if (DataProvider.SortField.FieldID.Equals(QuoteFields.position_increase_daily.FieldID))
            {
                await HandleGotoSecurityListAsync(SecurityGrid.LocalSecurities, this._gridBlock);
                return;
            }
            // Otherwise the favourites for the current watch list are fetched sorted. The request
            // gets the owner window id, both widget flags and the grid's hash code as a string,
            // and the result is sorted again through the sort path.
            var result = await BlockSecurityRequestManager.GetSortSelfSecurities(GetCurrentWatchListType(), _ownerWindow?.ID, _isDiyWidget, _isFuturesSmallWindow, SecurityGrid.GetHashCode().ToString(), null);

            await GotoQuoationPageFromSortSecurities(this._gridBlock, result.securities);
        }

        async Task GoToQuotationPageFromIndustry()
        {
            // The industry list is built from securities related to the grid's own security, not
            // to the selected one.
            Security securitySelected = (SecurityGrid as ISecuritySettable).Security;

            // Bad inputs, a bad reply and an exception all fall back to the displayed securities
            // when any exist; otherwise nothing is cast.
            if (Security.IsNullOrBad(securitySelected) || DataProvider.SortField.IsBad)
            {
                if (SecurityGrid.DisplayedSecurities != null && SecurityGrid.DisplayedSecurities.Count > 0)
                {
                    HandleGoToQuotationPage(this._gridBlock, SecurityGrid.DisplayedSecurities);
                    return;
                }
                LogHelper.Quote.LogInfo("GoToQuotationPageFromIndustry selected security or sortfield bad!");
                return;
            }
            try
            {
                var res = await DataCenterWrap.RequestRelatedSecuritiesV2(securitySelected, 0, 0, DataProvider.SortField as QuoteField, DataProvider.SortOrderType);
                if (res.IsBad)
                {
                    if (SecurityGrid.DisplayedSecurities != null && SecurityGrid.DisplayedSecurities.Count > 0)
                    {
                        HandleGoToQuotationPage(this._gridBlock, SecurityGrid.DisplayedSecurities);
                    }
                    return;
                }
                SortedCollectionReplyData collection = new SortedCollectionReplyData(res);
                await HandleGotoSecurityListAsync(collection.securities, this._gridBlock);
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "GoToQuotationPageFromIndustry", "");
                if (SecurityGrid.DisplayedSecurities != null && SecurityGrid.DisplayedSecurities.Count > 0)
                {
                    HandleGoToQuotationPage(this._gridBlock, SecurityGrid.DisplayedSecurities);
                }
            }
        }

        async Task HandleGotoSecurityListAsync(List<Security> data, Block block)
        {
            if (data == null) return;
            Block newBlock = block;

            // For a JalsavanIndex security in an industry grid, the block is renamed with that
            // security's realtime name. If the lookup throws, a fixed label is used instead.
            if (block == Blocks.industry_type && SecurityGrid is ISecuritySettable gridSecuritySettable && gridSecuritySettable.Security.Market.Equals(Markets.JalsavanIndex))
            {
                var securities = new List<Security>() { gridSecuritySettable.Security };
                var fields = new List<QuoteField> { QuoteFields.security_name };
                var dataCollection = await DataCenterWrap.RequestRealtimeV2(securities, fields);
                RealtimeReplyData gridCollection = new RealtimeReplyData(dataCollection);
                try
                {
                    dataCollection.Reset();
                    string name = gridCollection.data[gridSecuritySettable.Security][QuoteFields.security_name].ValueAsString();
                    HandleGoToQuotationPage(new Block(block.id, name), data);
                }
                catch (Exception e)
                {
                    LogHelper.Quote.LogInfo(e.ToString());
                    HandleGoToQuotationPage(new Block(block.id, "关联板块"), data);
                }
            }
            else
            {
                // Industry, local and futures-multiples grids rename the block with the grid's
                // display name; other blocks are passed on unchanged.
                if (block == Blocks.industry_type || block == Blocks.local_securities || this._isFuturesMutiplesPage)
                {
                    newBlock = new Block(block.id, SecurityGrid.DisplayName);
                }
                HandleGoToQuotationPage(newBlock, data);
            }
        }

        private void HandleGoToQuotationPage(Block curBlock, List<Security> securities)
        {
            try
            {
                if (securities == null || Security.IsNullOrBad(_selectedSecurity))
                {
                    return;
                }
                var newSecurities = new List<Security>();

                // The grid's local list, with bad and unsupported entries filtered out, travels in
                // the args as defaultLocalSecurities. A null local list gives an empty one.
                foreach (var item in SecurityGrid.LocalSecurities ?? new List<Security>())
                {
                    if (!Security.IsNullOrBad(item) && !item.isUnsurpport)
                        newSecurities.Add(item);
                }

                // The selection must be in the list, otherwise IndexOf returns -1 and nothing is
                // cast. Example: selecting the third item of a five-item list gives pos 2, so
                // Index is 2 and NewSecurity is securities[2].
                int pos = securities.IndexOf(_selectedSecurity);
                KeyboardElfResultCastArgs e = new KeyboardElfResultCastArgs();
                if (securities != null && pos < securities.Count && pos >= 0)
                {                                      
                    e.NewSecurity = securities[pos];
                    e.Index = pos;
                    e.CurrentOrder = DataProvider.SortOrderType;
                    // AH_PREMIUM is passed on as QuoteFields.zero instead of as the sort id.
                    if (DataProvider.SortField.Equals(QuoteFields.AH_PREMIUM))
                    {
                        e.SortId = QuoteFields.zero;
                    }
                    else
                    {
                        e.SortId = DataProvider.SortField;
                    }
                    e.LinkSecurity = _selectedSecurity;
                    // In industry lists the link is the grid's own security rather than the
                    // selected one.
                    if (curBlock.Equals(Blocks.industry_type))
                    {
                        e.LinkSecurity = (SecurityGrid as ISecuritySettable).Security;
                    }
                    e.FromType = WhereFromType.GridPage;
                    e.Source = this;
                    e.TotalCount = DataProvider.TotalCount;
                    e.BlockID = curBlock;
                    e.ListSecurity = securities;

                    // For the Current, Self and VS3 watch-list types, FromType is replaced with a
                    // favourites value. Other types, including the Position default, keep
                    // GridPage.
                    var type = GetCurrentWatchListType();
                    if (type.Equals(WatchListType.Current))
                    {
                        e.FromType = WhereFromType.MyFavouriteCurrent;
                    }
                    else if (type == WatchListType.Self)
                    {
                        e.FromType = WhereFromType.MyFavourite;
                    } else if(type == WatchListType.VS3)
                    {
                        e.FromType = WhereFromType.MyFavouriteNew;
                    }

                    e.defaultSortField = DataProvider.DefaultSortField;
                    e.defaultSortOrder = DataProvider.DefaultSortOrderType;
                    e.defaultLocalSecurities = newSecurities;

                    // A minimized small window first wakes the main window; the cast then goes to
                    // the owner window.
                    if (_isFuturesSmallWindow)
                    {
                        if (_ownerWindow.WindowState == WindowState.Minimized)
                        {
                            AppService.ConsoleEvent.InvokeSmallWindowAwakeMainWindow();
                        }
       
                        ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(e, _ownerWindow);
                    }
                    else
                    {
                        // Other grids cast to their parent window, and fall back to the owner
                        // window when the grid has none.
                        if ((SecurityGrid as Widget).ParentWindow == null)
                        {
                            ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(e, _ownerWindow);
                        }
                        else
                        {
                            ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(e, (SecurityGrid as Widget).ParentWindow);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "HandleGoToQuotationPage", "");
            }
        }
    }
}

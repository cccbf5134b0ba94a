/*
 * A context-menu item and grid event handler that switch the owning layout window to the
 * multi-stock page and hand it a list of securities to show. Both entry points, the menu action
 * and the ToMultiStockPageEvent notification, make the first selected security current and switch
 * the page. With several securities selected, they then forward the selection itself as a local
 * block. With a single selection, they fetch the grid's block contents through
 * BlockSecurityRequestManager, using the grid's current sort. Fetched lists pass through
 * SetSecuritiesAsync, which picks a block label, and end in WeldalioRiseSecuritiesEvent, which
 * raises ShowLastPage on the owner window. The event path also turns the requested chart count
 * into a square grid size and raises ToMultiStockCountPage.
 */
namespace Weldalio.DataVisualization.Component
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using Weldalio.BusinessModule;
    using Weldalio.Core;
    using Weldalio.Core.Extension;
    using Weldalio.Interface;
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.UI.Controls;
    using Weldalio.UI.StandardWindows;
    using Weldalio.Util;
    using Jalsavan.Sdk;
    using Weldalio.DataModel.Business;
    using PageNames = Weldalio.Context.Misc.PageNames;

    /// <summary>
    /// 多股同列功能菜单
    /// </summary>
    public class MultiStockPageMenu : BaseSecurityGridMenuItem, IPaintGridFunction, IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister
    {
        /// <summary>
        /// 内容区菜单事件通知集
        /// </summary>
        public event GridNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// 菜单标识
        /// </summary>
        public PaintGridComponentType ComponentType
        {
            get
            {
                // Identifies this component to the grid as the multi-stock page function.
                return PaintGridComponentType.MultiStockPage;
            }
        }

        /// <summary>
        /// 公共数据类
        /// </summary>
        public IPaintGridOuterDataProvider DataProvider { get; set; }

        /// <summary>
        /// 容器
        /// </summary>
        public IPaintGridContainer Containers { get; set; }

        /// <summary>
        /// 所需事件
        /// </summary>
        public List<PaintGridEventType> NeededEvents { get; set; }

        /// <summary>
        /// 证券表对象
        /// </summary>
        public ISecurityGrid SecurityGrid { get; set; }

        /// <summary>
        /// 确认是否需要反向通知
        /// </summary>
        public bool IsNeedReverseNotify { get; set; } = true;

        /// <summary>
        /// 当前选中的证券
        /// </summary>
        private Security _currentSecurity = Security.BadSecurity;

        /// <summary>
        /// 窗口
        /// </summary>
        private LayoutWindow _ownerWindow;

        /// <summary>
        /// 初始化 <see cref="MultiStockPageMenu"/> class.
        /// </summary>
        public MultiStockPageMenu()
            : base("SecurityGrid.MultiStockPageFuture", string.Empty)
        {
            // Subscribes only to ToMultiStockPageEvent, the one type OnNotifyCustomizedEvent acts
            // on.
            this.NeededEvents = new List<PaintGridEventType> { PaintGridEventType.ToMultiStockPageEvent };
        }

        /// <summary>
        /// 是否应该显示菜单
        /// </summary>
        /// <returns>菜单项</returns>
        protected override bool ShouldShowMenuItem()
        {
            // The item is offered once anything is selected; ExecuteActionAsync still stops if the
            // first selected security is null or bad.
            return this.SelectedSecurities.Count > 0;
        }

        /// <summary>
        /// 执行菜单动作
        /// </summary>
        /// <returns>Task</returns>
        protected override async Task ExecuteActionAsync()
        {
            // 跳转到多股同列页
            LayoutWindow window = (this.SecurityGrid as Widget)?.GetOwnerWindow();
            // Without an owner window there is no page to switch to, so nothing happens, not even
            // the tracking action.
            if (window is null)
            {
                return;
            }

            // Stored in the field rather than a local so the final ShowLastPage arguments can
            // carry it as CurrentSecurity.
            this._currentSecurity = this.SelectedSecurities.FirstOrDefault();

            if (Security.IsNullOrBad(this._currentSecurity))
            {
                return;
            }

            // The page is switched before any securities are fetched or sent, so the list
            // delivered later by ShowLastPage arrives after the switch.
            window.MainWidget.GotoPage(PageNames.MultiStockPage);

            // Records a user action with a fixed id, left-button input and two text tags; it plays
            // no part in the data flow.
            BratenorControl.SendActionInPage(
                24985,
                Weldalio.Bratenor.BratenorKeyInput.NoneKey,
                Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                new string[] { "多股同列", "右键" });

            // Several rows selected: the selection itself goes out as the local_securities block
            // with no server request. For example, three selected rows are sent as three
            // securities with the first as current.
            if (this.SelectedSecurities?.Count > 1)
            {
                this.WeldalioRiseSecuritiesEvent(Blocks.local_securities, this.SelectedSecurities, this._currentSecurity);
                return;
            }

            // Single selection: the grid's whole block is requested around its current sort
            // position instead of sending just the one security.
            await this.RequestGoToMultiStockSecuritiesAsync(this._currentSecurity);
            await Task.CompletedTask;
            return;
        }

        /// <summary>
        /// Returns null when the grid doesn't implement IPaintGridBusinessConfig or has no current
        /// config.
        /// </summary>
        private PaintGridConfig GetCurrentPaintGridConfig()
        {
            if (this.SecurityGrid is IPaintGridBusinessConfig businessConfigContainer
                && businessConfigContainer.CurrentSecurityGridConfig is not null)
            {
                return businessConfigContainer.CurrentSecurityGridConfig;
            }

            return null;
        }
        /// <summary>
        /// Chooses a request by the grid's block. Each branch either passes the reply to
        /// SetSecuritiesAsync, raises the event directly, or returns without raising anything.
        /// Every exception is logged and swallowed, so an awaited call from this class does not
        /// throw.
        /// </summary>
        private async Task RequestGoToMultiStockSecuritiesAsync(Security security)
        {
            try
            {
                Block currBlock = this.SecurityGrid.GridBlock;
                this._ownerWindow = (this.SecurityGrid as Widget).GetOwnerWindow();
                // The grid's current sort start row, order and field are reused so the page lists
                // securities in the same order as the grid.
                int orderBegin = this.DataProvider.OrderBegin;
                SortOrder sortType = this.DataProvider.SortOrderType;
                Field sortField = this.DataProvider.SortField;

                // A 400-row window starting 200 rows before the grid's sort start. For example,
                // orderBegin 1000 gives rows 800 to 1200, and orderBegin 50 gives 0 to 400 because
                // the start is clamped at 0.
                SortArgs largeFontSortArgs = new SortArgs(Math.Max(0, orderBegin - 200), Math.Max(0, orderBegin - 200) + 400, sortType, sortField);

                // Favourites use the watch-list request with a 0-to-0 range instead of the 400-row
                // window, plus the watch-list type and origin flags from the grid config.
                if (currBlock == Blocks.my_favourite)
                {
                    SortArgs sortArgs = new SortArgs(0, 0, sortType, sortField);
                    var sortedSecurityReply = await BlockSecurityRequestManager.GetSortSelfSecurities(this.GetCurrentPaintGridConfig().CurrentWatchListType, this.SecurityGrid.WindowId, this.GetCurrentPaintGridConfig().IsFromDiyWidget, this.GetCurrentPaintGridConfig().IsFromFuturesSmallWindow, this.SecurityGrid.GetHashCode().ToString(), sortArgs);
                    await this.SetSecuritiesAsync(sortedSecurityReply.securities);
                }
                else if (currBlock == Blocks.my_recent || currBlock.isBlockStockId)
                {
                    var sortedSecurityReply = await BlockSecurityRequestManager.GetSortSecuritiesByBlockid(currBlock, largeFontSortArgs, null);

                    // An empty reply ends here without any event, so nothing is delivered to the
                    // page.
                    if (sortedSecurityReply.total <= 0)
                    {
                        return;
                    }

                    await this.SetSecuritiesAsync(sortedSecurityReply.securities);
                }
                else if (currBlock == Blocks.local_securities)
                {
                    List<Security> localSecurities = this.SecurityGrid.LocalSecurities;
                    // A local block with no local securities ends silently.
                    if (localSecurities == null || localSecurities.Count <= 0)
                    {
                        return;
                    }

                    // With a local sort field, the grid's local list is sent as it stands, without
                    // a server sort, under a block renamed to this menu item's Name.
                    if (largeFontSortArgs.sort_by.IsLocal())
                    {
                        var localBlock = new Block(currBlock.id, this.Name);
                        this.WeldalioRiseSecuritiesEvent(localBlock, localSecurities, this._currentSecurity);
                        return;
                    }

                    // Otherwise the server sorts the local list within the 400-row window.
                    var sortedSecurityReply = await BlockSecurityRequestManager.GetSortLocalSecurities(localSecurities, largeFontSortArgs);
                    await this.SetSecuritiesAsync(sortedSecurityReply.securities);
                }
                else if (currBlock == Blocks.industry_type)
                {
                    // The industry request is made relative to the given security, so a bad
                    // security or bad sort arguments stop it here.
                    if (Security.IsNullOrBad(security) || largeFontSortArgs.IsBad)
                    {
                        return;
                    }

                    var sortArgs = new SortArgs(0, 0, sortType, sortField);
                    var sortedSecurityReply = await BlockSecurityRequestManager.GetSortSecuritiesByBlockid(Blocks.industry_type, sortArgs, security);
                    await this.SetSecuritiesAsync(sortedSecurityReply.securities);
                }
                else if (currBlock.isMarketBlock())
                {
                    // Same 400-row window as above.
                    var sortArgs =
                        new SortArgs(
                            Math.Max(0, orderBegin - 200),
                            Math.Max(0, orderBegin - 200) + 400,
                            sortType,
                            sortField);
                    // Market blocks use a window built the same way as largeFontSortArgs.
                    var sortedSecurityReply = await BlockSecurityRequestManager.GetSortSecuritiesByBlockid(currBlock, sortArgs, null);
                    await this.SetSecuritiesAsync(sortedSecurityReply.securities);
                }
                else if (currBlock == Blocks.foreign_futures)
                {
                    var sortedSecurityReply = await BlockSecurityRequestManager.GetSortSecuritiesByBlockid(Blocks.foreign_futures, largeFontSortArgs, null);

                    // Only a timed-out reply is dropped; any other reply, even an empty one, goes
                    // on to SetSecuritiesAsync.
                    if (sortedSecurityReply.isTimeOut)
                    {
                        return;
                    }

                    await this.SetSecuritiesAsync(sortedSecurityReply.securities);
                }
                else
                {
                    // Any other block is requested only when the sort arguments are valid.
                    if (largeFontSortArgs.IsBad)
                    {
                        return;
                    }

                    SortArgs sortArgs = new SortArgs(Math.Max(0, orderBegin - 200), Math.Max(0, orderBegin - 200) + 400, sortType, sortField);
                    var sortedSecurityReply = await BlockSecurityRequestManager.GetSortSecuritiesByBlockid(currBlock, sortArgs, null);
                    await this.SetSecuritiesAsync(sortedSecurityReply.securities);
                }
            }
            catch (Exception ex)
            {
                // Logged with the method name and the full exception text; the caller is not told
                // of the failure.
                APMLogger.AddQuoteExceptionAndLocal(ex, nameof(MultiStockPageMenu) + "." + nameof(this.RequestGoToMultiStockSecuritiesAsync), ex.ToString() ?? "");
            }
        }

        /// <summary>
        /// Picks the block label for the page and raises ShowLastPage with the given list, or with
        /// the grid's own list when the given list is empty. Errors are logged and end the method
        /// without an event.
        /// </summary>
        private async Task SetSecuritiesAsync(List<Security> securities)
        {
            try
            {
                var gridSecurity = (this.SecurityGrid as ISecuritySettable).Security;
                Block block;
                // Industry block shown for a security in the tested market: the block label
                // becomes that security's name, fetched as a realtime quote.
                if (this.SecurityGrid.GridBlock == Blocks.industry_type
                    && gridSecurity.Market.Equals(Markets.JalsavanIndex))
                {
                    var dataResponseList = await DataCenterWrap.RequestRealtimeV2(gridSecurity, new List<QuoteField> { QuoteFields.security_name });
                    try
                    {
                        var replyData = new RealtimeReplyData(dataResponseList);
                        // Reset is called only after the reply has been read into
                        // RealtimeReplyData.
                        dataResponseList.Reset();
                        var securityName = replyData.data[gridSecurity][QuoteFields.security_name].ValueAsString();
                        // In this branch the given list is sent as is, even when empty; the local
                        // fallback below applies only in the other branch.
                        this.WeldalioRiseSecuritiesEvent(new Block(this.SecurityGrid.GridBlock.id, securityName), securities, this._currentSecurity);
                    }
                    catch (Exception ex)
                    {
                        // A failure reading the name is logged here, and no event is raised.
                        APMLogger.AddQuoteExceptionAndLocal(ex, nameof(MultiStockPageMenu) + "." + nameof(this.SetSecuritiesAsync), string.Empty);
                    }
                }
                else
                {
                    block = this.SecurityGrid.GridBlock;
                    if (block == Blocks.local_securities)
                    {
                        // The local block is relabelled with the grid's DisplayName so the page
                        // can show it by name.
                        block = new Block(this.SecurityGrid.GridBlock.id, this.SecurityGrid.DisplayName);
                    }

                    if (securities == null || securities.Count == 0)
                    {
                        // With an empty or null reply, the grid's LocalSecurities are sent
                        // instead, minus null, bad and unsupported entries. For example, five
                        // local rows with one bad entry send four.
                        var lastSecurities = this.SecurityGrid.LocalSecurities.Where(item => !Security.IsNullOrBad(item) && !item.isUnsurpport).ToList();
                        this.WeldalioRiseSecuritiesEvent(block, lastSecurities, this._currentSecurity);
                    }
                    else
                    {
                        this.WeldalioRiseSecuritiesEvent(block, securities, this._currentSecurity);
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, nameof(MultiStockPageMenu) + "." + nameof(this.SetSecuritiesAsync), string.Empty);
            }
        }

        /// <summary>
        /// Runs synchronously on the UI dispatcher. It builds the ShowLastPage arguments from the
        /// block, list, current security and the grid's current sort order and field. Nothing is
        /// raised when the grid has no owner window.
        /// </summary>
        private void WeldalioRiseSecuritiesEvent(Block block, List<Security> securities, Security currentSecurity)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var window = (this.SecurityGrid as Widget)?.GetOwnerWindow();

                var args = new LastSecuritiesArgs() { Block = block, LastSecurities = securities, CurrentSecurity = currentSecurity, SortOrder = this.DataProvider.SortOrderType, SortFiled = this.DataProvider.SortField };
                if (window is null)
                {
                    return;
                }

                window.WeldalioRaiseEvent(LayoutWindow.RaseEventType.ShowLastPage, args);
            });
        }

        /// <summary>
        /// 事件通知
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <param name="e">事件数据</param>
        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            // Other event types are ignored. The handler goes on without this method waiting for
            // it, and its exceptions are logged inside it.
            if (type == PaintGridEventType.ToMultiStockPageEvent)
            {
                this.HandleMultiStockPageEvent(e);
            }
        }

        /// <summary>
        /// For MultiStockPageArgs, switches the page, sends the securities and then sets the page's
        /// grid size. Other argument types only update _currentSecurity.
        /// </summary>
        private async Task HandleMultiStockPageEvent(DataGridBaseEventArgs e)
        {
            try
            {
                // A copy of the current selection, so later selection changes don't alter the list
                // being sent.
                var blocks = new List<Security>((this.SecurityGrid as ISecurityGridSelectionInterface)?.SelectedSecurities);

                var securities = blocks?.FirstOrDefault();

                // A first selection in the OptionStrategy market stops the whole action before the
                // page is touched.
                if (securities?.Market == Markets.OptionStrategy)
                {
                    return;
                }

                if (blocks != null)
                {
                    this._currentSecurity = blocks.FirstOrDefault();
                }

                if (Security.IsNullOrBad(this._currentSecurity))
                {
                    return;
                }

                // Only MultiStockPageArgs carries the requested chart count; other argument types
                // stop here after updating _currentSecurity.
                if (e is MultiStockPageArgs args)
                {
                    LayoutWindow window = (this.SecurityGrid as Widget)?.GetOwnerWindow();
                    if (window is null)
                    {
                        return;
                    }

                    // Size and tracking label are both derived from the same requested count
                    // before the page switch.
                    int gridNumber = this.GetGridNumber(args.Number);
                    this.LogMultiStockAction(args.Number);

                    window.MainWidget.GotoPage(PageNames.MultiStockPage);

                    // Exactly one selected: the grid's block is fetched around its sort position.
                    // Otherwise, with two or more, since an empty selection has already returned,
                    // the selection is sent as the local_securities block.
                    if (blocks is not null && blocks.Count == 1)
                    {
                        await this.RequestGoToMultiStockSecuritiesAsync(this._currentSecurity);
                    }
                    else
                    {
                        this.WeldalioRiseSecuritiesEvent(Blocks.local_securities, blocks, this._currentSecurity);
                    }

                    // Raised after the securities step, and for a single selection only after its
                    // request completes. Rows and columns are equal, so a Number of 16 gives a 4
                    // by 4 grid.
                    window.WeldalioRaiseEvent(LayoutWindow.RaseEventType.ToMultiStockCountPage, new MutiStockCountChangeArgs() { col = gridNumber, row = gridNumber });
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, nameof(MultiStockPageMenu) + "." + nameof(this.HandleMultiStockPageEvent), ex.ToString() ?? "");
            }
        }

        /// <summary>
        /// Maps a tile count to the side of a square grid: 9 to 3, 16 to 4, 25 to 5, and any other
        /// value to 2.
        /// </summary>
        private int GetGridNumber(int argsNumber)
        {
            int gridNumber;
            switch (argsNumber)
            {
                case 9:
                    gridNumber = 3;
                    break;
                case 16:
                    gridNumber = 4;
                    break;
                case 25:
                    gridNumber = 5;
                    break;
                default:
                    gridNumber = 2;
                    break;
            }

            return gridNumber;
        }

        private void LogMultiStockAction(int argsNumber)
        {
            // The label follows the same cases as GetGridNumber, with any other count logged as
            // the 4-chart button.
            string bigButtonName;
            switch (argsNumber)
            {
                case 9:
                    bigButtonName = "9图";
                    break;
                case 16:
                    bigButtonName = "16图";
                    break;
                case 25:
                    bigButtonName = "25图";
                    break;
                default:
                    bigButtonName = "4图";
                    break;
            }

            // Records the action with Ctrl reported as pressed, no mouse input, and the button
            // label as the first tag.
            BratenorControl.SendActionInPage(24975, new Weldalio.Bratenor.BratenorKeyInput { Ctrl_press = true }, Weldalio.Bratenor.BratenorMouseInput.NoneMouse, new string[] { bigButtonName, "多股同列" });
        }

        /// <summary>
        /// No cleanup is done; the grid and window references stay set.
        /// </summary>
        public void RemoveComponent()
        {

        }
    }
}

/*
 * Shows one page of a block's securities ranking in a grid and keeps it current. A page update
 * first asks the data center for the block's securities, sorted by _sortField in _sortOrder, and
 * stores them in _securities. It then fetches a snapshot of every column field for those
 * securities and writes it into _dataTable on the UI thread, and afterwards rebuilds push
 * subscriptions so pushed values patch the matching rows. Updates are started by the grid's
 * refresh event, by the global timer registered on Loaded, and by StartDataFeed, while
 * StopDataFeed pauses the timer, empties the list and stops pushes. Selecting a row broadcasts its
 * security to other plugins, double-clicking opens it on the quotation page, and subclasses supply
 * the columns through _dataColumns and call Refresh to build the table.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UGC.Service;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ITimerCallBackSettable = Weldalio.Core.ITimerCallBackSettable;
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.Table;
using SortArgs = Weldalio.Core.SortArgs;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 常规复杂数据版涨幅榜基类
    /// </summary>
    /// <typeparam name="TOptions"></typeparam>
    internal abstract class BaseSummaryRank<TOptions, TGeneralSettings, TSecureSettings> : MTPluginBase<TOptions, TGeneralSettings, TSecureSettings>, ITimerCallBackSettable, IBlockSettable, IDisposable
        where TOptions : PluginSettingsObject<TGeneralSettings, TSecureSettings>
        where TGeneralSettings : IPluginGroupSettings, new()
        where TSecureSettings : new()
    {
        #region 成员变量
        /// <summary>
        /// Set by the first Dispose(bool) call so that later calls return at once.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Column name that the selection, double-click and push handlers read to find the security
        /// of a row.
        /// </summary>
        public const string SecurityCode = "SecurityCode";

        /// <summary>
        /// 成分股版块
        /// </summary>
        private Block _block = Blocks.sh_sz_a;

        /// <summary>
        /// 必须先排序
        /// </summary>
        public bool is_sort_default_header { get; set; } = true;
        /// <summary>
        /// 整个复杂版的逻辑是否被封装了
        /// </summary>
        public override bool isLogicSealMember { get; set; } = true;

        /// <summary>
        /// 主线程的取消操作流程
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = null;

        /// <summary>
        /// 证券列表
        /// </summary>
        protected ConcurrentQueue<Security> _securities = new ConcurrentQueue<Security>();
        #endregion

        /// <summary>
        /// ConstructInit builds the grid and wires its events, so they exist before any data call
        /// can reach them.
        /// </summary>
        public BaseSummaryRank(Plugin.Interface.PluginDirectorBase director, string pluginGuid) : base(director, pluginGuid) { ConstructInit(); }

        #region 成员属性
        /// <summary>
        /// Supplied by each subclass; it decides the grid columns, the fields fetched in each
        /// snapshot and the fields subscribed for pushes, because _rankListFields re-reads it on
        /// every enumeration.
        /// </summary>
        protected abstract List<RankDataColumn> _dataColumns { get; }

        /// <summary>
        /// 插件的成分股版块
        /// </summary>
        public Block block
        {
            get { return _block; }
            set
            {
                // An unchanged block is ignored so the feed is not restarted for nothing; while
                // the stored block is null, any value, even null, is stored.
                if (_block != null && _block == value)
                    return;
                // The block is stored even while hidden, because RequestSortData reads block.id on
                // the next request.
                _block = value;

                // 若未显示该插件则不刷新
                if (!IsVisible)
                    return;
                // A visible plugin restarts at once so the grid shows the new block's ranking.
                RestartDataFeed();
            }
        }

        /// <summary>
        /// 查询和客户端定制的字段
        /// </summary>
        private List<Core.Protocols.DataPushJob> _pushJobs = new List<Core.Protocols.DataPushJob>();

        /// <summary>
        /// 排序方式
        /// </summary>
        protected SortOrder _sortOrder = SortOrder.Desc;

        /// <summary>
        /// 排序字段
        /// </summary>
        protected Field _sortField = QuoteFields.rise_percentage;

        #endregion


        #region 公共方法
        /// <summary>
        /// 1.响应行情数据。
        /// 2.响应市场行情绑定导致的市场切换时的行情。
        /// </summary>
        /// <param name="args"></param>
        public override void CastMessage(PluginMessageArgs args)
        {
            // Only security messages are forwarded, to every plugin through PluginsManagerCenter;
            // other message types stop here.
            if (args is PluginSecurityArgs)
                PluginsManagerCenter.CastToAllBusinesses(args);
        }

        public override void MarketChanged(string market)
        {

        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {

        }

        /// <summary>
        /// The shared timer is resumed before the row check, so periodic refreshes come back even
        /// when the grid has no rows yet and no page is requested now.
        /// </summary>
        public override async void StartDataFeed()
        {

            GlobalTimers.Instance.ContinueTimer(this);

            if (_rankDataGrid.RowCount == 0)
                return;

            // Requests the page the grid currently shows, from its row count and first visible row
            // index.
            await RequestData(_rankDataGrid.RowCount, _rankDataGrid.BeginRowIndex);
        }

        public override void StopDataFeed()
        {
            // Pausing the timer ends periodic requests, and ResetPushJobs stops updates for the
            // old page.
            GlobalTimers.Instance.PauseTimer(this);
            _securities.Clear();
            ResetPushJobs();
        }

        /// <summary>
        /// Called by GlobalTimers at the interval registered in Loaded; it requests without a
        /// cancellation token, so a grid refresh cannot cancel it.
        /// </summary>
        public virtual async void TimerElapedCallBack()
        {
            if (_rankDataGrid.RowCount == 0)
                return;
            await RequestData(_rankDataGrid.RowCount, _rankDataGrid.BeginRowIndex);
        }


        #endregion

        #region 私有方法

        /// <summary>
        /// The grid is also the plugin's content, and its events start page requests and selection
        /// handling.
        /// </summary>
        RankDataGrid _rankDataGrid;

        /// <summary>
        /// Table behind the grid; rows are written by index in ranking order for snapshots, and
        /// matched by security for pushes.
        /// </summary>
        DataTable _dataTable;

        /// <summary>
        /// 刷新，添加列之后该方法必须添加
        /// </summary>
        protected void Refresh()
        {
            // _dataTable is assigned nowhere else, so this must run before the first data arrives,
            // or the fill methods have no table to write into.
            _dataTable = _rankDataGrid.Init(_dataColumns);
        }

        private void ConstructInit()
        {
            _rankDataGrid = new RankDataGrid();

            _rankDataGrid.RefreshUIHandle += RankDataGrid_RefreshUIHandle;
            _rankDataGrid.SelectedChangedHandle += RankDataGrid_SelectedChangedHandle;
            _rankDataGrid.DoubleClickHandle += RankDataGrid_DoubleClickHandle;

            MTPluginContent = _rankDataGrid;

            // Timer registration follows the visual tree: Loaded registers with GlobalTimers, and
            // Unloaded unregisters.
            Loaded += BaseSummaryRank_Loaded;
            Unloaded += BaseSummaryRank_Unloaded;
        }

        private void BaseSummaryRank_Unloaded(object sender, RoutedEventArgs e)
        {
            GlobalTimers.Instance.UnRegistry(this);
        }

        private void BaseSummaryRank_Loaded(object sender, RoutedEventArgs e)
        {
            // Outside a docking layout, the title bar context menu is removed.
            if (!IsDockingLayout)
                MTPluginTitleBar.SetContextMenu(null);
            // Registers for timer callbacks with the argument 8; StartDataFeed and StopDataFeed
            // only resume and pause this registration.
            GlobalTimers.Instance.Registry(this, 8);
        }

        /// <summary>
        /// Each refresh cancels and disposes the previous token source before making a new one, so
        /// an older run that reaches a cancellation check in RequestData returns false. Row count
        /// and start index are copied before the work moves to the thread pool.
        /// </summary>
        private async void RankDataGrid_RefreshUIHandle(object sender, RefreshEventArgs e)
        {
            int rowCount = e.RowCount;
            int beginIndex = e.BeginIndex;
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();

            CancellationToken token = _cancellationTokenSource.Token;
            // Task.Run with a token already cancelled by a newer refresh throws
            // TaskCanceledException, which is swallowed because that newer refresh has taken over.
            try
            {
                // RequestData runs on the thread pool, and BeginRowIndex is set to the new start
                // only after it succeeds, through Dispatcher.Invoke on the UI thread.
                await Task.Run(async () =>
                {
                    if (await RequestData(rowCount, beginIndex, token))
                        Dispatcher.Invoke(() =>
                        {
                            if (sender is RankDataGrid instance)
                                instance.BeginRowIndex = beginIndex;
                        });
                }, token);
            }
            catch (TaskCanceledException) { }
        }

        private void RankDataGrid_DoubleClickHandle(object sender, SelectedInfoArgs e)
        {
            // Rows without a code are ignored, and so are codes that Security.FromString cannot
            // turn into a valid security.
            if (e.SelectedRow.IsNull(SecurityCode))
                return;
            Security sec = Security.FromString(e.SelectedRow[SecurityCode].ToString());

            if (Security.IsNullOrBad(sec))
                return;
            // 设置当前使用者输入设备为键盘（默认），在鼠标双击事件中手动设置为鼠标
            KeyboardElfResultCastArgs keyboardElfResultCastArgs = new KeyboardElfResultCastArgs()
            {
                new_security = sec
            };
            // Records the double-click as a mouse action for the quotation page, switches to that
            // page, then sends the security through keyboard_elf_result_cast on the main window.
            BratenorData.add_cur_to_module_op(PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.DoubleClick);
            ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
            ConsoleCommands.keyboard_elf_result_cast.Execute(keyboardElfResultCastArgs, Application.Current.MainWindow);
        }

        private void RankDataGrid_SelectedChangedHandle(object sender, SelectedInfoArgs e)
        {
            if (e.SelectedRow.IsNull(SecurityCode))
                return;
            Security sec = Security.FromString(e.SelectedRow[SecurityCode].ToString());

            if (Security.IsNullOrBad(sec))
                return;

            // A selection becomes a PluginSecurityArgs with ConditionCallBack, which CastMessage
            // forwards to all plugins.
            PluginSecurityArgs msg = new PluginSecurityArgs(this, PluginSecurityArgs.ConditionCallBack)
            {
                CastSecurity = sec
            };
            CastMessage(msg);
        }


        /// <summary>
        /// 是否已停止排序监控、价格监控、设置价格监控表格值
        /// </summary>
        /// <returns></returns>
        private async Task<bool> RequestData(int rowCount, int beginIndex, CancellationToken? token = null)
        {
            // Runs the page update in order: stop old pushes, load the sorted page into
            // _securities, fetch a snapshot of all column fields, and fill the table on the UI
            // thread. The token is checked only between steps, so a request already started still
            // completes. Returns true only after the rows are written.
            try
            {
                // Subscriptions for the previous page are stopped before the page is replaced; the
                // finally block creates new ones.
                ResetPushJobs();
                if (token?.IsCancellationRequested ?? false)
                    return false;
                if (!await RequestSortData(rowCount, beginIndex))
                    return false;

                if (token?.IsCancellationRequested ?? false)
                    return false;
                // A null reply, from a hidden plugin or an empty page, ends the run as failed.
                var realtimeReplyData = await RequestSpecificData(_securities);
                if (realtimeReplyData == null)
                    return false;
                // Invoke blocks until FillToDataTable has finished, so true is returned only after
                // the table is filled.
                Dispatcher.Invoke(() =>
                {
                    FillToDataTable(realtimeReplyData);
                    return;
                });
                return true;
            }
            catch (OperationCanceledException)
            {
                // 更换龙虎榜类型的property时
                return false;
            }
            catch (ObjectDisposedException)
            {
                // 更换龙虎榜类型的property时
                return false;
            }
            catch (Exception e)
            {
                // Any other error is logged and counted as failure, so errors here do not reach
                // the async void callers.
                Logger.Error(e.ToString(), true);
                return false;
            }
            finally
            {
                // Runs on every exit, success or failure: SubScribeData is handed to
                // RefreshWithoutLagging.ExecuteLatest with 500, so subscriptions are rebuilt for
                // whatever _securities holds afterwards.
                RefreshWithoutLagging.ExecuteLatest(SubScribeData, this, 500);
            }
        }

        /// <summary>
        /// 请求排序数据
        /// </summary>
        /// <param name="rowCount"></param>
        /// <param name="beginIndex"></param>
        /// <returns></returns>
        protected virtual async Task<bool> RequestSortData(int rowCount, int beginIndex)
        {
            // Asks for rowCount securities starting at beginIndex in the block's ranking; with
            // beginIndex 40 and rowCount 20, the page covers positions 40 to 59.
            var sortArgs = new SortArgs(beginIndex, rowCount, _sortOrder, _sortField);

            SortedCollectionReplyData sortedReplyData = new SortedCollectionReplyData
                    (await (NewProtocol.DataCenter).RequestSortedCollectionV2(block.id, sortArgs), sortArgs);
            // An empty reply fails and leaves _securities unchanged.
            if (sortedReplyData.securities.Count == 0)
                return false;

            // Only a page that starts at or beyond the total counts as failed; a partial page, for
            // example total 95 and rows 90 to 109, is still used.
            if (sortedReplyData.total <= beginIndex)
                return false;

            // Only a usable page replaces the stored list, kept in the reply's order, which
            // FillToDataTable uses for row positions.
            SetSecurities(sortedReplyData.securities);

            return true;
        }

        /// <summary>
        /// 指定拿什么字段的数据
        /// </summary>
        /// <param name="securities"></param>
        /// <returns></returns>
        private async Task<RealtimeReplyDataWithCache> RequestSpecificData(IEnumerable<Security> securities)
        {
            // Returns null instead of sending a request when hidden or when the page is empty;
            // RequestData treats null as failure.
            if (!IsVisible)
                return null;

            if (!securities.Any())
                return null;

            // The request fields are the column fields plus prev_close, and the reply wrapper is
            // built with the same list.
            List<QuoteField> requestFields = new List<QuoteField>();
            requestFields.AddRange(_rankListFields);
            requestFields.Add(QuoteFields.prev_close);
            var responseWithCache = await (NewProtocol.DataCenter).RequestRealTimeV2WithCache(securities, requestFields);
            var realtimeReplyData = new RealtimeReplyDataWithCache(responseWithCache, requestFields);
            // The raw response is reset only after RealtimeReplyDataWithCache has been built from
            // it.
            responseWithCache.RealTimeResponse.Reset();
            return realtimeReplyData;
        }

        /// <summary>
        /// 填充数据
        /// </summary>
        /// <param name="reply"></param>
        private void FillToDataTable(RealtimeReplyDataWithCache reply)
        {
            // Rows are filled from the top in _securities order, and a security missing from the
            // reply is skipped without using a row. With three rows and securities A, B, C and D,
            // where B has no data, the rows get A, C and D.
            int i = 0;

            foreach (var security in _securities)
            {
                // 当前行超出df行数时退出
                if (i >= _dataTable.Rows.Count)
                    break;

                if (!reply.Data.Keys.Contains(security))
                    continue;

                var fieldValueItem = reply.Data[security];
                var dr = _dataTable.Rows[i];
                SetRow(security, dr, fieldValueItem);

                i++;
            }
        }

        /// <summary>
        /// 设置df行值
        /// </summary>
        /// <param name="item"></param>
        /// <param name="dr"></param>
        /// <param name="newSnapshot"></param>
        private void SetRow(Security security, DataRow dr, Dictionary<Field, object> fieldValueItem)
        {
            // Each column is set from the value of its own field; a field with no value leaves
            // that cell as it was.
            foreach (var dataField in _dataColumns)
            {
                QuoteField dataQuoteField = dataField.Field as QuoteField;

                if (!fieldValueItem.TryGetValue(dataQuoteField, out object value))
                    continue;

                // The code column holds the security string with the brush key from
                // Helpers.GetSelfStockBrushColorKey, not a formatted value.
                if (dataQuoteField == QuoteFields.full_code)
                {
                    string newStockBrushColorKey = Helpers.GetSelfStockBrushColorKey(security);
                    dr[dataField.ColumnName] = new SecurityRankItemDataValue(security.ToString(), newStockBrushColorKey);
                    continue;
                }

                // 通过内部自动判断列除去了一些不需要特殊处理的列
                if (!FieldConvertors.TextMap.TryGetValue(dataQuoteField, out FieldValueFormat format))
                    continue;

                // A column needs both a text format and a color key; if either map lacks its
                // field, the cell is left unchanged.
                if (!FieldConvertors.ColorMap.TryGetValue(dataQuoteField, out FieldValueColor colorKey))
                    continue;

                // 内部已经包含改变UI的操作，这需要在UI线程操作
                dr[dataField.ColumnName] = new SecurityRankItemDataValue(FieldTextConverter.Convert(security, dataQuoteField, fieldValueItem, format), FieldColorKeyCoverter.Convert(security, dataQuoteField, fieldValueItem, colorKey));
            }
        }

        /// <summary>
        /// 设置推送数据
        /// </summary>
        /// <param name="widget"></param>
        private void SubScribeData(Widget widget)
        {
            // Holds the _pushJobs lock for the whole rebuild; ResetPushJobs takes the same lock
            // again, which Monitor allows on the same thread.
            lock (_pushJobs)
            {
                ResetPushJobs();
                // When hidden, the old jobs are stopped and no new ones are made.
                if (IsVisible)
                {
                    if (_securities == null || _securities.Count == 0)
                        return;
                    // Every returned job is kept so ResetPushJobs can stop it later, and each one
                    // sends its pushes to HandlePushedData.
                    foreach (var job in NewProtocol.DataCenter.SubscribeRealtimeV2(_securities, _rankListFields))
                    {
                        _pushJobs.Add(job);
                        job.Pushed += HandlePushedData;
                    }
                }
            }
        }

        /// <summary>
        /// 处理推送数据
        /// </summary>
        /// <param name="job"></param>
        /// <param name="rspV2"></param>
        private void HandlePushedData(DataPushJob job, Core.Protocols.DataResponse rspV2)
        {
            // The decoded data is written on the UI thread through
            // Application.Current.Dispatcher.Invoke, which blocks this handler until the table is
            // updated.
            var pushData = new Weldalio.Api.Quotes.GenericSubscribePushData(rspV2 as Core.Protocols.DataResponseV2, _rankListFields.ToList());
            Application.Current.Dispatcher.Invoke(new Action<Weldalio.Api.Quotes.GenericSubscribePushData>(FillPushDataToDataTable), pushData);
        }

        /// <summary>
        /// 将推送数据填充到表格
        /// </summary>
        /// <param name="pushData"></param>
        private void FillPushDataToDataTable(Weldalio.Api.Quotes.GenericSubscribePushData pushData)
        {
            // Pushed items are matched to rows by code, not by position; items without full_code
            // or without a matching row are dropped. Each item scans the whole table.
            foreach (var fieldValueItem in pushData.data)
            {
                if (!fieldValueItem.TryGetValue(QuoteFields.full_code, out object fullCode))
                    continue;

                Security security = Security.FromString(fullCode.ValueAsString());
                var dr = _dataTable.AsEnumerable().FirstOrDefault(r => r.Field<SecurityRankItemDataValue>(SecurityCode)?.m_value == fullCode.ToString());
                if (dr != null)
                    SetRow(security, dr, fieldValueItem);
            }
        }

        /// <summary>
        /// 关掉推送数据
        /// </summary>
        private void ResetPushJobs()
        {
            // Stops and forgets every job; called before each page request, when the feed stops
            // and at the start of each resubscribe.
            lock (_pushJobs)
            {
                _pushJobs?.Stop();
                _pushJobs?.Clear();
            }
        }

        /// <summary>
        /// Column fields cast to QuoteField, read afresh from _dataColumns on each enumeration;
        /// used for both snapshot requests and subscriptions.
        /// </summary>
        private IEnumerable<QuoteField> _rankListFields => _dataColumns.Select(item => item.Field as QuoteField);

        /// <summary>
        /// Replaces the stored page by clearing the queue and then enqueuing in the given order,
        /// which keeps the ranking order for row filling.
        /// </summary>
        protected void SetSecurities(List<Security> values)
        {
            _securities.Clear();
            foreach (var item in values)
                _securities.Enqueue(item);
        }
        #endregion


        #region IDispose
        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Releases managed state, then tells the GC that no finalizer needs to run for this
            // object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放子类继承的资源，必须先释放子类继承而来的资源
		///
        /// 通过释放非托管的资源
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                // The token source is released only when disposing is true.
                _cancellationTokenSource?.Dispose();
            }

            _disposed = true;
        }
        #endregion
    }
}

/*
 * Keeps the data side of the table. It loads securities and field values through IRequestService,
 * turns the service's data pool into per-column cells for the visible page, applies pushed values
 * to existing cells, and sets alert bells on security-name cells. StartRequestAsync runs one load:
 * stop push, fetch securities (re-sorted by web data when the business asks), store them in the
 * mediator, request field data, then resubscribe. Request ids let a newer load abandon an older
 * one. Request-service events pass through OnTableDataEventChanged before reaching
 * TableDataEventChanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk.Datas;
using Weldalio.Util;
using Weldalio.Sdk.StockWarn;
using Weldalio.Sdk.Apm;
using System;
using Weldalio.DataModel.Business;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using System.Threading;
using SortArgs = Weldalio.Core.SortArgs;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// Table数据同步缓存
    /// 负责：当Table自己开始请求数据、退订、订阅、处理推送数据
    /// </summary>
    public class WeldalioTableData : ITableDataInterface, IDisposable
    {
        /// <summary>
        /// Backing field for RequestService; the property setter also hands the service this
        /// object's request event handler.
        /// </summary>
        private IRequestService _requestService;

        /// <summary>
        /// Copied from the mediator during StartRequestAsync.
        /// </summary>
        public int TotalDataRowCount { get; set; }

        public List<DisplayColumnData> CurrentPageDataColumns { get; set; } = new List<DisplayColumnData>();

        /// <summary>
        /// Reads straight through to the mediator on every access.
        /// </summary>
        public Dictionary<string, List<DisplayColumnData>> OtherAreaColumnDatas => _tableMediator.OtherAreaColumnDatas;

        /// <summary>
        /// The look the table gives its cells (font size).
        /// </summary>
        public CellDataStyle CellDataStyle { get; } = new CellDataStyle();

        /// <summary>
        /// The table that owns the cells, handed to each one.
        /// </summary>
        public ICellDataHandler CellDataHandler { get; set; }

        /// <summary>
        /// The serial-number column of a list the user orders (favourites, self blocks).
        /// </summary>
        public bool ShowSerialNumberAdd { get; set; }
        /// <summary>
        /// One-slot semaphore around the swap of _dataDictionary and CurrentPageDataColumns in
        /// GetDataFromDataPoolAsync.
        /// </summary>
        private System.Threading.SemaphoreSlim _semaphoreInitDataDictionary = new System.Threading.SemaphoreSlim(1, 1);
        /// <summary>
        /// Current page cells, keyed by column field and then by security; UpdateBellType finds
        /// security-name cells here.
        /// </summary>
        private Dictionary<FieldIdData, Dictionary<Core.Security, CellDataBase>> _dataDictionary = new Dictionary<FieldIdData, Dictionary<Core.Security, CellDataBase>>();
        private IMediator _tableMediator { get; set; }

        /// <summary>
        /// The table-facing event; SetEventHandler replaces it instead of adding to it.
        /// </summary>
        public System.Action<WeldalioTableEventArgs> TableDataEventChanged { get; set; }
        /// <summary>
        /// Handler given to the request service; the constructor adds OnTableDataEventChanged so
        /// service events are filtered before reaching TableDataEventChanged.
        /// </summary>
        public System.Action<WeldalioTableEventArgs> TableDataRequestEvent { get; set; }
        public IRequestService RequestService
        {
            get => _requestService;
            set
            {
                _requestService = value;
                // The service receives the delegate TableDataRequestEvent holds at this moment.
                // Delegates are immutable, so handlers added to the property afterwards do not
                // reach the service.
                _requestService.SetEventHandler(TableDataRequestEvent);
            }
        }

        /// <summary>
        /// This subscribes to the tables' alert service. Dispose does not unsubscribe, so the
        /// service keeps this instance reachable.
        /// </summary>
        public WeldalioTableData(IMediator mediator)
        {
            _tableMediator = mediator;
            // Added in the constructor, before any RequestService can be assigned, so the delegate
            // handed to the service always includes this filter.
            TableDataRequestEvent += OnTableDataEventChanged;
            // The tables' alert service relays the alert controller's triggered and flashing
            // alerts (the context's IStockWarnManager) as one state change.
            var warnService = TableServiceProvider.Instance.StockWarnService;
            // With no alert service, security-name bells are never updated.
            if (warnService != null)
            {
                // The service's alert type is cast to the context's ImageType here, and
                // UpdateBellType later casts it to the table's ImageType.
                warnService.WarnStateChanged += (security, type) => Do_ResultTriggered(new AlertEventArgs(security, (Weldalio.Context.Misc.ImageType)type));
            }
        }
        private void OnTableDataEventChanged(WeldalioTableEventArgs args)
        {
            // Only update, data-return and column-clean messages are forwarded; every other
            // message type stops here.
            if (args.MessageType == WeldalioTableEventMessageType.UpdateRequestData || args.MessageType == WeldalioTableEventMessageType.UpdatePushData)
            {
                // Update messages carry a Dictionary<Security, Dictionary<Field, object>> in
                // Args1; those with no securities are not forwarded.
                if ((args.Args1 as Dictionary<Core.Security, Dictionary<Core.Field, object>>).Count > 0)
                {
                    TableDataEventChanged?.Invoke(new WeldalioTableEventArgs()
                    {
                        MessageType = args.MessageType, Args1 = args.Args1, Args2 = args.Args2, Args3 = args.Args3
                    });
                }
            }
            else if (args.MessageType == WeldalioTableEventMessageType.OnDataReturn)
            {
                // Data-return messages forward only Args1 and Args2.
                TableDataEventChanged?.Invoke(new WeldalioTableEventArgs()
                {
                    MessageType = WeldalioTableEventMessageType.OnDataReturn, Args1 = args.Args1, Args2 = args.Args2
                });
            }
            else if (args.MessageType == WeldalioTableEventMessageType.CleanColumnData)
            {
                TableDataEventChanged?.Invoke(new WeldalioTableEventArgs()
                {
                    MessageType = WeldalioTableEventMessageType.CleanColumnData
                });
            }
        }
        /// <summary>
        /// 获取下一个请求ID
        /// </summary>
        public int GetNextRequestID()
        {
            // The id lives on the request service and wraps past 100000. Example: 100000 becomes
            // 100001, which exceeds the limit and resets to 0, so ids run …, 99999, 100000, 0, 1,
            // ….
            this.RequestService.CurRequestId++;
            if (this.RequestService.CurRequestId > 100000)
            {
                this.RequestService.CurRequestId = 0;
            }
            return this.RequestService.CurRequestId;
        }

        public int GetCurrentRequestID()
        {
            return this.RequestService.CurRequestId;
        }

        public void SetEventHandler(Action<WeldalioTableEventArgs> eventChanged)
        {
            TableDataEventChanged = eventChanged;
        }

        public void ClearDataCache()
        {
            this.RequestService.GetDataPool().Clear();
        }

        
        public async Task StartRequestAsync(List<IDDtos> listCurrentDisplayHeaderItems,
            TableBaseArgs baseArgs,
            TableBusinessBase bussiness,
            bool requestSecurities, bool requestData, int requestId, bool clearDataPool = true)
        {
            // A negative requestId skips the staleness check; otherwise any later GetNextRequestID
            // call makes this load return without changes. The same check is repeated after each
            // await.
            if (requestId >= 0 && requestId != RequestService.CurRequestId)
            {
                return;
            }

            if (clearDataPool)
            {
                ClearDataCache();
            }

            // Push is stopped before the new field set is worked out, and SubSubscribe at the end
            // starts it again with the new fields.
            UnSubSubscribe();

            //bussiness取申万的请求带不带和板块相关的
            var (requestFields, needUpdateHeader) = bussiness.GetRequestFields(listCurrentDisplayHeaderItems);
            if (requestSecurities)
            {
                var securitiesAndTotalCount = await GetSecuritiesAsync(
                    baseArgs, bussiness, requestFields);
                // Another load may have started during the await; returning here keeps the newer
                // load's securities in the mediator.
                if (requestId >= 0 && requestId != RequestService.CurRequestId)
                {
                    //数据不一致直接返回
                    return;
                }
                // The mediator is the shared store; the list is read back from it below, so when
                // requestSecurities is false the previous list is reused.
                _tableMediator.SetListSecurities(securitiesAndTotalCount.ListSecurities);
                _tableMediator.TotalDataRowCount = securitiesAndTotalCount.TotalCount;

                TableDataEventChanged?.Invoke(new WeldalioTableEventArgs
                {
                    MessageType = WeldalioTableEventMessageType.SecurityChange,
                    Args1 = securitiesAndTotalCount.ListSecurities,
                    Args2 = securitiesAndTotalCount.TotalCount,
                });
            }

            if (needUpdateHeader)
            {
                TableDataEventChanged?.Invoke(new WeldalioTableEventArgs
                {
                    MessageType = WeldalioTableEventMessageType.ReplotHeader,
                });
            }

            var listSecuies = _tableMediator.GetListSecurities();
            // The business may add fields for particular securities into requestFields before any
            // data request uses them.
            bussiness.AddFieldBySecurity(listSecuies, requestFields);

            RequestService.Securities = listSecuies;

            TotalDataRowCount = _tableMediator.TotalDataRowCount;
            if (requestData)
            {
                if (requestId >= 0 && requestId != RequestService.CurRequestId)
                {
                    return;
                }
                // Both requests use the same securities and fields; web data is fetched after the
                // normal data request finishes.
                await this.RequestService.RequestDataAsync(listSecuies, requestFields, bussiness.Block, requestId);
                await RequestService.GetWebDataNoSort(listSecuies, requestFields, baseArgs.SortField);
            }
            // Subscription runs even when requestData is false, but not when the load returned
            // early as stale.
            SubSubscribe(requestFields);
        }

        /// <summary>
        /// The business supplies one page of securities and the total count. When SortByWebData is
        /// set, the list is replaced by the service's web-sorted result for the same page window,
        /// and the total count is kept.
        /// </summary>
        private async Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(
            TableBaseArgs baseArgs,
            TableBusinessBase bussiness, HashSet<Core.Field> requestFields)
        {
            var listSecuritiesAndTotalCount =
                await bussiness.GetSecurities(baseArgs.RowBeginIndex, baseArgs.ScreenRowCount, baseArgs.SortOrder, baseArgs.SortField, requestFields);
            // 非本地查询，进行数据请求
            if (listSecuritiesAndTotalCount.SortByWebData)
            {
                var sortArg = new SortArgs(baseArgs.RowBeginIndex, baseArgs.ScreenRowCount, baseArgs.SortOrder, baseArgs.SortField);
                var webListSecurities = await RequestService.GetWebDataBySort(listSecuritiesAndTotalCount.ListSecurities, requestFields, sortArg, baseArgs.ScreenRowCount, baseArgs.RowBeginIndex);
                listSecuritiesAndTotalCount.ListSecurities = webListSecurities;
            }

            return listSecuritiesAndTotalCount;
        }

        #region 推送

        /// <summary>
        /// 在使用有SubSubscribe和UnSubSubscribe的地方，要加try catc处理网络请求失败的问题；希望与SubSubscribe成为原子操作，在这期间不允许Unsubscribe
        /// 停止请求，退订
        /// </summary>
        public void UnSubSubscribe()
        {
            // Without a request service, stopping push does nothing.
            if (RequestService != null)
            {
                RequestService.PushStop();
            }
        }
        /// <summary>
        /// 开始请求、订阅
        /// </summary>
        public void SubSubscribe(HashSet<Core.Field> requestFields)
        {
            if (RequestService != null)
            {
                RequestService.DoSubSubscribe(requestFields);
            }
        }
        #endregion

        #region 取数据

        /// <summary>
        /// 根据listCurrentDisplayHeaderItems和数据池数据游标取当前界面实际上应算显示的非头部CellData
        /// </summary>
        /// <param name="totalRowCount">当前界面应该显示多少行CellData</param>
        /// <param name="rowBeginIndex">从第几行开始</param>
        /// <param name="listCurrentDisplayHeaderItems">当前有哪些列</param>
        /// <param name="plotEmyptDataIndex">当数据池为空的时候是否绘制序号这一列</param>
        public async Task GetDataFromDataPoolAsync(int totalRowCount, int rowBeginIndex, List<IDDtos> listCurrentDisplayHeaderItems, bool plotEmyptDataIndex)
        {
            // Row numbers are pre-incremented, so with rowBeginIndex 20 the first security gets
            // 21, the next 22.
            int requestRowIndex = rowBeginIndex;
            var curDataPool =  RequestService.GetDataPool();
            try
            {
                List<DisplayColumnData> newDisplayDataList = null;
                var newData = new Dictionary<FieldIdData, Dictionary<Core.Security, CellDataBase>>();
                if (curDataPool.Count > 0)
                {
                    // The security list is copied first so changes in the mediator cannot disturb
                    // this loop.
                    foreach (var stockData in _tableMediator.GetListSecurities().ToList())
                    {
                        ++requestRowIndex;
                        foreach (var rowHeader in listCurrentDisplayHeaderItems)
                        {
                            Core.Field curField = TableFieldHelper.GetFieldFromIDDtos(rowHeader);
                            FieldIdData fieldIdData =new FieldIdData(){Field=curField,FieldID=curField.FieldID};
                            // A column dictionary is created for every header even when no
                            // security has data, so each header still produces a column.
                            if (!newData.TryGetValue(fieldIdData, out var dicByField))
                            {
                                dicByField = new Dictionary<Core.Security, CellDataBase>();
                                newData[fieldIdData] = dicByField;
                            }
                            // Securities missing from the pool get no cell, so a column can hold
                            // fewer cells than there are rows.
                            if (!curDataPool.TryGetValue(stockData, out var stockFieldData))
                            {
                                continue;
                            }
                            //这个特殊处理真丑陋
                            stockFieldData[QuoteFields.zero] = requestRowIndex; //存到缓存里，修改绘制时的逻辑
                            var cellData = WeldalioTableCellDataFactory.CreateSingleCellData(stockData, curField, stockFieldData, rowHeader, RequestService.RequestInterface, CellDataStyle, CellDataHandler);
                            dicByField[stockData] = cellData;
                        }
                    }

                    newDisplayDataList = newData.Select(kvp => new DisplayColumnData()
                    {
                        FieldIdData = kvp.Key,
                        ListCellDataBase = kvp.Value.Values.ToList()
                    }).ToList();
                }
                else if (plotEmyptDataIndex)
                {
                    //害怕有ui线程新值老值的问题
                    newDisplayDataList = new List<DisplayColumnData>();
                    // The last header with RealID 0 is the serial-number column; without one, the
                    // new list stays empty.
                    var serialNumberHeader = listCurrentDisplayHeaderItems.FindLast(it => it.RealID == 0);
                    if (serialNumberHeader != null)//为null的是表头清空了
                    {
                        if (CurrentPageDataColumns != null)
                        {
                            foreach (DisplayColumnData oldColumn in CurrentPageDataColumns)
                            {
                                // Old columns are emptied in place and reused, so their fields
                                // stay but their text disappears.
                                oldColumn.ListCellDataBase.Clear();
                                if(oldColumn.FieldIdData.FieldID==QuoteFields.zero.FieldID)
                                {
                                    DisplayColumnData newSerialNumberColumn = new DisplayColumnData();
                                    newSerialNumberColumn.FieldIdData.Field = QuoteFields.zero;
                                    newSerialNumberColumn.FieldIdData.FieldID = QuoteFields.zero.FieldID;
                                    // Serial numbers are rebuilt for the whole page. Example:
                                    // rowBeginIndex 20 and totalRowCount 3 give 21, 22 and 23,
                                    // each on BadSecurity.
                                    for (int i = 1; i <= totalRowCount; i++)
                                    {
                                        var serialNumberFieldData = new Dictionary<Weldalio.Core.Field, object>();
                                        serialNumberFieldData.Add(QuoteFields.zero, i + rowBeginIndex);

                                        newSerialNumberColumn.ListCellDataBase.Add(new SerialNumberCellData(Weldalio.Core.Security.BadSecurity, QuoteFields.zero, serialNumberFieldData, serialNumberHeader, CellDataStyle, CellDataHandler));
                                    }
                                    newDisplayDataList.Add(newSerialNumberColumn);
                                }
                                else
                                {
                                    newDisplayDataList.Add(oldColumn);
                                }
                            }
                        }
                    }
                }

                // Only the swap is guarded; building happens outside the semaphore. An empty pool
                // without plotEmyptDataIndex stores a null column list and an empty dictionary.
                await _semaphoreInitDataDictionary.WaitAsync();
                _dataDictionary = newData;
                CurrentPageDataColumns = newDisplayDataList;
            }
            catch (Exception ex)
            {
                // Failures are reported to APM and swallowed, so the table keeps whatever the
                // fields held before.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(WeldalioTableData),
                    Business = nameof(GetDataFromDataPoolAsync)
                }, ex);
            }
            finally
            {
                _semaphoreInitDataDictionary.Release();
            }
        }

        /// <summary>
        /// 当数据池没数据时用来把当前列的文字清掉
        /// </summary>
        /// <param name="rowBeginIndex"></param>
        /// <param name="totalRowCount"></param>
        /// <param name="ListCurrentDisplayHeaderItems"></param>
        public void EmptyData(int rowBeginIndex, int totalRowCount, List<IDDtos> ListCurrentDisplayHeaderItems)
        {
            // Stops push and clears the pool so the rebuild takes the empty-pool branch with
            // serial numbers drawn. The rebuild is started without being awaited, so this returns
            // before it finishes.
            this.RequestService.PushStop();
            ClearDataCache();
            GetDataFromDataPoolAsync(totalRowCount, rowBeginIndex, ListCurrentDisplayHeaderItems, true);
        }

        public void AddDataToDataPool(RealtimeReplyData replyData)
        {
            this.RequestService.AddDataToDataPool(replyData);
        }

        public void AddReplotColumnByField(Core.Field field)
        {
            // Queues the field for a column redraw; TryAdd leaves an entry that is already queued
            // unchanged.
            _tableMediator.ConcurrentPushDic.TryAdd(field, 1);
        }

        /// <summary>
        /// 收到快照或推送之后执行：更新当前的表
        /// </summary>
        public void UpdatePartData(
            Dictionary<Core.Security, Dictionary<Core.Field, object>> originalDict,
            List<Core.Field> listFields, HeadSchemeManager headSchemeManager)
        {
            // Nothing has been drawn yet, so the update is dropped and no field is queued.
            if (_tableMediator.CurDrawData == null)
            {
                return;
            }

            foreach (var field in listFields)
            {
                // Every pushed field is queued for redraw, even ones that no drawn column shows.
                _tableMediator.ConcurrentPushDic.TryAdd(field, 1);
            }

            foreach (DisplayColumnData column in _tableMediator.CurDrawData)
            {
                var fieldIdData = column.FieldIdData;
                // Only drawn columns whose field is among the pushed fields and has a header in
                // the scheme are touched.
                if (listFields.Contains(fieldIdData.Field) && headSchemeManager.DicFieldIDToIDDtos.TryGetValue(fieldIdData.Field, out IDDtos header))// IDDtos其实是不能转字典的,这么干就是有些列ContainsKey也是有的，不重要的列
                {
                    //这时候要判断列是否为空了
                    if (column.ListCellDataBase.Count == 0)
                    {
                        // An empty column is filled from the pushed values in security-list order;
                        // securities absent from the push get no cell.
                        foreach (var stockData in _tableMediator.GetListSecurities().ToList())
                        {
                            if (originalDict.TryGetValue(stockData, out var newFieldValues))
                            {
                                column.ListCellDataBase.Add(WeldalioTableCellDataFactory.CreateSingleCellData(stockData, fieldIdData.Field, newFieldValues, header, RequestService.RequestInterface, CellDataStyle, CellDataHandler));
                            }
                        }
                    }
                    else
                    {
                        foreach (var item in column.ListCellDataBase)
                        {
                            // A cell changes only when the push has a value for both its security
                            // and this field; cells with a null Security are left alone.
                            if (item.Security != null && originalDict.TryGetValue(item.Security, out var newFieldValues) && newFieldValues.ContainsKey(fieldIdData.Field))
                            {
                                UpdatePushSingleSecurityData(item, item.Security, fieldIdData.Field, newFieldValues, header);
                            }
                        }
                    }
                }
            }
        }

        private void UpdatePushSingleSecurityData(CellDataBase oldItem, Core.Security security, Core.Field field, Dictionary<Core.Field, object> fieldsData, IDDtos def)
        {
            // The cell decides for itself whether the new values matter.
            if (!oldItem.IsNeedUpdate(security, field, fieldsData, def))
            {
                return;
            }
            var oldText = oldItem.ShowText;
            oldItem.ResetCellData(field, fieldsData, def);//里面会dirty一次
            // Metadata is reset only when the shown text changed, so a change that affects colour
            // alone keeps the existing metadata.
            if (oldText != oldItem.ShowText)//只能改颜色的不改new bussiness
            {
                oldItem.ResetMetaData();
            }
        }
        #endregion

        #region 预警响应
        /// <summary>
        /// Triggered and flashing alerts are handled the same way: both update the bell on the
        /// security's name cell.
        /// </summary>
        public void Do_ResultTriggered(AlertEventArgs e)
        {
            UpdateBellType(e);
        }


        public void Do_AlertFlashingTriggered(AlertEventArgs e)
        {
            UpdateBellType(e);
        }
        private bool _needUpdateBell;
        /// <summary>
        /// Set true when a bell changes; nothing in this class sets it back to false.
        /// </summary>
        public bool NeedUpdateBell { get => _needUpdateBell; set => _needUpdateBell = value; }

        private void UpdateBellType(AlertEventArgs e)
        {
            try
            {
                // Alerts for a null or bad security are ignored.
                if (Core.Security.IsNullOrBad(e.Security))
                {
                    return;
                }

                var fieldIdData = new FieldIdData()
                {
                    Field = QuoteFields.security_name,
                    FieldID = QuoteFields.security_name.FieldID
                }; 
                // Only a security that has a SecurityNameCellData on the current page gets a bell;
                // others are skipped without error.
                if (_dataDictionary.TryGetValue(fieldIdData, out var dicSecurityCellData) && dicSecurityCellData.TryGetValue(e.Security,out var cellData) && cellData is SecurityNameCellData securityNameCellData)
                {
                    securityNameCellData.BellType = (Weldalio.Table.ImageType)e.Type;
                    // The cell holds the new bell type, and the flag tells the reader a redraw is
                    // needed.
                    NeedUpdateBell = true;
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Disposes only the semaphore; the request service and the alert subscription are left as
        /// they are.
        /// </summary>
        public void Dispose()
        {
            this._semaphoreInitDataDictionary.Dispose();
        }

        #endregion

    }

}

/*
 * Keeps a user's chart drawings in local XML files and in step with a cloud service. On a local
 * save, new lines take cloud IDs from a prefetched pool and upload in the background, edits are
 * merged per security and flushed by a 500 ms debounce timer, and deletions are sent at once or
 * queued for that timer. Loading reads the old-format, current and cross-period files of a chart
 * and compares each line's cloud ID and version with cached per-security metadata, then keeps,
 * drops, re-uploads or downloads it. Pushes from other devices are applied on the UI dispatcher to
 * matching visible charts, followed by a deferred metadata re-fetch. The load, save, push and
 * upload paths all share the singleton's version map, metadata cache, ID pool and uploading flags.
 * Versions also persist in an INI-style file, and a second file flags lines whose upload failed so
 * the next load retries them.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component.UniversalComponent.Util;
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLineLib;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Define;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.DrawLineLib.Models;
using Weldalio.DrawLineLib.Util;
using Weldalio.Measurablity;
using Weldalio.PPC;
using Weldalio.Sdk;
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using PerformanceMonitorToolset = Weldalio.Measurablity.ToolSet;
using ToolSet = Weldalio.Measurablity.ToolSet;
using DrawLineCommon = Weldalio.DrawLineLib.Util.DrawLineCommon;
using IndicatorKeyHelper = Weldalio.DataVisualization.Component.UniversalComponent.Util.IndicatorKeyHelper;
using ToolType = Weldalio.DrawLineLib.ConfigModels.ToolType;

#nullable enable
namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// 画线工具 行情服务化及同步处理 
    /// 1. 保存本地画线时，比对本地版本和云上版本
    ///   1.1 若本地版本 < 云上版本，先拉取最新数据覆盖本地版本去绘制图形，再用云端拉取到的数据进行本地存储
    ///   1.2 若本地版本 == 云上版本， 正常保存本地并调用上传接口
    /// </summary>
    public class DrawlineCloudStorageManager
    {
        /// <summary>
        /// 画线工具根目录
        /// </summary>
        public static string DrawlineDataRoot { get; } = "DrawLineData";

        /// <summary>
        /// Guards creation of the singleton in GetInstance and is also held by RenameDirectory, so
        /// a folder migration never overlaps another thread's migration or the first construction.
        /// </summary>
        private static readonly object _objLock = new object();
        /// <summary>
        /// The single shared instance; it is assigned only inside GetInstance and is not reset
        /// anywhere in this class.
        /// </summary>
        private static DrawlineCloudStorageManager? _cloudStorageManager;

        /// <summary>
        /// Name of the per-user folder under users\&lt;account&gt; in which RenameDirectory
        /// migrates and creates one folder per security.
        /// </summary>
        private static string _drawlineDataDirRoot = "DrawLine_New";
        /// <summary>
        /// Async lock taken by CheckDrawLineMetaData so concurrent callers do not start the same
        /// metadata download twice; it is one lock for all securities, so those downloads run one
        /// at a time.
        /// </summary>
        private static readonly AsyncLock _threadAsyncLock = new AsyncLock();
        /// <summary>
        /// Section name for cloudId=version entries in VersionFile; InsertNewLineInToMetaData
        /// writes the same section using the literal string instead of this constant.
        /// </summary>
        private const string VERSION = "Version";
        /// <summary>
        /// Section name in NotUploadLinesFile; the value "1" under a cloud ID marks a line whose
        /// upload failed, and null is written under the ID once the line is uploaded or re-queued.
        /// </summary>
        private const string NOTUPLOADLINES = "NotUploadLines";

        /// <summary>
        /// 周K上的描点特殊存放，不跟随周期变化而变化
        /// </summary>
        public const string CROSSPERIOD = "69632";

        /// <summary>
        /// 申请ID 100个批量，避免申请量太大，超过10秒的超时时间
        /// </summary>
        public const int IDBATCHSIZE = 100;

        /// <summary>
        /// 画线修改XML Delay合并处理间隔
        /// </summary>
        public const int TIMEINTERVAL = 500;
        /// <summary>
        /// 请求间隔时间
        /// </summary>
        private const int REQUESTDELAYTIME = 300;

        /// <summary>
        /// Path of the version store, built in the constructor from DrawLineCommon.DrawLineFolder;
        /// read once by LoadDrawLineVersion and written through IniFile and File.AppendAllLines.
        /// </summary>
        public string VersionFile { get; }

        /// <summary>
        /// Path of the failed-upload store; LoadGraphicsFromXml reads it to decide whether a line
        /// missing from cloud metadata is re-uploaded instead of dropped.
        /// </summary>
        public string NotUploadLinesFile { get; }

        /// <summary>
        /// Account name read once when the instance is built; RenameDirectory places every security
        /// folder under it.
        /// </summary>
        private string _userName = DrawLineControler.Current.AccountStorage.Account;
        /// <summary>
        /// Base name of the cross-period XML file in each security folder; GetFilePath appends the
        /// indicator key and ".xml".
        /// </summary>
        private string _crossFileName = "crossperiod";
        /// <summary>
        /// Debounce timer: producers call Stop and then Start after queuing work, which restarts
        /// the 500 ms wait, so a burst of pushes, edits or large deletes is flushed once by
        /// DelayUploadTimer_Elapsed after the burst ends.
        /// </summary>
        private System.Timers.Timer? _delayUploadTimer = null;
        /// <summary>
        /// Random ID made once per instance; it is stamped on upload, modify and delete requests,
        /// and AcceptServerPushData ignores pushes whose From equals it.
        /// </summary>
        private readonly string _deviceID = string.Empty;
        /// <summary>
        /// Labels used only in the push log; Option 1, 2 and 3 select Add, Delete and Modify
        /// through the index Option - 1.
        /// </summary>
        private readonly string[] OptionAction = new string[] { "Add", "Delete", "Modify" };
        /// <summary>
        /// Last known cloud version per cloud ID. Modify requests send it as the base version ("-1"
        /// when absent), and LoadGraphicsFromXml compares it with metadata versions to decide
        /// whether a line must be downloaded.
        /// </summary>
        private ConcurrentDictionary<long, long> _versionDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// Cloud metadata cache keyed by "market_code"; each value lists period/page groups of line
        /// IDs and versions. An absent key means not fetched yet, an empty list means no cloud
        /// lines, and null, which DownloadDrawLineMetaData stores when a first fetch throws, makes
        /// LoadGraphicsFromXml keep local lines the metadata cannot confirm.
        /// </summary>
        public ConcurrentDictionary<string, List<MetaDataResponseData>> AllLinesMateDataDic { get; } = new ConcurrentDictionary<string, List<MetaDataResponseData>>();
        /// <summary>
        /// Upload-in-progress flags keyed by "market_code_period_page" and by the cross key built
        /// from CROSSPERIOD and the indicator key; while either is true, LoadGraphicsFromFile and
        /// SaveDataToXml turn cloud sync off for that chart.
        /// </summary>
        public ConcurrentDictionary<string, bool> UploadingStateDic = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Large-data deletes built as unstarted tasks; DelayUploadTimer_Elapsed dequeues, starts
        /// and awaits them.
        /// </summary>
        private ConcurrentQueue<Task> _deleteTasks = new ConcurrentQueue<Task>();
        /// <summary>
        /// Pool of server-issued cloud IDs, filled by DownloadNewLineIDs and popped under a lock on
        /// the stack itself when a line first needs an ID; a line keeps CloudID -1 while the pool
        /// is empty.
        /// </summary>
        private Stack<long> _newIDs = new Stack<long>();
        // 合并修改的画线一起上传的机制
        private ConcurrentBag<ModifiedLinesRequest> _toBeUploadModifyLines = new ConcurrentBag<ModifiedLinesRequest>();
        /// <summary>
        /// Market_code keys whose metadata is re-fetched once the debounce timer fires;
        /// AcceptServerPushData adds a key only if it is not already queued.
        /// </summary>
        private ConcurrentBag<string> _toBeDownloadMetaData = new ConcurrentBag<string>();

        private DrawlineCloudStorageManager()
        {
            // Starts a fire-and-forget prefetch of cloud IDs. With an empty pool the request size
            // is 100 - 0 + 100 = 200, doubled to 400 because it is under 1000; nothing is fetched
            // when the async drawline feature flag is off.
            DownloadNewLineIDs(IDBATCHSIZE);
            _deviceID = Guid.NewGuid().ToString();

            // Both stores sit in the shared drawline folder rather than a per-security folder, so
            // one file covers the versions and failed-upload flags of every security.
            VersionFile = DrawLineCommon.DrawLineFolder + "\\Version.ini";
            NotUploadLinesFile = DrawLineCommon.DrawLineFolder + "\\NotUploadLines.ini";

            // Versions load off the calling thread, so _versionDic can be incomplete for a short
            // time; LoadDrawLineVersion merges with Math.Max, so values stored meanwhile are not
            // lowered.
            Task.Run(() =>
            {
                LoadDrawLineVersion();
            });

            // Created stopped; it runs only after a push, a modify or a large-data delete calls
            // Start.
            _delayUploadTimer = new System.Timers.Timer(TIMEINTERVAL);
            _delayUploadTimer.Elapsed += DelayUploadTimer_Elapsed;
            _delayUploadTimer.Stop();

            // Subscribing last means no push is handled before the timer and the device ID exist.
            HandlePushEvent();
        }

        /// <summary>
        /// Each push is re-posted to the WPF dispatcher at Background priority because applying it
        /// touches chart graphics; null payloads are ignored, and nothing is posted when there is
        /// no running Application.
        /// </summary>
        private void HandlePushEvent()
        {
            PersonalizedPushChannel.Instance.PPCAggragetorEvent.Subscribe<DrawlinePushDataModel>(pushData =>
            {
                ToolSet.Current.Logger?.Info("Synchronize drawLine push info");
                if (pushData != null)
                {
                    Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        AcceptServerPushData(pushData);
                    }), DispatcherPriority.Background);
                }
            });
        }

        /// <summary>
        /// Double-checked locking: the unlocked null test skips the lock once the instance exists,
        /// and the test inside the lock stops two threads that both saw null from building two
        /// instances.
        /// </summary>
        public static DrawlineCloudStorageManager GetInstance()
        {
            if (_cloudStorageManager == null)
            {
                lock (_objLock)
                {
                    if (_cloudStorageManager == null)
                    {
                        _cloudStorageManager = new DrawlineCloudStorageManager();
                    }
                }
            }
            return _cloudStorageManager;
        }

        /// <summary>
        /// 处理通知，更新本地图形
        /// </summary>
        /// <param name="pushData"></param>
        public void AcceptServerPushData(DrawlinePushDataModel pushData)
        {
            try
            {
                // Captured before any work so the cost reported by ReportSyncHandleTimeAsync
                // covers the whole handling of this push.
                DateTime acceptTime = DateTime.Now;
                // A push is ignored when its From is this instance's device ID, when it is flagged
                // OldSync, or when it carries no lines.
                if (pushData.From != _deviceID && !pushData.OldSync && pushData.Lines != null && pushData.Lines.Count > 0)
                {
                    // Option indexes OptionAction at Option - 1; a value outside 1 to 3 throws
                    // here, the catch below logs it, and the whole push is dropped.
                    ToolSet.Current.Logger?.Info("Accept drawline push，data = " + pushData.Market + " " + pushData.Code + ", Operation: " + OptionAction[pushData.Option - 1]);
                    var metaKey = pushData.Market + "_" + pushData.Code;
                    var changeID = pushData.ChangeID;
                    // HandlePushData is async void and runs synchronously only until its first
                    // await, so the metadata key below may be queued before a download it started
                    // has finished.
                    HandlePushData(pushData, changeID, acceptTime);

                    // Stopping, queuing the key and starting again restarts the 500 ms wait, so
                    // several pushes for one security within that window lead to one metadata
                    // re-fetch.
                    _delayUploadTimer?.Stop();
                    if (!_toBeDownloadMetaData.Contains(metaKey))
                    {
                        _toBeDownloadMetaData.Add(metaKey);
                    }
                    _delayUploadTimer?.Start();

                    //同一证券不同周期联动
                    var drawLineChartFunctions = DrawlineManager.GetInstance().DrawLineChartFunctions;
                    // Every chart on the pushed security is flagged, whatever its period or
                    // visibility, including charts that HandlePushData skipped.
                    foreach (var function in drawLineChartFunctions)
                    {
                        if (function.CurrentSecurity != null && function.CurrentSecurity.Market?.ToString() == pushData.Market && function.CurrentSecurity.Code?.ToString() == pushData.Code)
                        {
                            function.MetaDataChanged = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ToolSet.Current.Logger?.Info("AcceptServerPushData Error" + ex.Message);
            }
        }

        /// <summary>
        /// 事件合并处理，避免短时间画线修改操作过多，触发大量网络请求的问题。
        /// </summary>
        private async void DelayUploadTimer_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping first keeps the timer from firing again while this async handler awaits
            // network calls; work queued during those awaits calls Start again.
            _delayUploadTimer?.Stop();
            // Modify requests are flushed first, at most one per security, each awaited so the
            // versions one returns are stored before the next is sent.
            while (TryTakeModifiedLines(out var modifiedLines))
            {
                await UploadModifiedLinesAsync(modifiedLines);
            }
            // A key that does not split into exactly a market and a code on its underscore is
            // dropped without a request.
            while (_toBeDownloadMetaData.TryTake(out var metaKey))
            {
                string[] marketCode = metaKey.Split('_');
                if (marketCode.Length == 2)
                {
                    await DownloadDrawLineMetaData(marketCode[0], marketCode[1]);
                }
            }
            // Delete tasks are created cold in DeleteChartDrawlines and started only here, one
            // every REQUESTDELAYTIME (300 ms). Each one is awaited before the next starts, so the
            // requests run in order.
            while (_deleteTasks.TryDequeue(out var deleteTask))
            {
                if (deleteTask != null)
                {
                    await Task.Delay(REQUESTDELAYTIME);
                    deleteTask.Start();
                    await deleteTask;
                }
            }
            // The timer is stopped again only when all three queues are empty; if work was queued
            // during the awaits, the Start its producer called keeps it running.
            if (_toBeUploadModifyLines.IsEmpty && _toBeDownloadMetaData.IsEmpty && _deleteTasks.IsEmpty)
            {
                _delayUploadTimer?.Stop();
            }
        }

        /// <summary>
        /// 处理推送的数据
        /// </summary>
        /// <param name="pushData"></param>
        /// <param name="changeID"></param>
        /// <param name="acceptTime"></param>
        private async void HandlePushData(DrawlinePushDataModel pushData, string changeID, DateTime acceptTime)
        {
            try
            {
                // Every registered chart is checked; charts with no valid security or a hidden
                // canvas are skipped.
                List<IDrawLineChartFunction> drawLineChartFunctions = DrawlineManager.GetInstance().DrawLineChartFunctions;
                bool handled = false;
                foreach (IDrawLineChartFunction func in drawLineChartFunctions)
                {
                    if (Security.IsNullOrBad(func.CurrentSecurity) || !func.CurrentCanvas.IsVisible)
                    {
                        continue;
                    }
                    // Matched push lines are removed from pushData.Lines as they are applied, so
                    // each line reaches only the first matching chart, and once every line has
                    // been used the remaining charts are not examined.
                    if (pushData.Lines.Count == 0)
                    {
                        break;
                    }
                    string curMarket = func.CurrentSecurity.Market.ToString();
                    string curCode = func.CurrentSecurity.Code.ToString();
                    if (pushData.Market != curMarket || pushData.Code != curCode)
                    {
                        continue;
                    }
                    // Undo records are cleared before the push changes this chart's graphics.
                    func.OperationRecord.Clear();
                    handled = true;
                    // Push lines are matched against this chart's period ID and page, the same
                    // pair that metadata groups use.
                    string period = func.GetPeriodID();
                    string page = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                    // Option 2 deletes lines; every other option downloads the listed lines again
                    // and inserts them.
                    switch (pushData.Option)
                    {
                        case 2: // 删除
                            {
                                bool isNeedDelete = false;
                                for (int i = 0; i < pushData.Lines.Count; i++)
                                {
                                    bool isRemoveLines = false;
                                    var needRemove = pushData.Lines[i];
                                    //匹配载体XML的文件的lines，因为xml文件是根据周期和指标区分,以下特殊处理
                                    //1、周K，文件里isCross = true（跨周期划线）
                                    //2、109和C09（压力和支撑）需要根据110指标判断
                                    if (needRemove.Period == CROSSPERIOD)
                                    {
                                        // For a cross-period line, the pages 109C8 and C09C8 count
                                        // as the same page and any other page must match exactly;
                                        // a normal line must match both the chart's period and its
                                        // page.
                                        if (needRemove.Page == "109C8" || needRemove.Page == "C09C8")
                                        {
                                            if (page == "109C8" || page == "C09C8")
                                            {
                                                isRemoveLines = true;
                                            }
                                        }
                                        else
                                        {
                                            if (needRemove.Page == page)
                                            {
                                                isRemoveLines = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (needRemove.Period == period)
                                        {
                                            if (needRemove.Page == page)
                                            {
                                                isRemoveLines = true;
                                            }
                                        }
                                    }
                                    if (isRemoveLines)
                                    {
                                        isNeedDelete = true;
                                        // Each ID that parses as a long is removed from the chart
                                        // and its history when present, and is always dropped from
                                        // the version map with null written under it in the
                                        // Version section; IDs that do not parse are skipped.
                                        foreach (var id in needRemove.IDs)
                                        {
                                            if (long.TryParse(id, out long cloudId))
                                            {
                                                GraphicsBase? curGraphic = func.GraphicsList.Find(x => x.CloudID == cloudId);
                                                if (curGraphic != null)
                                                {
                                                    func.GraphicsList.Remove(curGraphic);
                                                    func.DrawLineHistoryXml.Remove(cloudId);
                                                }
                                                _ = _versionDic.TryRemove(cloudId, out var _);
                                                IniFile.SaveIniFile(VERSION, cloudId.ToString(), null, VersionFile);
                                            }
                                        }
                                        // Removing the used entry and stepping i back keeps the
                                        // loop on the element that moved into slot i.
                                        pushData.Lines.Remove(needRemove);
                                        i--;
                                    }
                                }
                                //处理完删除数据后，刷新一次图形
                                if (isNeedDelete)
                                {
                                    // Refresh and save run on the UI thread; the save updates
                                    // other charts but passes requiredCloudSync and recordOperate
                                    // as false, so a pushed deletion is stored locally without
                                    // being uploaded again or entering undo.
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                                        func.RefreshDrawing();
                                        SaveDataToXml(func, true, false, false);
                                        func.OperationRecord.Clear();
                                    });
                                }
                            }
                            break;
                        default:
                            {
                                var newLoadLines = new List<long>();
                                for (int i = 0; i < pushData.Lines.Count; i++)
                                {
                                    bool isNeedHandle = false;
                                    PushLineData needUpdate = pushData.Lines[i];
                                    if (needUpdate.Period == CROSSPERIOD)
                                    {
                                        if (needUpdate.Page == "109C8" || needUpdate.Page == "C09C8")
                                        {
                                            if (page == "109C8" || page == "C09C8")
                                            {
                                                isNeedHandle = true;
                                            }
                                        }
                                        else
                                        {
                                            if (needUpdate.Page == page)
                                            {
                                                isNeedHandle = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (needUpdate.Period == period)
                                        {
                                            if (needUpdate.Page == page)
                                            {
                                                isNeedHandle = true;
                                            }
                                        }
                                    }
                                    if (isNeedHandle)
                                    {
                                        // long.Parse is used here, so a non-numeric ID throws and
                                        // the outer catch abandons the rest of this push,
                                        // including charts not yet handled.
                                        var downloadLines = needUpdate.IDs.Select(it => long.Parse(it)).ToList();

                                        newLoadLines.AddRange(downloadLines);
                                        pushData.Lines.Remove(needUpdate);
                                        i--;
                                    }
                                }

                                // Called for each matching chart, even when none of its lines
                                // matched, in which case DownloadLinesFromCloud returns at once
                                // for the empty list; the loop moves to the next chart only after
                                // the download finishes.
                                await DownloadLinesFromCloud(market: curMarket, code: curCode, period: period, page: page, newLoadLines);
                            }
                            break;
                    }
                }
                // Only pushes that reached at least one visible chart of the same security are
                // reported, and the report is not awaited.
                if (handled)
                {
                    // The elapsed time covers acceptance through every download awaited above, for
                    // example a push accepted at 10.000 s and finished at 10.350 s reports 350.
                    long handled_time = Convert.ToInt64((DateTime.Now - acceptTime).TotalMilliseconds);
                    _ = ReportSyncHandleTimeAsync(changeID, handled_time);
                }
            }
            catch (Exception ex)
            {
                ToolSet.Current.Logger?.Error("Accept drawline push data error：" + ex.ToString());
                PerformanceMonitorToolset.Current?.PerformanceMonitor?.OnBusinessException(nameof(DrawlineCloudStorageManager), nameof(HandlePushData), "Accept drawline push data error", ex);
            }
        }

        /// <summary>
        /// 加载版本数据
        /// </summary>
        private void LoadDrawLineVersion()
        {
            // The version file holds "cloudId=version" lines. Lines that do not parse, and lines
            // with no '=' such as the section header, are skipped. If an ID appears more than
            // once, the highest version is kept, so a newer line appended elsewhere wins over an
            // older one.
            if (File.Exists(VersionFile))
            {
                string[] lines = File.ReadAllLines(VersionFile);
                foreach (var line in lines)
                {
                    var items = line.Split('=');
                    if (items.Length > 1 && long.TryParse(items[0], out long cloudId) && long.TryParse(items[1], out long version))
                    {
                        // Math.Max also keeps a higher version that another path stored in the map
                        // before this background load reached the entry.
                        _ = _versionDic.AddOrUpdate(cloudId, version, (id, old) => Math.Max(old, version));
                    }
                }
            }
        }


        /// <summary>
        /// 任务完成后上报同步信息 - 客户端消耗
        /// </summary>
        /// <param name="changeID"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        private async Task ReportSyncHandleTimeAsync(string changeID, long time)
        {
            try
            {
                ToolSet.Current.Logger?.Info($"Report sync handle time, changedID = {changeID}, time = {time}!");
                // Sends the push's change ID with the client-side cost in milliseconds; the parsed
                // response is used only to choose between the success and error log.
                string reportdata = JsonConvert.SerializeObject(new ReportSyncModel()
                {
                    ChangedID = changeID,
                    ClinetCost = time,
                });
                string responseResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.POST, "https://drawline.example/metadata/report/v1/client_sync", "application/json", reportdata, string.Empty);
                _ = DrawlineUtil.GetResponseJsonData(responseResult, "Report sync handle time Successed!", "Report sync handle time error");
            }
            catch (Exception ex)
            {
                ToolSet.Current.Logger?.Error("Get drawline cloud id error:" + ex.ToString());
                PerformanceMonitorToolset.Current?.PerformanceMonitor?.OnBusinessException(nameof(DrawlineCloudStorageManager), nameof(ReportSyncHandleTimeAsync), "Get drawline cloud id error", ex);
            }
        }

        private async Task<List<long>> GetCloudIDAsync(int count)
        {
            // A non-positive count returns an empty list without a request; so does any failed or
            // empty response, and DownloadNewLineIDs treats an empty list as failure.
            if (count <= 0)
            {
                return new List<long>();
            }
            try
            {
                ToolSet.Current.Logger?.Info($"Get drawline cloud id, count = {count}!");
                string queryString = string.Format("count={0}", count);
                // The count goes in as the query-string argument that
                // DrawlineHttpCommonRequestAsync pairs with the request template.
                string responseResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.GET, "https://drawline.example/metadata/lines/v1/id?count={0}", "application/x-www-form-urlencoded", string.Empty, queryString);
                JToken? data = DrawlineUtil.GetResponseJsonData(responseResult, "Get drawline cloud id success!", "Get drawline cloud id error");
                if (data != null && data.HasValues)
                {
                    JArray? data_IDs = data.Value<JArray>();
                    if (data_IDs != null)
                    {
                        var ids = data_IDs.ToObject<List<long>>();
                        return ids;
                    }
                }
            }
            catch (Exception ex)
            {
                ToolSet.Current.Logger?.Error("Get drawline cloud id error:" + ex.ToString());
                PerformanceMonitorToolset.Current?.PerformanceMonitor?.OnBusinessException(nameof(DrawlineCloudStorageManager), nameof(HandlePushData), "Get drawline cloud id error", ex);
            }
            return new List<long>();
        }

        private static T? JsonDeserializeObject<T>(string data)
        {
            // Null or empty text and text that fails to parse both yield default(T), the latter
            // after logging, so callers need only a null check.
            if (string.IsNullOrEmpty(data))
            {
                return default;
            }
            try
            {
                T? result = JsonConvert.DeserializeObject<T>(data);
                return result ?? default;
            }
            catch (Exception ex)
            {
                ToolSet.Current.Logger?.Error("JsonDeserializeObject : " + ex.Message);
            }
            return default;
        }

        /// <summary>
        /// 获取画线元数据
        /// </summary>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        private async Task DownloadDrawLineMetaData(string market, string code)
        {
            // The key is built before the try so the catch can use it as well.
            string key = market + "_" + code;
            try
            {
                ToolSet.Current.Logger?.Info($"Get drawline cloud meta data, market={market}, code = {code}!");
                string queryString = string.Format("market={0}&hq_code={1}&source=1", market, code);
                // ConfigureAwait(false) lets the rest of this method run on a pool thread; it
                // touches only the concurrent dictionary after the await.
                string responseResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.GET, "https://drawline.example/metadata/lines/v1/metadata_horizontal?market={0}&hq_code={1}&source=1", "application/x-www-form-urlencoded", string.Empty, queryString).ConfigureAwait(false);
                if (!string.IsNullOrEmpty(responseResult))
                {
                    CloudMetaDataResponse? metaDataResult = JsonDeserializeObject<CloudMetaDataResponse>(responseResult);
                    if (metaDataResult != null)
                    {
                        // Code 0 replaces the cached groups with the server's, code 10001 stores
                        // an empty list, and any other code leaves an existing entry unchanged
                        // apart from the fallback below.
                        if (metaDataResult.Code == 0)
                        {
                            AllLinesMateDataDic[key] = metaDataResult.Data;
                            ToolSet.Current.Logger?.Info("Get drawline cloud meta data success!");
                        }
                        else if (metaDataResult.Code == 10001)
                        {
                            //没有数据
                            AllLinesMateDataDic[key] = new List<MetaDataResponseData>();
                        }
                        else
                        {
                            ToolSet.Current.Logger?.Error($"Get drawline cloud meta data error! Code = {metaDataResult.Code}");
                        }
                    }
                }
                // A key still missing here, after an empty response, unparsable JSON or an error
                // code on a first fetch, gets an empty list and so counts as fetched with no cloud
                // lines.
                if (!AllLinesMateDataDic.ContainsKey(key))
                {
                    AllLinesMateDataDic[key] = new List<MetaDataResponseData>();
                }
            }
            catch (Exception ex)
            {
                // On an exception an existing entry is kept; only a first fetch leaves null, which
                // LoadGraphicsFromXml reads as unknown metadata and keeps local lines.
                if (!AllLinesMateDataDic.ContainsKey(key))
                {
                    AllLinesMateDataDic[key] = null!;
                }
                ToolSet.Current.Logger?.Error("Get drawline cloud meta error:" + ex.ToString());
                PerformanceMonitorToolset.Current?.PerformanceMonitor?.OnBusinessException(nameof(DrawlineCloudStorageManager), nameof(DownloadDrawLineMetaData), "Get drawline cloud meta error", ex);
            }
        }

        /// <summary>
        /// 上传新画线到云端
        /// </summary>
        /// <param name="upload"></param>
        /// <returns></returns>
        private async Task<Dictionary<long, string>> UploadNewLinesToCloudAsync(UploadNewLineRequest upload)
        {
            try
            {
                // An empty list returns an empty map without a request; callers read an empty map
                // as a failed upload.
                if (upload.LineList.Count == 0)
                {
                    return new Dictionary<long, string>();
                }
                // The device ID goes out with the request; AcceptServerPushData ignores pushes
                // whose From equals it.
                upload.DeviceID = _deviceID;
                // The returned map pairs each accepted cloud ID with its new version string; an
                // exception becomes an empty map.
                return await DrawlineUtil.GetResponseDrawlineData(JsonConvert.SerializeObject(upload), OperationType.New);
            }
            catch (Exception ex)
            {
                ToolSet.Current.Logger?.Error("Upload drawline to cloud error:" + ex.ToString());
                PerformanceMonitorToolset.Current?.PerformanceMonitor?.OnBusinessException(nameof(DrawlineCloudStorageManager), nameof(HandlePushData), "Upload drawline error", ex);
            }
            return new Dictionary<long, string>();
        }

        /// <summary>
        /// 上传修改的画线到云端
        /// </summary>
        /// <param name="lines"></param>
        /// <returns></returns>
        private async Task<Dictionary<long, string>> UploadModifiedLinesToCloudAsync(ModifiedLinesRequest lines)
        {
            // An empty request or an exception yields an empty map, which UploadModifiedLinesAsync
            // treats as nothing to record.
            if (lines.LineList.Count > 0)
            {
                try
                {
                    ToolSet.Current.Logger?.Info($"update ModifiedLines to cloud {lines.LineList.Count}");
                    lines.DeviceID = _deviceID;
                    return await DrawlineUtil.GetResponseDrawlineData(JsonConvert.SerializeObject(lines), OperationType.Modify);
                }
                catch (Exception ex)
                {
                    ToolSet.Current.Logger?.Error("update cloud drawline error:" + ex.ToString());
                    PerformanceMonitorToolset.Current?.PerformanceMonitor?.OnBusinessException(nameof(DrawlineCloudStorageManager), nameof(UploadModifiedLinesToCloudAsync), "update cloud drawline error", ex);
                }
            }
            return new Dictionary<long, string>();
        }

        /// <summary>
        /// 从云端获取画线数据
        /// </summary>
        /// <param name="market"></param>
        /// <param name="hqCode"></param>
        /// <param name="downloadIDs"></param>
        /// <returns></returns>
        private async Task<DownloadLinesResponse> DownloadCloudDrawlineAsync(string market, string hqCode, List<long> downloadIDs)
        {
            DownloadLinesResponse downloadLines = new DownloadLinesResponse();
            try
            {
                // IDs are sent in batches of DrawlineManager.DrawlineDownloadBatchSize; with a
                // batch size of 100, 250 IDs give Ceiling(2.5) = 3 requests of 100, 100 and 50
                // IDs.
                int skip = 0;
                int take = DrawlineManager.DrawlineDownloadBatchSize;
                var count = (int)Math.Ceiling((double)downloadIDs.Count / take);
                for (int i = 0; i < count; i++)
                {
                    var groups = downloadIDs.Skip(skip).Take(take).ToList();
                    skip += take;

                    string downloadData = JsonConvert.SerializeObject(new DrawlineDownloadRequestModel
                    {
                        Market = market,
                        Code = hqCode,
                        LineList = groups,
                    });

                    ToolSet.Current.Logger?.Info($"Download cloud drawline xml, data = {downloadData}");
                    if (!string.IsNullOrEmpty(downloadData))
                    {
                        string responseResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.POST, "https://drawline.example/storage/lines/v2/download", "application/json", downloadData, string.Empty);
                        if (!string.IsNullOrEmpty(responseResult))
                        {
                            ToolSet.Current.Logger?.Info("Download cloud drawline xml success!");
                            var results = JsonConvert.DeserializeObject<DownloadLinesResponse>(responseResult);
                            // Line lists from every answered batch are merged; the result's Code,
                            // Market and Code fields come from the last batch that answered, and a
                            // batch with an empty or incomplete answer adds nothing.
                            if (results != null && results.Data != null && results.Data.LineList != null)
                            {
                                downloadLines.Code = results.Code;
                                downloadLines.Data.Market = results.Data.Market;
                                downloadLines.Data.Code = results.Data.Code;
                                downloadLines.Data.LineList.AddRange(results.Data.LineList);
                            }
                        }
                    }
                    // Waits IDBATCHSIZE milliseconds, that is 100, after every batch including the
                    // last.
                    await Task.Delay(IDBATCHSIZE);
                }
                return downloadLines;
            }
            catch (Exception ex)
            {
                // An exception ends the loop, but the lines gathered from earlier batches are
                // still returned.
                ToolSet.Current.Logger?.Error("Download drawline error, market=" + market + ",code = " + hqCode + ", error:" + ex.ToString());
                PerformanceMonitorToolset.Current?.PerformanceMonitor?.OnBusinessException(nameof(DrawlineCloudStorageManager), nameof(DownloadCloudDrawlineAsync), "Download drawline error", ex);
            }
            return downloadLines;
        }

        /// <summary>
        /// 云上删除画线的请求
        /// </summary>
        /// <param name="deleteDrawline"></param>
        /// <returns></returns>
        private async Task<bool> UploadDeleteLinesRequest(DeletelinesReuqest deleteDrawline)
        {
            try
            {
                // An empty delete list counts as success without a request.
                if (deleteDrawline.Lines.Count == 0)
                {
                    return true;
                }
                deleteDrawline.DeviceID = _deviceID;
                string deleteData = JsonConvert.SerializeObject(deleteDrawline);
                if (string.IsNullOrEmpty(deleteData))
                {
                    return true;
                }
                foreach (var line in deleteDrawline.Lines)
                {
                    ToolSet.Current.Logger?.Info($"Upload Delete Drawlines, Period = {line.Period}, Page = {line.Page},Count = {line.IDs.Count}!");
                }
                string responseResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.DELETE, "https://drawline.example/metadata/lines/v1/delete_line", "application/json", deleteData, string.Empty).ConfigureAwait(false);
                JToken? data = DrawlineUtil.GetResponseJsonData(responseResult, "Upload Delete Drawlines Successed!", "Delete cloud drawline error");
                // Success needs a boolean response token that is true.
                return data != null && data.Type == JTokenType.Boolean && (bool)data;
            }
            catch (Exception ex)
            {
                ToolSet.Current.Logger?.Error("delete cloud drawline error:" + ex.ToString());
                PerformanceMonitorToolset.Current?.PerformanceMonitor?.OnBusinessException(nameof(DrawlineCloudStorageManager), nameof(UploadDeleteLinesRequest), "delete cloud drawline error", ex);
            }
            return false;
        }

        /// <summary>
        /// 成功上传xml后，从画线元数据里删除对应画线
        /// </summary>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <param name="lineVerisonDic"></param>
        private void UpdateDrawlineMetaData(string market, string code, Dictionary<long, string> lineVerisonDic)
        {
            // Only entries already in the cached metadata get the new version; IDs the cache does
            // not list are ignored, and nothing happens when the key is missing or its entry is
            // null.
            string key = market + "_" + code;
            if (AllLinesMateDataDic.ContainsKey(key))
            {
                var metaDatas = AllLinesMateDataDic[key];
                if (metaDatas != null)
                {
                    foreach (var data in metaDatas)
                    {
                        foreach (var item in data.LineList)
                        {
                            if (lineVerisonDic.ContainsKey(item.ID))
                            {
                                item.Version = lineVerisonDic[item.ID];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 成功上传xml后，填充画线元数据
        /// </summary>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <param name="lineVerisonDic"></param>
        private void InsertNewLineInToMetaData(string market, string code, string period, string page, Dictionary<GraphicsBase, string> uploadLines, Dictionary<long, string> lineVerisonDic)
        {
            string key = market + "_" + code;
            List<MetaDataLineModel> metaLines = new List<MetaDataLineModel>();
            List<MetaDataLineModel> metaCrossLines = new List<MetaDataLineModel>();
            foreach (var item in uploadLines)
            {
                MetaDataLineModel metaLine = new MetaDataLineModel();
                // For an accepted line with a numeric version, the failed-upload flag is cleared,
                // the version is stored in memory with TryAdd so an existing entry is kept, it is
                // written to VersionFile, and the line is filed as cross-period or normal.
                if (lineVerisonDic.ContainsKey(item.Key.CloudID))
                {
                    metaLine.ID = item.Key.CloudID;
                    if (long.TryParse(lineVerisonDic[item.Key.CloudID], out long version))
                    {
                        IniFile.SaveIniFile(NOTUPLOADLINES, item.Key.CloudID.ToString(), null, NotUploadLinesFile);
                        _ = _versionDic.TryAdd(item.Key.CloudID, version);
                        IniFile.SaveIniFile("Version", item.Key.CloudID.ToString(), version.ToString(), VersionFile);
                        metaLine.Version = lineVerisonDic[item.Key.CloudID];

                        if (item.Key.IsCrossPeriodLine)
                        {
                            metaCrossLines.Add(metaLine);
                        }
                        else
                        {
                            metaLines.Add(metaLine);
                        }
                    }
                }
                else
                {
                    // A line the server did not return has its CloudID reset to -1, so the next
                    // SetDrawlineNodeValue call gives it a fresh ID from the pool; a returned line
                    // with a non-numeric version keeps its ID and is not recorded.
                    item.Key.CloudID = -1;
                }
            }
            // With a cached entry both lists go through AddMetaData, which ignores an empty list.
            // Without one the normal group is added first; when both lists are non-empty the cross
            // group's TryAdd then fails and it is appended to the list just created.
            if (AllLinesMateDataDic.ContainsKey(key))
            {
                AddMetaData(key, period, page, metaLines);
                AddMetaData(key, CROSSPERIOD, page, metaCrossLines);
            }
            else
            {
                if (metaLines.Count > 0)
                {
                    var newMeta = new MetaDataResponseData();
                    newMeta.Period = period;
                    newMeta.Page = page;
                    newMeta.LineList = new List<MetaDataLineModel>();
                    newMeta.LineList.AddRange(metaLines);
                    AllLinesMateDataDic.TryAdd(key, new List<MetaDataResponseData> { newMeta });
                }
                if (metaCrossLines.Count > 0)
                {
                    var newMeta = new MetaDataResponseData();
                    newMeta.Period = CROSSPERIOD;
                    newMeta.Page = page;
                    newMeta.LineList = new List<MetaDataLineModel>();
                    newMeta.LineList.AddRange(metaCrossLines);
                    if (!AllLinesMateDataDic.TryAdd(key, new List<MetaDataResponseData> { newMeta }))
                    {
                        AllLinesMateDataDic[key]?.Add(newMeta);
                    }
                }
            }
        }

        /// <summary>
        /// 删除元数据
        /// </summary>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <param name="deleteLines"></param>
        private bool DeleteDrawlineMetaData(string market, string code, DeletelinesReuqest deleteLines)
        {
            string key = market + "_" + code;
            // Returns false when the key is missing or null, or at the first group or ID the cache
            // does not hold; removals already made stay, and UploadDeleteLinesAsync answers false
            // by downloading the metadata again.
            if (AllLinesMateDataDic.ContainsKey(key) && AllLinesMateDataDic[key] != null)
            {
                var metaData = AllLinesMateDataDic[key];
                foreach (var item in deleteLines.Lines)
                {
                    var findData = metaData?.Find(x => x.Page == item.Page && x.Period == item.Period);
                    if (findData != null)
                    {
                        foreach (var id in item.IDs)
                        {
                            var metaLine = findData.LineList.Find(x => x.ID == id);
                            if (metaLine != null)
                            {
                                findData.LineList.Remove(metaLine);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        // A group left with no IDs is removed from the security's list.
                        if (findData.LineList.Count == 0)
                        {
                            metaData?.Remove(findData);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 在元数据里添加新画线记录
        /// </summary>
        /// <param name="key"></param>
        /// <param name="period"></param>
        /// <param name="page"></param>
        /// <param name="metaLineList"></param>
        private void AddMetaData(string key, string period, string page, List<MetaDataLineModel> metaLineList)
        {
            // The key must already exist because the indexer throws otherwise;
            // InsertNewLineInToMetaData checks ContainsKey before calling. A null entry, left by a
            // failed fetch, is replaced by a new list holding only these lines.
            if (metaLineList.Count > 0)
            {
                if (AllLinesMateDataDic[key] != null)
                {
                    var findData = AllLinesMateDataDic[key]?.Find(x => x.Period == period && x.Page == page);
                    if (findData != null)
                    {
                        findData.LineList.AddRange(metaLineList);
                    }
                    else
                    {
                        var add = new MetaDataResponseData();
                        add.Page = page;
                        add.Period = period;
                        add.LineList = new List<MetaDataLineModel>();
                        add.LineList.AddRange(metaLineList);
                        AllLinesMateDataDic[key]?.Add(add);
                    }
                }
                else
                {
                    AllLinesMateDataDic[key] = new List<MetaDataResponseData>();
                    var add = new MetaDataResponseData();
                    add.Page = page;
                    add.Period = period;
                    add.LineList = new List<MetaDataLineModel>();
                    add.LineList.AddRange(metaLineList);
                    AllLinesMateDataDic[key]?.Add(add);
                }
            }
        }

        /// <summary>
        /// 批量申请ID
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        private async Task<bool> DownloadNewLineIDs(int count)
        {
            // Returns false when the async drawline function flag is not set, which makes
            // UploadNewLines stop before sending anything.
            if ((DrawLineControler.Current.FunctionTypes & DrawLineFunctionType.Enable_Drawline_Async) != DrawLineFunctionType.Enable_Drawline_Async)
            {
                return false;
            }
            // Enough IDs are cached only when the stack holds more than count, so an exact match
            // still triggers a fetch. The fetch size is count - cached + IDBATCHSIZE, doubled when
            // under 1000. Example: need 30, have 10, so 30 - 10 + 100 = 120, doubled to 240. The
            // stack is shared with Pop calls on other threads, so pushes and pops lock on it.
            if (_newIDs.Count > count)
            {
                return true;
            }
            else
            {
                var totalCount = count - _newIDs.Count + IDBATCHSIZE;
                if (totalCount < 1000)
                {
                    totalCount *= 2;
                }
                // A failed or empty fetch returns false and leaves the pool as it was.
                List<long> idLists = await GetCloudIDAsync(totalCount);
                if (idLists != null && idLists.Count > 0)
                {
                    lock (_newIDs)
                    {
                        foreach (long id in idLists)
                        {
                            _newIDs.Push(id);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 本地保存，注意有新线需要申请新的云端ID
        /// </summary>
        /// <param name="graphicsList"></param>
        /// <param name="fileName"></param>
        /// <param name="isCrossPeriodLine"></param>
        private void SaveGraphicsToXmlFile(IDrawLineChartFunction? func, List<GraphicsBase> graphicsList, string fileName, bool isCrossPeriodLine, Dictionary<GraphicsBase, string>? newLines, Dictionary<GraphicsBase, string>? modifiedLines, bool enableCloudSync, bool recordOperate)
        {
            // Builds the whole document in memory and writes it only at the end: a
            // DrawlineDataRoot element holding one DrawLine node per kept graphic.
            var xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", ""));
            var xmlroot = xmlDoc.CreateElement(DrawlineDataRoot);
            xmlDoc.AppendChild(xmlroot);
            var newDrawLineOpration = new HashSet<long>();  //标记前端操作，便于回退
            var modifyDrawLineOpration = new HashSet<long>();
            foreach (var item in graphicsList)
            {
                if (item == null)
                {
                    continue;
                }
                // Keeps only graphics whose cross-period flag equals isCrossPeriodLine, so the
                // normal and cross-period files are written from the same list by two calls; null
                // graphics and graphics with no key points are left out.
                if (isCrossPeriodLine && !item.IsCrossPeriodLine || !isCrossPeriodLine && item.IsCrossPeriodLine)
                {
                    continue;
                }
                if (item.XmlPointData.Count == 0)
                {
                    continue;
                }
                var node = xmlDoc.CreateElement(DrawlineConfigNames.DrawLine);
                _ = xmlroot.AppendChild(node);
                bool isNewLine = false;
                // After the filter, SetDrawlineNodeValue runs for every kept graphic; it assigns a
                // pooled cloud ID when CloudID is -1 and reports that as a new line.
                if (isCrossPeriodLine && item.IsCrossPeriodLine)
                {
                    isNewLine = SetDrawlineNodeValue(xmlDoc, node, item, _newIDs);
                }
                if (!isCrossPeriodLine && !item.IsCrossPeriodLine)
                {
                    isNewLine = SetDrawlineNodeValue(xmlDoc, node, item, _newIDs);
                }
                //记录前端操作
                if (isNewLine && recordOperate && func != null)
                {
                    // A new line's XML is pushed onto its history under the cloud ID it just
                    // received.
                    func.AddDrawLineXmlToStack(item.CloudID, node.OuterXml);
                    _ = newDrawLineOpration.Add(item.CloudID);
                }
                //记录需要在后台上传的画线数据
                //如果是新上传的画线，忽略修改项
                if (item.IsSyncCloudEnabled)
                {
                    // A line that just got an ID is queued as new and its Modified flag is left as
                    // is; otherwise a modified line is queued for a modify upload. Modified is
                    // cleared even when cloud sync is off, so a save with sync off uses up the
                    // edit.
                    if (enableCloudSync && isNewLine && newLines != null)
                    {
                        newLines[item] = node.OuterXml;
                    }
                    else
                    {
                        // A line still at -1 because the pool was empty is not new here; if
                        // modified it lands in modifiedLines, where GetModifiedUploadData skips
                        // it, and the next load queues it for upload.
                        if (item.Modified)
                        {
                            if (enableCloudSync && modifiedLines != null)
                            {
                                modifiedLines[item] = node.OuterXml;
                            }
                            item.Modified = false;

                            if (recordOperate && func != null)
                            {
                                _ = func.UpdateDrawLineHistoryXml(item.CloudID, node.OuterXml);
                                _ = modifyDrawLineOpration.Add(item.CloudID);
                            }
                        }
                    }
                }
            }
            // Only one undo operation is recorded per call: the new-line set when there is one,
            // otherwise the modified set.
            if (newDrawLineOpration.Count > 0 && func != null)
            {
                func.AddDrawlineOperation(newDrawLineOpration, OperationType.New);
            }
            else if (modifyDrawLineOpration.Count > 0 && func != null)
            {
                func.AddDrawlineOperation(modifyDrawLineOpration, OperationType.Modify);
            }
            // An existing file is rewritten even when no lines remain, which leaves it with an
            // empty root; a missing file is created only when there is something to write.
            if (File.Exists(fileName) || xmlroot.HasChildNodes)
            {
                _ = WeldalioFileHelper.XmlSave(xmlDoc, fileName);
            }
        }

        /// <summary>
        /// Writes one graphic's attributes and child nodes onto basicNode and returns true only
        /// when this call gave the graphic a cloud ID from the pool. It is static and takes the
        /// pool as a parameter, locking on that stack while popping.
        /// </summary>
        public static bool SetDrawlineNodeValue(XmlDocument xmlDoc, XmlElement basicNode, GraphicsBase graphic, Stack<long> _newIDs)
        {
            try
            {
                var isNewLine = false;
                basicNode.SetAttribute(DrawlineConfigNames.LineType, graphic.ID.ToString());
                // A graphic keeps CloudID -1 when the pool is null or empty; it is then written
                // with -1 and not reported as new.
                if (graphic.CloudID == -1 && _newIDs != null)
                {
                    lock (_newIDs)
                    {
                        if (_newIDs.Count > 0)
                        {
                            graphic.CloudID = _newIDs.Pop();
                            isNewLine = true;
                        }
                    }
                }
                basicNode.SetAttribute(DrawlineConfigNames.CloudId, graphic.CloudID.ToString());
                basicNode.SetAttribute(DrawlineConfigNames.LineName, graphic.Name);
                // Flags are written as "1" or "0", and the period ID attribute is written only for
                // cross-period lines.
                basicNode.SetAttribute(DrawlineConfigNames.IsCrossPeriodLine, graphic.IsCrossPeriodLine ? "1" : "0");
                if (graphic.IsCrossPeriodLine)
                {
                    basicNode.SetAttribute(DrawlineConfigNames.PeriodID, graphic.PeriodID);
                }
                basicNode.SetAttribute(DrawlineConfigNames.LineThickness, graphic.LineThickness.ToString());
                basicNode.SetAttribute(DrawlineConfigNames.IsLocked, graphic.Locked ? "1" : "0");
                basicNode.SetAttribute(DrawlineConfigNames.LineBrushKey, graphic.LineBrushKey);
                basicNode.SetAttribute(DrawlineConfigNames.LineOpacity, graphic.LineOpacity.ToString());
                basicNode.SetAttribute(DrawlineConfigNames.DashLineType, graphic.DashLineType.ToString());

                basicNode.SetAttribute(DrawlineConfigNames.BackgroundVisible, graphic.BackgroundVisible ? "1" : "0");
                basicNode.SetAttribute(DrawlineConfigNames.BackgroundBrushKey, graphic.BackgroundBrushKey);
                basicNode.SetAttribute(DrawlineConfigNames.BackgroundOpacity, graphic.BackgroundOpacity.ToString());

                basicNode.SetAttribute(DrawlineConfigNames.IsVisible, graphic.IsVisible ? "1" : "0");
                if (graphic.IsShowTextMark != null)
                {
                    basicNode.SetAttribute(DrawlineConfigNames.IsShowTextMark, graphic.IsShowTextMark.Value ? "1" : "0");
                }
                // A non-positive ExtendLine is written as "0", while ArrowType is written only
                // when positive.
                if (graphic.ExtendLine > 0)
                {
                    basicNode.SetAttribute(DrawlineConfigNames.ExtendLine, graphic.ExtendLine.ToString());
                }
                else
                {
                    basicNode.SetAttribute(DrawlineConfigNames.ExtendLine, "0");
                }
                var arrowType = graphic.ArrowType;
                if (arrowType > 0)
                {
                    basicNode.SetAttribute(DrawlineConfigNames.ArrowType, arrowType.ToString());
                }

                if (graphic is GraphicsGraffitiLine line)
                {
                    string graffitiString = line.GraffitiPath.ToString();
                    basicNode.SetAttribute(DrawlineConfigNames.GraffitiPath, graffitiString);
                    basicNode.SetAttribute(DrawlineConfigNames.OriginXUnitWidth, line.OriginXUnitWidth.ToString());
                    basicNode.SetAttribute(DrawlineConfigNames.OriginYUnitHeight, line.OriginYUnitHeight.ToString());
                    basicNode.SetAttribute(DrawlineConfigNames.InitOverTurnState, line.InitOverTurnState ? "1" : "0");
                }

                if (graphic.UsingObjectColor)
                {
                    basicNode.SetAttribute("Color", HelperFunctions.color_to_int(graphic.ObjectColor).ToString());
                }

                if (graphic is GraphicsFibPeriodLine lineFib)
                {
                    // fib的线分两种
                    basicNode.SetAttribute(DrawlineConfigNames.IsNewTypeFib, lineFib.IsNewTypeFib ? "1" : "0");
                }

                if (graphic is IGraphicsTextBase)
                {
                    basicNode.SetAttribute(DrawlineConfigNames.TextFontFamilyName, graphic.TextFontFamilyName);
                    basicNode.SetAttribute(DrawlineConfigNames.TextFontBrushKey, graphic.TextFontBrushKey);
                    basicNode.SetAttribute(DrawlineConfigNames.TextContent, graphic.TextContent);
                    basicNode.SetAttribute(DrawlineConfigNames.TextBold, graphic.TextBold ? "1" : "0");
                    basicNode.SetAttribute(DrawlineConfigNames.TextUnderline, graphic.TextUnderline ? "1" : "0");
                    basicNode.SetAttribute(DrawlineConfigNames.TextFontSize, graphic.TextFontSize.ToString());
                    basicNode.SetAttribute(DrawlineConfigNames.TextBorderVisible, graphic.BorderVisible ? "1" : "0");
                    if (graphic is GraphicsText || graphic is GraphicsCallout)
                    {
                        basicNode.SetAttribute(DrawlineConfigNames.TextMaxLength, graphic.TextMaxLength.ToString());
                    }
                }

                if (graphic is GraphicsProfitLossbase lossbase)
                {
                    basicNode.SetAttribute(DrawlineConfigNames.IsPercentageMode, lossbase.IsPercentageMode ? "1" : "0");
                }
                // Extra properties come after the fixed attributes, and SetAttribute replaces an
                // existing value, so an extra key that has a fixed attribute's name overrides that
                // value.
                foreach (var keyValuePair in graphic.ExtraProperty)
                {
                    basicNode.SetAttribute(keyValuePair.Key, keyValuePair.Value);
                }

                if (graphic is GraphicsMultiScaleLinesBase)
                {
                    // Only checked scale lines get a DynamicLineConfig child; unchecked ones are
                    // left out of the XML.
                    foreach (var config in graphic.LineConfigs)
                    {
                        if (config.IsChecked)
                        {
                            var dynamicNode = xmlDoc.CreateElement(DrawlineConfigNames.DynamicLineConfig);
                            _ = basicNode.AppendChild(dynamicNode);
                            dynamicNode.SetAttribute(DrawlineConfigNames.DynamicLineIndex, config.Index.ToString());
                            dynamicNode.SetAttribute(DrawlineConfigNames.DynamicLineIsChecked, "1");
                            dynamicNode.SetAttribute(DrawlineConfigNames.DynamicLineScale, config.Scale.ToString());
                            dynamicNode.SetAttribute(DrawlineConfigNames.DynamicLineBackgroundBrushKey, config.Brushkey.ToString());
                            dynamicNode.SetAttribute(DrawlineConfigNames.DynamicLineBackgroundOpacity, config.Opacity.ToString());

                            foreach (var keyValuePair in config.ExtraProperty)
                            {
                                dynamicNode.SetAttribute(keyValuePair.Key, keyValuePair.Value);
                            }
                        }
                    }
                }

                //不是跨周期
                if (!graphic.IsCrossPeriodLine && graphic.XmlBasePoint != null)
                {
                    // The base point is written only for non-cross-period lines; inside this block
                    // FuQuanState is added only for GraphicsHorizonLine and
                    // GraphicsProfitLossbase, and times use the yyyyMMddHHmmss format.
                    var xmlBasePointNode = xmlDoc.CreateElement(DrawlineConfigNames.BasePoint);
                    _ = basicNode.AppendChild(xmlBasePointNode);
                    string t0 = graphic.XmlBasePoint.RealTime.ToString("yyyyMMddHHmmss");
                    xmlBasePointNode.SetAttribute(DrawlineConfigNames.XTime, t0);
                    xmlBasePointNode.SetAttribute(DrawlineConfigNames.YData, graphic.XmlBasePoint.Price.ToString());
                    xmlBasePointNode.SetAttribute(DrawlineConfigNames.OpenPrice, graphic.XmlBasePoint.OpenPrice.ToString());
                    if (!string.IsNullOrEmpty(graphic.XmlBasePoint.FuquanState))
                    {
                        if (graphic.IsCrossPeriodLine || graphic is GraphicsHorizonLine || graphic is GraphicsProfitLossbase)
                        {
                            xmlBasePointNode.SetAttribute(DrawlineConfigNames.FuQuanState, graphic.XmlBasePoint.FuquanState.ToString());
                        }
                    }

                    foreach (var keyValuePair in graphic.XmlBasePoint.ExtraProperty)
                    {
                        xmlBasePointNode.SetAttribute(keyValuePair.Key, keyValuePair.Value);
                    }
                }

                // Each key point becomes a KeyPoint child in list order with the same time format;
                // FuQuanState is written only on cross-period lines.
                foreach (KeyPointData pp in graphic.XmlPointData)
                {
                    var xmlNode = xmlDoc.CreateElement(DrawlineConfigNames.KeyPoint);
                    _ = basicNode.AppendChild(xmlNode);
                    string t0 = pp.RealTime.ToString("yyyyMMddHHmmss");
                    xmlNode.SetAttribute(DrawlineConfigNames.XTime, t0);
                    xmlNode.SetAttribute(DrawlineConfigNames.Distance, pp.Distance.ToString());
                    xmlNode.SetAttribute(DrawlineConfigNames.YDataType, "20480");
                    xmlNode.SetAttribute(DrawlineConfigNames.YData, pp.Price.ToString());
                    xmlNode.SetAttribute(DrawlineConfigNames.OpenPrice, pp.OpenPrice.ToString());
                    if (graphic.IsCrossPeriodLine && !string.IsNullOrEmpty(pp.FuquanState))
                    {
                        xmlNode.SetAttribute(DrawlineConfigNames.FuQuanState, pp.FuquanState.ToString());
                    }

                    foreach (var keyValuePair in pp.ExtraProperty)
                    {
                        xmlNode.SetAttribute(keyValuePair.Key, keyValuePair.Value);
                    }
                }

                return isNewLine;
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported and false is returned, even if an ID was
                // already popped; the graphic then keeps that ID but the caller does not treat it
                // as new.
                PerformanceMonitorToolset.Current?.PerformanceMonitor?.OnBusinessException(nameof(DrawlineCloudStorageManager), nameof(SetDrawlineNodeValue), "SetDrawlineNodeValue error", ex);
                ToolSet.Current.Logger?.Error("Writing xml node attribute for drawline failed with error: " + ex.ToString());
            }
            return false;
        }

        private static void DeleteEmptyFolder(string folderName, bool isEmptyDeleted)
        {
            // Deletes the folder only when it exists, has no entries and isEmptyDeleted is true.
            if (Directory.Exists(folderName))
            {
                var entries = Directory.EnumerateFileSystemEntries(folderName);
                if (entries == null || !entries.Any())
                {
                    if (isEmptyDeleted)
                    {
                        WeldalioDirectory.DeleteDirectory(folderName);
                    }
                }
            }
        }

        /// <summary>
        /// 重名目录
        /// </summary>
        /// <param name="security"></param>
        /// <param name="isSaving"></param>
        /// <returns></returns>
        private string RenameDirectory(Security security, bool isSaving = true)
        {
            // Moves a security folder named by security.ToString() to the market_code name; if
            // both exist, the old one is deleted with its contents and the new one wins. When
            // saving, a missing folder is created; when loading, none is created and an empty one
            // is removed, so a load leaves no empty folder behind.
            lock (_objLock)
            {
                var oldCondition = AppDomain.CurrentDomain.BaseDirectory + "users\\" + _userName + "\\" + _drawlineDataDirRoot + "\\" + security.ToString();
                var newCondition = AppDomain.CurrentDomain.BaseDirectory + "users\\" + _userName + "\\" + _drawlineDataDirRoot + "\\" + security.Market.ToString() + "_" + security.Code.ToString();
                try
                {
                    if (Directory.Exists(oldCondition))
                    {
                        if (!Directory.Exists(newCondition))
                        {
                            Directory.Move(oldCondition, newCondition);
                        }
                        else
                        {
                            Directory.Delete(oldCondition, true);
                        }
                    }
                    else
                    {
                        if (isSaving && !Directory.Exists(newCondition))
                        {
                            _ = Directory.CreateDirectory(newCondition);
                        }
                    }
                    if (!isSaving)
                    {
                        DeleteEmptyFolder(newCondition, true);
                    }
                    // The new path is returned even after an error, so callers still build file
                    // names from it.
                    return newCondition;
                }
                catch (Exception ex)
                {
                    PerformanceMonitorToolset.Current?.PerformanceMonitor?.OnBusinessException(nameof(DrawlineCloudStorageManager), nameof(RenameDirectory), "RenameDirectory error", ex);
                    ToolSet.Current.Logger?.Error("DrawlineCloudStorage，RenameDirectory Error：" + ex.ToString());
                    return newCondition;
                }
            }
        }

        /// <summary>
        /// 获取文件名
        /// </summary>
        /// <param name="func"></param>
        /// <param name="isSaving"></param>
        private void GetFilePath(IDrawLineChartFunction func, bool isSaving, out string oldFullPath, out string fullPath, out string crossPeriodfullPath)
        {
            string filepath = RenameDirectory(func.CurrentSecurity, isSaving);
            // For a candle chart with period real ID 101 and indicator key K the paths end in
            // 101_K.xml, 101_C09C8_K.xml and crossperiod_K.xml; other charts use the fixed
            // prefixes 8192 and 8192_109c8, and with no indicator key the names just end in
            // ".xml".
            string suffix = func.IsCandle() ? func.GetPeriod().GetRealId().ToString() : "8192";
            string oldSuffix = func.IsCandle() ? func.GetPeriod().GetRealId().ToString() + "_C09C8" : "8192_109c8";
            string crosssuffix = _crossFileName;
            if (!string.IsNullOrEmpty(func.IndicatorKey))
            {
                suffix += "_" + func.IndicatorKey + ".xml";
                oldSuffix += "_" + func.IndicatorKey + ".xml";
                crosssuffix += "_" + func.IndicatorKey + ".xml";
            }
            else
            {
                suffix += ".xml";
                oldSuffix += ".xml";
                crosssuffix += ".xml";
            }
            fullPath = filepath + "\\" + suffix;
            oldFullPath = filepath + "\\" + oldSuffix;
            crossPeriodfullPath = filepath + "\\" + crosssuffix;
        }

        /// <summary>
        /// 通过ID从云上获取画线数据
        /// </summary>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <param name="period"></param>
        /// <param name="page"></param>
        /// <param name="downloadLines"></param>
        private async Task DownloadLinesFromCloud(string market, string code, string period, string page, List<long> downloadLines)
        {
            // An empty ID list makes no request.
            if (downloadLines.Count == 0)
            {
                return;
            }
            try
            {
                var drawlineDownload = await DownloadCloudDrawlineAsync(market, code, downloadLines);
                if (drawlineDownload != null)
                {
                    if (drawlineDownload.Code == 0)
                    {
                        // Insertion runs synchronously on the UI thread because it changes chart
                        // graphics and saves files; any other response code is only logged.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            InsertDownloadLinesToChartFunction(period, page, drawlineDownload.Data);
                        }));
                    }
                    else
                    {
                        ToolSet.Current.Logger?.Error($"Download drawline data error! Code = {drawlineDownload.Code}");
                    }
                }
            }
            catch (Exception ex)
            {
                ToolSet.Current.Logger?.Error("Download drawline data error! Exception:" + ex.ToString());
                PerformanceMonitorToolset.Current?.PerformanceMonitor?.OnBusinessException(nameof(DrawlineCloudStorageManager), nameof(DownloadLinesFromCloud), "DownloadLinesFromCloud error", ex);
            }
        }

        /// <summary>
        /// 插入下载数据
        /// </summary>
        /// <param name="period"></param>
        /// <param name="page"></param>
        /// <param name="downloadLines"></param>
        private void InsertDownloadLinesToChartFunction(string period, string page, DownloadLineResponseData downloadLines)
        {
            // Nothing is applied when the download has no lines or the page is empty.
            if (downloadLines.LineList.Count == 0)
            {
                return;
            }
            if (string.IsNullOrEmpty(page))
            {
                return;
            }
            List<string> lineVersions = new List<string>();  //记录所有版本
            var chartFunctions = DrawlineManager.GetInstance().DrawLineChartFunctions;
            foreach (var func in chartFunctions)
            {
                if (Security.IsNullOrBad(func.CurrentSecurity) || !func.CurrentCanvas.IsVisible)
                {
                    continue;
                }
                var curMarket = func.CurrentSecurity.Market.ToString();
                var curCode = func.CurrentSecurity.Code.ToString();
                var period_id = func.GetPeriodID();
                var curPage = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                // Only the first visible chart whose market, code, page and period all match
                // receives the lines; the loop then breaks, and the save it runs also calls
                // UpdateOtherChartLines for the other charts.
                if (downloadLines.Market == curMarket && downloadLines.Code == curCode && curPage == page && period == period_id)
                {
                    var candles = func.GetAllCandleDateTimes(out double di, out DateTime dt0, out int by);
                    XmlDocument xmlDoc = new XmlDocument();
                    // xmlDoc is reused for every line; LoadXml throws on malformed XML, which ends
                    // the whole insertion, and the exception is caught in DownloadLinesFromCloud.
                    foreach (var item in downloadLines.LineList)
                    {
                        xmlDoc.LoadXml(item.LineXmlData);
                        if (xmlDoc.HasChildNodes && xmlDoc.FirstChild != null)
                        {
                            var g = DrawLineCommon.GetDrawLineFromXml(func, xmlDoc.FirstChild, candles, di, dt0, by);
                            // A parsed, sync-enabled line replaces any graphic with the same cloud
                            // ID, and its history is reset to hold only the downloaded XML.
                            if (g != null && g.IsSyncCloudEnabled)
                            {

                                var findline = func.GraphicsList.Find(x => x.CloudID == item.ID);
                                if (findline != null)
                                {
                                    func.GraphicsList.Remove(findline);
                                }
                                g.CloudID = item.ID;
                                func.GraphicsList.Add(g);
                                if (func.DrawLineHistoryXml.ContainsKey(item.ID))
                                {
                                    func.DrawLineHistoryXml[item.ID].Clear();
                                    func.DrawLineHistoryXml[item.ID].Push(item.LineXmlData);
                                }
                                else
                                {
                                    func.AddDrawLineXmlToStack(item.ID, item.LineXmlData);
                                }
                                // A numeric version updates the in-memory map and is collected for
                                // the version file; a line without one keeps whatever version was
                                // recorded before.
                                if (long.TryParse(item.Version, out long version))
                                {
                                    _versionDic[item.ID] = version;
                                    lineVersions.Add($"{item.ID}={version}");
                                }
                            }
                        }
                    }
                    // Undo records are cleared and the chart is saved with cloud sync and
                    // operation recording off, so this save uploads nothing.
                    func.OperationRecord.Clear();
                    func.RefreshDrawing();
                    SaveDataToXml(func, true, false, false);
                    DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                    break;
                }
            }
            // Versions are appended, not rewritten. LoadDrawLineVersion keeps the highest value per
            // ID, so at the next start these appended lines win over older entries for the same ID.
            if (lineVersions.Count > 0)
            {
                File.AppendAllLines(VersionFile, lineVersions);
            }
        }

        /// <summary>
        /// 上传画线到云端
        /// </summary>
        /// <param name="graphicsList"></param>
        /// <param name="oldFullPath"></param>
        /// <param name="fullPath"></param>
        /// <param name="crossPeriodfullPath"></param>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <param name="period"></param>
        /// <param name="page"></param>
        /// <param name="uploadLines"></param>
        /// <param name="needSave"></param>
        private async Task UploadNewLines(List<GraphicsBase> graphicsList, string oldFullPath, string fullPath, string crossPeriodfullPath,
            string market, string code, string period, string page, Dictionary<GraphicsBase, string> uploadLines, bool needSave)
        {
            // Nothing is sent for an empty set or an empty page. The pool is topped up for the
            // whole set first, and a false top-up, as with the async drawline feature off, ends
            // the upload.
            if (uploadLines.Count == 0 || string.IsNullOrEmpty(page))
            {
                return;
            }
            if (!await DownloadNewLineIDs(uploadLines.Count))
            {
                return;
            }
            bool uploadSuccess = false;
            // Up to DrawlineRequestBatchSize lines go in one request; beyond that they are split
            // into batches, each sent after a 300 ms pause. With a batch size of 20, 45 lines give
            // Ceiling(2.25) = 3 requests of 20, 20 and 5.
            if (uploadLines.Count < DrawlineManager.DrawlineRequestBatchSize + 1)
            {
                uploadSuccess = await UploadNewlinesRequestAsync(market, code, period, page, uploadLines);
            }
            else
            {
                int skip = 0;
                int take = DrawlineManager.DrawlineRequestBatchSize;
                var count = (int)Math.Ceiling((double)uploadLines.Count / take);
                for (int i = 0; i < count; i++)
                {
                    var groups = uploadLines.Skip(skip).Take(take).ToDictionary(x => x.Key, x => x.Value);
                    skip += take;
                    await Task.Delay(REQUESTDELAYTIME);
                    if (await UploadNewlinesRequestAsync(market, code, period, page, groups))
                    {
                        uploadSuccess = true;
                    }
                }
            }
            // The upload counts as successful when any batch succeeded. Only LoadGraphicsFromFile
            // passes needSave true, since its files may still hold -1 for these lines;
            // SaveDataToXml passes false because it wrote its file after the IDs were assigned.
            if (uploadSuccess && needSave)
            {
                //保存xml,更新了id,避免重复上传
                WeldalioFileHelper.Delete(oldFullPath);
                // The rewrite runs on the UI thread with no new or modified collection and no undo
                // recording, using the chart's current list when it still shows these lines, so
                // edits made during the upload are kept.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    List<GraphicsBase> currentGraphics = GetShownGraphics(market, code, period, page, graphicsList) ?? graphicsList;
                    SaveGraphicsToXmlFile(null, currentGraphics, fullPath, false, null, null, false, false);
                    SaveGraphicsToXmlFile(null, currentGraphics, crossPeriodfullPath, true, null, null, false, false);
                }));
            }
        }

        /// <summary>
        /// Returns a copy of the current lines of the chart that still shows the loaded lines for
        /// this security, period and page, or null if there is none.
        /// </summary>
        private static List<GraphicsBase>? GetShownGraphics(string market, string code, string period, string page, List<GraphicsBase> loadedGraphics)
        {
            foreach (var func in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                if (Security.IsNullOrBad(func.CurrentSecurity))
                {
                    continue;
                }
                // A chart qualifies only if it shares at least one graphic instance with the
                // loaded list, so a chart that has since reloaded or switched security is not
                // used; the copy lets the caller save without enumerating the live list.
                if (func.CurrentSecurity.Market.ToString() == market && func.CurrentSecurity.Code.ToString() == code && func.GetPeriodID() == period
                    && IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey) == page && func.GraphicsList.Any(loadedGraphics.Contains))
                {
                    return new List<GraphicsBase>(func.GraphicsList);
                }
            }
            return null;
        }

        private async Task<bool> UploadNewlinesRequestAsync(string market, string code, string period, string page, Dictionary<GraphicsBase, string> uploadLines)
        {
            UploadNewLineRequest uploadRequest = new UploadNewLineRequest();
            uploadRequest.Market = market;
            uploadRequest.Code = code;
            uploadRequest.LineList = new List<UploadLineMode>();
            foreach (var item in uploadLines)
            {
                UploadLineMode line = new UploadLineMode();
                // A line still at -1 takes an ID from the pool here; when the pool is empty it is
                // left out of the request and keeps -1.
                if (item.Key.CloudID == -1)
                {
                    lock (_newIDs)
                    {
                        if (_newIDs.Count <= 0)
                        {
                            continue;
                        }
                        item.Key.CloudID = _newIDs.Pop();
                    }
                }
                line.ID = item.Key.CloudID;
                // Cross-period lines are sent under CROSSPERIOD instead of the chart's period, the
                // same way metadata groups them.
                line.Period = item.Key.IsCrossPeriodLine ? CROSSPERIOD : period;
                line.Page = page;
                line.LineType = item.Key.ID;
                line.Source = 1;
                line.LineXmlData = item.Value;
                uploadRequest.LineList.Add(line);
            }
            var lineVerisonDic = await UploadNewLinesToCloudAsync(uploadRequest);
            // With no versions back, every line in this batch, including those left out for lack
            // of an ID, is flagged "1" in NotUploadLinesFile so LoadGraphicsFromXml queues it for
            // upload again; otherwise the returned versions go into metadata.
            if (lineVerisonDic == null || lineVerisonDic.Count == 0)
            {
                foreach (var item in uploadLines)
                {
                    IniFile.SaveIniFile(NOTUPLOADLINES, item.Key.CloudID.ToString(), "1", NotUploadLinesFile);
                }
                return false;
            }
            else
            {
                //更新元数据
                InsertNewLineInToMetaData(market, code, period, page, uploadLines, lineVerisonDic);
            }
            return true;
        }

        /// <summary>
        /// 上传修改
        /// </summary>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <param name="period"></param>
        /// <param name="page"></param>
        /// <param name="modifiedLines"></param>
        private void UploadModifiedLines(string market, string code, string period, string page, Dictionary<GraphicsBase, string> modifiedLines)
        {
            if (modifiedLines.Count == 0 || string.IsNullOrEmpty(page))
            {
                return;
            }
            // Lines still at CloudID -1 are dropped by GetModifiedUploadData, so a save whose only
            // edits are on unassigned lines sends nothing.
            var modifiedLinesRequest = GetModifiedUploadData(market, code, period, page, modifiedLines);
            if (modifiedLinesRequest.LineList.Count == 0)
            {
                return;
            }
            _delayUploadTimer?.Stop();
            // Merges into a pending request for the same market and code, replacing an entry with
            // the same ID, so only the latest XML of each line is uploaded; edits to two lines of
            // one security within 500 ms go out as one request.
            lock (_toBeUploadModifyLines)
            {
                bool isAdd = false;
                foreach (var waitUpload in _toBeUploadModifyLines)
                {
                    if (waitUpload.Market == modifiedLinesRequest.Market && waitUpload.Code == modifiedLinesRequest.Code)
                    {
                        isAdd = true;
                        foreach (var line in modifiedLinesRequest.LineList)
                        {
                            var findOne = waitUpload.LineList.Find(x => x.ID == line.ID);
                            if (findOne != null)
                            {
                                waitUpload.LineList.Remove(findOne);
                            }
                            waitUpload.LineList.Add(line);
                        }
                    }
                }
                if (!isAdd)
                {
                    _toBeUploadModifyLines.Add(modifiedLinesRequest);
                }
            }
            _delayUploadTimer?.Start();
        }

        private bool TryTakeModifiedLines(out ModifiedLinesRequest lines)
        {
            // Takes under the same lock as the merge, so a request is never taken while lines are
            // being added to it.
            lock (_toBeUploadModifyLines)
            {
                return _toBeUploadModifyLines.TryTake(out lines);
            }
        }

        private async Task UploadModifiedLinesAsync(ModifiedLinesRequest lines)
        {
            try
            {
                var lineVerisonDic = await UploadModifiedLinesToCloudAsync(lines);
                // Each returned version is stored in memory and in VersionFile, so the next modify
                // sends it as the base version; a non-numeric version is only logged. Cached
                // metadata versions are then updated for the same IDs.
                if (lineVerisonDic.Count > 0)
                {
                    foreach (var item in lineVerisonDic)
                    {
                        if (long.TryParse(lineVerisonDic[item.Key], out long version))
                        {
                            _versionDic[item.Key] = version;
                            IniFile.SaveIniFile(VERSION, item.Key.ToString(), version.ToString(), VersionFile);
                        }
                        else
                        {
                            ToolSet.Current.Logger?.Error($"Modified line ID And version miss match, ID={item.Key}!");
                        }
                    }
                    //修改元数据 Version
                    UpdateDrawlineMetaData(lines.Market, lines.Code, lineVerisonDic);
                    ToolSet.Current.Logger?.Info($"update ModifiedLines to cloud {lines.Code}");
                }
            }
            catch (Exception ex)
            {
                ToolSet.Current.Logger?.Error("Upload modified lines error:" + ex.ToString());
                PerformanceMonitorToolset.Current?.PerformanceMonitor?.OnBusinessException(nameof(DrawlineCloudStorageManager), nameof(UploadModifiedLinesAsync), "", ex);
            }
        }

        private ModifiedLinesRequest GetModifiedUploadData(string market, string code, string period, string page, Dictionary<GraphicsBase, string> modifiedLines)
        {
            ModifiedLinesRequest modifyRequest = new ModifiedLinesRequest();
            modifyRequest.Market = market;
            modifyRequest.Code = code;
            modifyRequest.LineList = new List<ModifiedRequestData>();
            foreach (var item in modifiedLines)
            {
                string linePeriod = item.Key.IsCrossPeriodLine ? CROSSPERIOD : period;
                // Only lines with a cloud ID are included; cross-period lines use CROSSPERIOD as
                // their period.
                if (item.Key.CloudID != -1)
                {
                    var modifyLine = GetModifiedOneData(item.Key.CloudID, linePeriod, page, item.Key.ID, item.Value);
                    if (modifyLine != null)
                    {
                        modifyRequest.LineList.Add(modifyLine);
                    }
                    else
                    {
                        item.Key.Modified = true;
                    }
                }
            }
            return modifyRequest;
        }

        public ModifiedRequestData GetModifiedOneData(long id, string period, string page, int lineType, string xml)
        {
            // The version sent is the last one recorded for the ID, or "-1" when none is known,
            // for example a line whose version was never loaded or returned.
            return new ModifiedRequestData
            {
                ID = id,
                Period = period,
                Page = page,
                LineType = lineType,
                Version = _versionDic.ContainsKey(id) ? _versionDic[id].ToString() : "-1",
                LineXmlData = xml
            };
        }

        /// <summary>
        /// 上传删除数据到云上
        /// </summary>
        /// <param name="deleteLines"></param>
        /// <param name="securityKey"></param>
        /// <param name="largeData"></param>
        /// <param name="lastBatch"></param>
        private async Task UploadDeleteLinesAsync(DeletelinesReuqest deleteLines, string securityKey, string securityCrossKey, bool largeData, bool lastBatch)
        {
            // After a successful delete the cached metadata is trimmed locally, except in
            // large-data mode, and re-downloaded when the trim finds a mismatch; the last batch
            // always re-downloads, so a large delete ends with fresh metadata.
            if (await UploadDeleteLinesRequest(deleteLines).ConfigureAwait(false))
            {
                if (!largeData && !DeleteDrawlineMetaData(deleteLines.Market, deleteLines.Code, deleteLines))
                {
                    await DownloadDrawLineMetaData(deleteLines.Market, deleteLines.Code).ConfigureAwait(false);
                }
                if (lastBatch)
                {
                    await DownloadDrawLineMetaData(deleteLines.Market, deleteLines.Code).ConfigureAwait(false);
                }
            }
            // The last batch clears both uploading flags whether or not the delete succeeded, so
            // cloud sync resumes for that chart.
            if (lastBatch && !string.IsNullOrEmpty(securityKey))
            {
                UploadingStateDic[securityKey] = false;
                UploadingStateDic[securityCrossKey] = false;
            }
        }

        public async Task CheckDrawLineMetaData(string market, string code)
        {
            // The key is checked again inside the lock, so a caller that waited while another
            // downloaded does not fetch again; a null entry counts as present, so a failed fetch
            // is not retried here.
            string key = market + "_" + code;
            if (!AllLinesMateDataDic.ContainsKey(key))
            {
                using (await _threadAsyncLock.LockAsync())
                {
                    if (!AllLinesMateDataDic.ContainsKey(key))
                    {
                        await DownloadDrawLineMetaData(market, code).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// 加载本地画线，并解析
        /// </summary>
        /// <param name="func"></param>
        /// <param name="requiredCloudSync">开启云同步</param>
        public void LoadGraphicsFromFile(IDrawLineChartFunction func, bool requiredCloudSync)
        {
            try
            {
                // Without a security nothing is cleared or loaded.
                if (func.CurrentSecurity == null)
                {
                    return;
                }
                //清空数据
                func.GraphicsList.Clear();
                func.OperationRecord.Clear();
                func.DrawLineHistoryXml.Clear();
                // isSaving is false, so the security folder is not created, and an empty one is
                // removed.
                GetFilePath(func, false, out string oldFullPath, out string fullPath, out string crossPeriodfullPath);
                Dictionary<GraphicsBase, string> needUploadLines = new Dictionary<GraphicsBase, string>();
                List<long> needDownloadLines = new List<long>();
                string period = func.GetPeriodID();
                string page = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                string market = func.CurrentSecurity.Market.ToString();
                string code = func.CurrentSecurity.Code.ToString();
                bool findNeedDeleteLines = false;
                List<GraphicsBase> allGraphics = new List<GraphicsBase>();
                List<MetaDataLineModel> lineMetaDatas = new List<MetaDataLineModel>();
                string key = market + "_" + code + "_" + period + "_" + page;
                string crossKey = market + "_" + code + "_" + CROSSPERIOD + "_" + func.IndicatorKey;
                // Cloud sync is turned off when the page is empty or an upload for this chart or
                // its cross-period lines is running; with sync off every parsed line is kept and
                // nothing is queued.
                if (string.IsNullOrEmpty(page) || UploadingStateDic.ContainsKey(key) && UploadingStateDic[key] || UploadingStateDic.ContainsKey(crossKey) && UploadingStateDic[crossKey])
                {
                    requiredCloudSync = false;
                }
                string metaDataKey = market + "_" + code;
                // Every cloud ID in this period/page group starts in the download list;
                // LoadGraphicsFromXml removes those held locally at a version not older than the
                // cloud's, so what remains are lines missing locally or newer in the cloud.
                if (requiredCloudSync && AllLinesMateDataDic.ContainsKey(metaDataKey) && AllLinesMateDataDic[metaDataKey] != null)
                {
                    var metaData = AllLinesMateDataDic[metaDataKey]?.Find(x => x.Period == period && x.Page == page);
                    if (metaData != null && metaData.LineList.Count > 0)
                    {
                        foreach (var line in metaData.LineList)
                        {
                            needDownloadLines.Add(line.ID);
                            lineMetaDatas.Add(line);
                        }
                    }
                }
                List<KeyValuePair<string, bool>> loadXmls = new List<KeyValuePair<string, bool>>();
                // The old-format file is read before the current one and both feed the same lists;
                // each file's load result is kept so files with no lines can be deleted
                // afterwards.
                if (File.Exists(oldFullPath))
                {
                    XmlDocument xmlDoc2 = new XmlDocument();
                    xmlDoc2.Load(oldFullPath);
                    bool loaded = LoadGraphicsFromXml(func, xmlDoc2, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, lineMetaDatas, ref findNeedDeleteLines);
                    loadXmls.Add(new KeyValuePair<string, bool>(oldFullPath, loaded));
                }
                if (File.Exists(fullPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(fullPath);
                    bool loaded = LoadGraphicsFromXml(func, xmlDoc, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, lineMetaDatas, ref findNeedDeleteLines);
                    loadXmls.Add(new KeyValuePair<string, bool>(fullPath, loaded));
                }
                // If a line was dropped because the cloud no longer lists it, the normal-period
                // lines kept from both files are written into the current file and the old-format
                // file is deleted.
                if (findNeedDeleteLines)
                {
                    //保存数据
                    _ = WeldalioFileHelper.Delete(oldFullPath);
                    SaveGraphicsToXmlFile(null, allGraphics, fullPath, false, null, null, false, false);
                    findNeedDeleteLines = false;
                }
                // Cross-period metadata is added only after the normal files are loaded. When
                // IsDeputyChart is true only the group for this page is used; otherwise both the
                // 109C8 and C09C8 groups are gathered, as HandlePushData also treats those two
                // pages alike.
                if (requiredCloudSync && AllLinesMateDataDic.ContainsKey(metaDataKey) && AllLinesMateDataDic[metaDataKey] != null)
                {
                    if (func.IsDeputyChart)
                    {
                        var metaCrossData = AllLinesMateDataDic[metaDataKey]?.Find(x => x.Period == CROSSPERIOD && x.Page == page);
                        if (metaCrossData != null && metaCrossData.LineList.Count > 0)
                        {
                            foreach (var line in metaCrossData.LineList)
                            {
                                needDownloadLines.Add(line.ID);
                                lineMetaDatas.Add(line);
                            }
                        }
                    }
                    else
                    {
                        var metaCrossDatas = AllLinesMateDataDic[metaDataKey]?.FindAll(x => x.Period == CROSSPERIOD && (x.Page == "109C8" || x.Page == "C09C8"));
                        if (metaCrossDatas != null)
                        {
                            foreach (var metaCrossData in metaCrossDatas)
                            {
                                if (metaCrossData.LineList.Count > 0)
                                {
                                    foreach (var line in metaCrossData.LineList)
                                    {
                                        needDownloadLines.Add(line.ID);
                                        lineMetaDatas.Add(line);
                                    }
                                }
                            }
                        }
                    }
                }
                if (File.Exists(crossPeriodfullPath))
                {
                    XmlDocument xmlDocCross = new XmlDocument();
                    xmlDocCross.Load(crossPeriodfullPath);
                    bool loaded = LoadGraphicsFromXml(func, xmlDocCross, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, lineMetaDatas, ref findNeedDeleteLines);
                    loadXmls.Add(new KeyValuePair<string, bool>(crossPeriodfullPath, loaded));
                }
                // findNeedDeleteLines was reset after the first rewrite, so the cross-period file
                // is rewritten only when its own load dropped a line.
                if (findNeedDeleteLines)
                {
                    SaveGraphicsToXmlFile(null, allGraphics, crossPeriodfullPath, true, null, null, false, false);
                }
                func.SetCrossPeriodLineVisible();
                // Files that had no DrawlineDataRoot or no child nodes are deleted in the
                // background; the list is passed in as the task state.
                Task.Factory.StartNew((args) =>
                {
                    var xmlFiles = (List<KeyValuePair<string, bool>>?)args;
                    if (xmlFiles?.Count > 0)
                    {
                        foreach (var file in xmlFiles)
                        {
                            if (!file.Value)
                            {
                                WeldalioFileHelper.Delete(file.Key);
                            }
                        }
                    }
                }, loadXmls);

                //请求后台
                if (!requiredCloudSync)
                {
                    return;
                }
                // Both keys are flagged as uploading until UploadNewLines finishes, and it
                // rewrites the files afterwards so the assigned IDs persist.
                if (needUploadLines.Count > 0)
                {
                    UploadingStateDic[key] = true;
                    UploadingStateDic[crossKey] = true;
                    Task.Run(async () =>
                    {
                        await UploadNewLines(allGraphics, oldFullPath, fullPath, crossPeriodfullPath, market, code, period, page, needUploadLines, true);
                        UploadingStateDic[key] = false;
                        UploadingStateDic[crossKey] = false;
                    });
                }
                // Downloads start only when nothing needs uploading; otherwise they are not made
                // on this load.
                if (needDownloadLines.Count > 0 && needUploadLines.Count == 0)
                {
                    Task.Run(() =>
                    {
                        _ = DownloadLinesFromCloud(market, code, period, page, needDownloadLines);
                    });
                }
            }
            catch (Exception ex)
            {
                ToolSet.Current.Logger?.Error("Error loading drawline file, error: " + ex.ToString());
                PerformanceMonitorToolset.Current?.PerformanceMonitor?.OnBusinessException(nameof(DrawlineCloudStorageManager), nameof(LoadGraphicsFromFile), string.Empty, ex);
            }
        }

        /// <summary>
        /// 从XML数据加载画线
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public bool LoadGraphicsFromXml(IDrawLineChartFunction func, XmlDocument xmlDoc, bool requiredCloudSync, List<GraphicsBase> allGraphics, Dictionary<GraphicsBase, string>? needUploadLines, List<long>? needDownloadLines, List<MetaDataLineModel> lineMetaDatas, ref bool findNeedDeleteLines)
        {
            XmlNode? root = xmlDoc.SelectSingleNode(DrawlineDataRoot);
            // Returns false only when the root is missing or has no children; a file whose lines
            // are all dropped still returns true.
            if (root == null || !root.HasChildNodes || root.ChildNodes.Count == 0)
            {
                return false;
            }

            var nodes = root.ChildNodes;
            List<DateTime> candleDateTimes = func.GetAllCandleDateTimes(out double di, out DateTime dt0, out int by);
            foreach (var node in nodes)
            {
                if (node is XmlNode xmlNode)
                {
                    // Nodes that cannot be turned into a graphic are skipped.
                    var GraphicsItem = DrawLineCommon.CreateGraphicsFromXml(func, xmlNode);
                    if (GraphicsItem == null)
                    {
                        continue;
                    }
                    GraphicsItem.ChartFunction = func;
                    // Graphics with ID 98 or 99 are passed to ResetIntelligenceLine with
                    // IWC_Press_line or IWC_Gold_line respectively.
                    if (GraphicsItem.ID == 98)
                    {
                        func.ResetIntelligenceLine(GraphicsItem, ToolType.IWC_Press_line);
                    }
                    else if (GraphicsItem.ID == 99)
                    {
                        func.ResetIntelligenceLine(GraphicsItem, ToolType.IWC_Gold_line);
                    }
                    //关键数据处理转化
                    if (func.IsCandle())
                    {
                        // On a candle chart with no candle times the graphic is still loaded but
                        // marked not drawable; other charts convert the points even from an empty
                        // list.
                        if (candleDateTimes.Count > 0)
                        {
                            GraphicsItem.XmlPointToKeyPoint(candleDateTimes, di, dt0, by);
                        }
                        else
                        {
                            GraphicsItem.CanDraw = false;
                        }
                    }
                    else
                    {
                        GraphicsItem.XmlPointToKeyPoint(candleDateTimes, di, dt0, by);
                    }
                    // Cloud checks apply only with sync on and to sync-enabled graphics; in every
                    // other case the parsed graphic is kept.
                    if (requiredCloudSync && GraphicsItem.IsSyncCloudEnabled)
                    {
                        // A line with CloudID -1 has never been uploaded and is queued for upload.
                        if (GraphicsItem.CloudID == -1 && needUploadLines != null)
                        {
                            needUploadLines.Add(GraphicsItem, xmlNode.OuterXml);
                        }
                        else
                        {
                            // A listed line's versions are compared: cloud version 7 against a
                            // recorded 5 keeps the ID in the download list, while a recorded 7 or
                            // 8 removes it. With no recorded version the local line wins and the
                            // cloud version is recorded. Nothing is compared when the download
                            // list is empty.
                            if (lineMetaDatas != null && lineMetaDatas.Count > 0)
                            {
                                var findMetaLine = lineMetaDatas.Find(x => x.ID == GraphicsItem.CloudID);
                                if (findMetaLine != null)
                                {
                                    if (needDownloadLines != null && needDownloadLines.Count > 0 && long.TryParse(findMetaLine.Version, out long cloudRelatedVersion))
                                    {
                                        if (_versionDic.ContainsKey(GraphicsItem.CloudID))
                                        {
                                            if (cloudRelatedVersion > _versionDic[GraphicsItem.CloudID])
                                            {
                                                //本地版本小于云上版本，去下载
                                            }
                                            else
                                            {
                                                needDownloadLines.Remove(GraphicsItem.CloudID);
                                            }
                                        }
                                        else
                                        {
                                            //用本地版本画线，暂以本地为最高优先级
                                            needDownloadLines.Remove(GraphicsItem.CloudID);
                                            _versionDic[findMetaLine.ID] = cloudRelatedVersion;
                                            IniFile.SaveIniFile(VERSION, findMetaLine.ID.ToString(), findMetaLine.Version, VersionFile);
                                        }
                                    }
                                }
                                else
                                {
                                    //判断是否归属于不用上传的画线
                                    string isInNotUp = IniFile.GetInitKeyValue(NOTUPLOADLINES, GraphicsItem.CloudID.ToString(), NotUploadLinesFile);
                                    // A line the metadata does not list is re-queued for upload
                                    // when flagged "1" as a failed upload, with the flag then
                                    // cleared; otherwise it is treated as deleted in the cloud and
                                    // left out of the chart and of allGraphics.
                                    if (!string.IsNullOrEmpty(isInNotUp) && isInNotUp == "1")
                                    {
                                        if (needUploadLines != null)
                                        {
                                            needUploadLines.Add(GraphicsItem, xmlNode.OuterXml);
                                            IniFile.SaveIniFile(NOTUPLOADLINES, GraphicsItem.CloudID.ToString(), null, NotUploadLinesFile);
                                        }
                                    }
                                    else
                                    {
                                        //找不到，需要清理
                                        findNeedDeleteLines = true;
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                //有可能整个key的数据都没有，需要清理
                                string isInNotUp = IniFile.GetInitKeyValue(NOTUPLOADLINES, GraphicsItem.CloudID.ToString(), NotUploadLinesFile);
                                string metaDataKey = func.CurrentSecurity.Market + "_" + func.CurrentSecurity.Code;
                                if (!string.IsNullOrEmpty(isInNotUp) && isInNotUp == "1")
                                {
                                    if (needUploadLines != null)
                                    {
                                        needUploadLines.Add(GraphicsItem, xmlNode.OuterXml);
                                        IniFile.SaveIniFile(NOTUPLOADLINES, GraphicsItem.CloudID.ToString(), null, NotUploadLinesFile);
                                    }
                                }
                                else
                                {
                                    // With no metadata lines for this page, an unflagged line is
                                    // kept only when the security's metadata entry is null, as
                                    // stored after a failed first fetch; a missing or non-null
                                    // entry drops it.
                                    if (AllLinesMateDataDic.ContainsKey(metaDataKey) && AllLinesMateDataDic[metaDataKey] == null)
                                    {
                                        //元数据获取失败，保留本地画线
                                    }
                                    else
                                    {
                                        //需要清掉
                                        findNeedDeleteLines = true;
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    // Kept lines go into allGraphics, which is used for rewriting files, and into
                    // the chart; lines with a cloud ID also get their XML pushed onto their
                    // history.
                    allGraphics.Add(GraphicsItem);
                    func.GraphicsList.Add(GraphicsItem);
                    if (GraphicsItem.CloudID != -1)
                    {
                        func.AddDrawLineXmlToStack(GraphicsItem.CloudID, xmlNode.OuterXml);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 保存到Xml
        /// </summary>
        /// <param name="func"></param>
        /// <param name="updateOtherChartFunction"></param>
        /// <param name="requiredCloudSync">开启云同步</param>
        public void SaveDataToXml(IDrawLineChartFunction func, bool updateOtherChartFunction = true, bool requiredCloudSync = true, bool recordOperate = true)
        {
            try
            {
                // isSaving is true, so the security folder is created when missing.
                GetFilePath(func, true, out string oldFullPath, out string fullPath, out string crossPeriodfullPath);
                string market = func.CurrentSecurity.Market.ToString();
                string code = func.CurrentSecurity.Code.ToString();
                string period = func.GetPeriodID();
                string page = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                //提高拿取效率
                List<GraphicsBase> allGraphics = new List<GraphicsBase>();
                // The chart's list is copied by index, so the background upload and the saves
                // below work on a snapshot.
                for (int i = 0; i < func.GraphicsList.Count; i++)
                {
                    allGraphics.Add(func.GraphicsList[i]);
                }
                Dictionary<GraphicsBase, string> newLines = new Dictionary<GraphicsBase, string>();
                Dictionary<GraphicsBase, string> modifiedLines = new Dictionary<GraphicsBase, string>();
                string key = market + "_" + code + "_" + period + "_" + page;
                string crossKey = market + "_" + code + "_" + CROSSPERIOD + "_" + func.IndicatorKey;
                // Same rule as LoadGraphicsFromFile: sync is off for an empty page or while this
                // chart's upload runs. Lines still receive pooled IDs and are written locally, but
                // nothing is queued for upload.
                if (string.IsNullOrEmpty(page) || UploadingStateDic.ContainsKey(key) && UploadingStateDic[key] || UploadingStateDic.ContainsKey(crossKey) && UploadingStateDic[crossKey])
                {
                    requiredCloudSync = false;
                }
                // The normal and cross-period files are written from the same snapshot and both
                // add to the same new and modified collections; the old-format file is then
                // deleted.
                SaveGraphicsToXmlFile(func, allGraphics, fullPath, false, newLines, modifiedLines, requiredCloudSync, recordOperate);
                SaveGraphicsToXmlFile(func, allGraphics, crossPeriodfullPath, true, newLines, modifiedLines, requiredCloudSync, recordOperate);
                _ = WeldalioFileHelper.Delete(oldFullPath);

                if (updateOtherChartFunction)
                {
                    // Other charts are updated synchronously on the UI thread before any upload
                    // starts.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        DrawlineManager.GetInstance().UpdateOtherChartLines(func);
                    }));
                }
                //后台上传
                if (!requiredCloudSync)
                {
                    return;
                }
                // New lines upload in the background with needSave false, because their IDs were
                // already written into the file; modified lines join the debounce queue.
                Task.Run(() =>
                {
                    _ = UploadNewLines(allGraphics, oldFullPath, fullPath, crossPeriodfullPath, market, code, period, page, newLines, false);
                });
                UploadModifiedLines(market, code, period, page, modifiedLines);
            }
            catch (Exception ex)
            {
                PerformanceMonitorToolset.Current?.PerformanceMonitor?.OnBusinessException(nameof(DrawlineCloudStorageManager), nameof(SaveDataToXml), string.Empty, ex);
                ToolSet.Current.Logger?.Error("Error saving drawline to XML configuration, error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 删除线程的回调
        /// </summary>
        /// <param name="removeGraphics"></param>
        /// <param name="securityKey"></param>
        /// <param name="updateOtherChartFunction"></param>
        /// <param name="largeData"></param>
        /// <param name="lastBatch"></param>
        public void DeleteChartDrawlines(Dictionary<IDrawLineChartFunction, List<GraphicsBase>> removeGraphics, string securityKey = "", string securityCrossKey = "", bool updateOtherChartFunction = false, bool largeData = false, bool lastBatch = false)
        {
            // Builds one delete request for the security of the first chart in removeGraphics;
            // charts showing a different security are skipped, so their lines are neither removed
            // nor deleted.
            DeletelinesReuqest deleteLines = new DeletelinesReuqest();
            deleteLines.Lines = new List<DeleteRequestData>();
            foreach (var item in removeGraphics)
            {
                var curMarket = item.Key.CurrentSecurity.Market.ToString();
                var curCode = item.Key.CurrentSecurity.Code.ToString();
                var period = item.Key.GetPeriodID();
                string page = IndicatorKeyHelper.GetInditorID(item.Key.IsCandle(), item.Key.IndicatorKey);
                if (string.IsNullOrEmpty(deleteLines.Market) || string.IsNullOrEmpty(deleteLines.Code))
                {
                    deleteLines.Market = curMarket;
                    deleteLines.Code = curCode;
                }
                if (deleteLines.Market == curMarket && deleteLines.Code == curCode)
                {
                    List<long> longLineIds = new List<long>();
                    List<long> crossLineIds = new List<long>();
                    foreach (var line in item.Value)
                    {
                        // Each line leaves the chart at once, whether or not it has a cloud ID;
                        // lines still at -1 need no cloud request.
                        item.Key.GraphicsList.Remove(line);

                        ModifiedLinesRequest? removeModifyLines = null;
                        // Finds this security's pending modify request, if any, so that a queued
                        // edit of a line being deleted is dropped instead of being uploaded after
                        // the delete.
                        foreach (ModifiedLinesRequest modifiedLines in _toBeUploadModifyLines)
                        {
                            if (modifiedLines.Market == curMarket && modifiedLines.Code == curCode)
                            {
                                removeModifyLines = modifiedLines;
                                break;
                            }
                        }
                        // 删除云上画线，对应的画线不需要异步上传了
                        if (line.CloudID != -1)
                        {
                            if (line.IsCrossPeriodLine)
                            {
                                crossLineIds.Add(line.CloudID);
                            }
                            else
                            {
                                longLineIds.Add(line.CloudID);
                            }
                            if (removeModifyLines != null && removeModifyLines.LineList.Count > 0)
                            {
                                var findModify = removeModifyLines.LineList.Find(x => x.ID == line.CloudID);
                                if (findModify != null)
                                {
                                    removeModifyLines.LineList.Remove(findModify);
                                }
                            }
                        }
                    }
                    // Cross-period IDs form a group under CROSSPERIOD and normal IDs a group under
                    // the chart's period; with an empty page no group is added, so the lines are
                    // removed only locally.
                    if (!string.IsNullOrEmpty(page))
                    {
                        if (crossLineIds.Count > 0)
                        {
                            deleteLines.Lines.Add(new DeleteRequestData
                            {
                                Period = CROSSPERIOD,
                                Page = page,
                                IDs = crossLineIds,
                            });
                        }
                        if (longLineIds.Count > 0)
                        {
                            deleteLines.Lines.Add(new DeleteRequestData
                            {
                                Period = period,
                                Page = page,
                                IDs = longLineIds,
                            });
                        }
                    }
                    // In large-data mode only the last batch refreshes and saves, while earlier
                    // batches change only the in-memory list; the save has sync and recording off,
                    // so it uploads nothing.
                    if (!largeData || lastBatch)
                    {
                        item.Key.RefreshDrawing();
                        SaveDataToXml(item.Key, updateOtherChartFunction, false, false);
                    }
                }
            }
            // With nothing to delete in the cloud, the caller's uploading flags are cleared here,
            // since no UploadDeleteLinesAsync call will run to clear them.
            if (deleteLines.Lines.Count == 0)
            {
                if (!string.IsNullOrEmpty(securityKey))
                {
                    UploadingStateDic[securityKey] = false;
                    UploadingStateDic[securityCrossKey] = false;
                }
                return;
            }
            // Large-data deletes are queued as unstarted tasks and the debounce timer is
            // restarted, and DelayUploadTimer_Elapsed runs them one after another; other deletes
            // are sent at once on a pool thread.
            if (largeData)
            {
                _delayUploadTimer?.Stop();
                var deleteTask = new Task(() =>
                {
                    // GetResult blocks this task's thread until the async delete completes, so
                    // awaiting the task in DelayUploadTimer_Elapsed waits for the whole request
                    // and its metadata updates.
                    UploadDeleteLinesAsync(deleteLines, securityKey, securityCrossKey, largeData, lastBatch).GetAwaiter().GetResult();
                });
                _deleteTasks.Enqueue(deleteTask);
                _delayUploadTimer?.Start();
            }
            else
            {
                Task.Run(() =>
                {
                    _ = UploadDeleteLinesAsync(deleteLines, securityKey, securityCrossKey, largeData, lastBatch);
                });
            }
        }
    }
}

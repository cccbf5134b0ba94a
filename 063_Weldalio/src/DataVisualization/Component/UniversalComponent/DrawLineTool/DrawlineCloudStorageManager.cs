/*
 * Keeps a user's chart drawing lines in per-security XML files and synchronizes them with a cloud
 * service over HTTP and through server pushes. One shared instance holds several pieces of state:
 * a map of per-security line metadata, a pool of pre-fetched cloud IDs, a cloud-ID-to-version map
 * mirrored in an INI file, and queues of pending modify and delete work. Loading a chart reads its
 * XML files and compares each line with the metadata to choose uploads, downloads or drops. Saving
 * writes the XML, uploads new lines at once and leaves modified lines for a 500 ms timer.
 */
using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Card;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.PPC;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Weldalio.DataVisualization.Component.UniversalComponent.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// Created only through GetInstance, since the constructor is private; every caller shares one
    /// instance and therefore one ID pool, one version map and one set of pending queues.
    /// </summary>
    class DrawlineCloudStorageManager
    {
        /// <summary>
        /// Shared by GetInstance and RenameDirectory, so directory renames run one at a time and
        /// never overlap with the first creation of the instance.
        /// </summary>
        private static readonly object _objLock = new object();
        private static DrawlineCloudStorageManager _cloudStorageManager = null;
        private static string _drawlineDataDirRoot = "DrawLine_New";
        private static string _drawlineDataRoot = "DrawLineData";
        /// <summary>
        /// Read once, when the instance is built; every folder path built in RenameDirectory uses
        /// this account for the whole life of the singleton.
        /// </summary>
        private string _userName = NewProtocol.CurrentToken.Info.Account;
        private string _crossFileName = "crossperiod";
        /// <summary>
        /// Set to a fresh GUID in the constructor and stamped on every upload, modify and delete
        /// request; AcceptServerPushData ignores pushes whose From equals it, so this instance
        /// skips pushes that carry its own ID.
        /// </summary>
        private readonly string _deviceID = string.Empty;
        private const string VERSION = "Version";
        private const string NOTUPLOADLINES = "NotUploadLines";
        /// <summary>
        /// Maps a line's cloud ID to the server version last known locally. It is filled from
        /// VersionFile at startup and updated by uploads, modifications, downloads and push
        /// deletes. Modify requests send the stored value, or "-1" when the ID is absent.
        /// </summary>
        private ConcurrentDictionary<long, long> _versionDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// Static and used only by CheckDrawLineMetaData, so that concurrent callers do not start
        /// two metadata downloads for the same security.
        /// </summary>
        private static AsyncLock _threadAsyncLock = new AsyncLock();
        /// <summary>
        /// Holds unstarted tasks for large batch deletes; DelayUploadTimer_Elapsed dequeues, starts
        /// and awaits them one by one, with a 300 ms pause before each.
        /// </summary>
        private ConcurrentQueue<Task> _deleteTasks = new ConcurrentQueue<Task>();

        /// <summary>
        /// Created stopped with a 500 ms interval. Each producer calls Stop and then Start after
        /// queuing work, which restarts the interval, so the queued work runs 500 ms after the last
        /// enqueue.
        /// </summary>
        private System.Timers.Timer _delayUploadTimer = null;
        /// <summary>
        /// Read-only view of the metadata map, keyed by "market_code"; callers get the live
        /// dictionary, not a copy.
        /// </summary>
        public ConcurrentDictionary<string, List<MetaDataResponseData>> AllLinesMateDataDic { get => _allLinesMateDataDic; }
        /// <summary>
        /// Pool of cloud IDs fetched ahead of time. SetDrawlineNodeValue and
        /// UploadNewlinesRequestAsync pop from it for lines whose CloudID is -1, and
        /// DownloadNewLineIDs pushes into it; all three lock on the stack itself.
        /// </summary>
        private Stack<long> _newIDs = new Stack<long>();
        /// <summary>
        /// Pending modify requests, merged so there is one per market and code in
        /// UploadModifiedLines. The bag is locked on itself while merging and while taking, so a
        /// request is not taken halfway through a merge.
        /// </summary>
        private ConcurrentBag<ModifiedLinesRequest> _toBeUploadModifyLines = new ConcurrentBag<ModifiedLinesRequest>();
        /// <summary>
        /// "market_code" keys whose metadata the timer will download again; AcceptServerPushData
        /// adds a key only if the bag does not already contain it.
        /// </summary>
        private ConcurrentBag<string> _toBeDownloadMetaData = new ConcurrentBag<string>();
        private string _versionFile;
        private string _notUploadLinesFile;

        public string VersionFile { get => _versionFile; }
        public string NotUploadLinesFile { get => _notUploadLinesFile; }
        /// <summary>
        /// Indexed by a push's Option minus one, so Option 1, 2 and 3 log as Add, Delete and
        /// Modify; HandlePushData treats Option 2 as delete and any other value as add or modify.
        /// </summary>
        private readonly string[] OptionAction = { "Add", "Delete", "Modify" };

        /// <summary>
        /// Period value used for cross-period lines in metadata groups, in upload, modify and
        /// delete requests, and in UploadingStateDic cross keys.
        /// </summary>
        public const string CROSSPERIOD = "69632";//跨周期对应id
        /// <summary>
        /// Used in three places: as the prefetch count in the constructor, as the extra margin
        /// added in DownloadNewLineIDs, and as the millisecond pause after each batch in
        /// DownloadCloudDrawlineAsync.
        /// </summary>
        public const int IDBATCHSIZE = 100;  //每批次下载ID数量

        /// <summary>
        /// Interval of _delayUploadTimer in milliseconds.
        /// </summary>
        public const int TIMEINTERVAL = 500; //毫秒数
        public static string DrawlineDataRoot { get => _drawlineDataRoot; }


        /// <summary>
        /// Value per "market_code" key: a list of groups, one per period and page, each with its
        /// line IDs and versions. An absent key means no metadata has been fetched yet.
        /// DownloadDrawLineMetaData stores null only after an exception on a never-fetched key, and
        /// loading then skips all cloud comparisons for that security.
        /// </summary>
        private ConcurrentDictionary<string, List<MetaDataResponseData>> _allLinesMateDataDic = new ConcurrentDictionary<string, List<MetaDataResponseData>>();
        /// <summary>
        /// Pause in milliseconds before each upload batch in UploadNewLines and before each queued
        /// delete task in the timer handler.
        /// </summary>
        private const int REQUESTDELAYTIME = 300;//id批量下载批次间隔

        /// <summary>
        /// The prefetch is started without waiting. It runs until its first await inside
        /// GetCloudIDAsync and finishes in the background while the constructor continues with the
        /// file paths, timer and push subscription.
        /// </summary>
        private DrawlineCloudStorageManager()
        {
            DownloadNewLineIDs(IDBATCHSIZE);//懒加载模式

            _deviceID = System.Guid.NewGuid().ToString();
            // Both INI files live in DrawLineCommon.DrawLineFolder; VersionFile keeps
            // cloud-ID-to-version pairs and NotUploadLinesFile marks lines whose upload failed.
            _versionFile = DrawLineCommon.DrawLineFolder + "\\" + "Version.ini";
            _notUploadLinesFile = DrawLineCommon.DrawLineFolder + "\\NotUploadLines.ini";

            //异步加载本地画线版本文件
            Task.Run(() =>
            {
                // Runs on a pool thread, so the constructor returns before the saved versions are
                // in _versionDic.
                LoadDrawLineVersion();
            });

            //初始化上传画线定时器
            _delayUploadTimer = new System.Timers.Timer(TIMEINTERVAL);
            // The handler drains modify uploads, metadata downloads and delete tasks; the timer
            // stays stopped until some producer queues work and calls Start.
            _delayUploadTimer.Elapsed += DelayUploadTimer_Elapsed;
            _delayUploadTimer.Stop();

            //订阅行情服务推送数据
            HandlePushEvent();
        }

        private void HandlePushEvent()
        {
            // Every DrawlinePushDataModel published on the push channel reaches
            // AcceptServerPushData; a null payload is logged and dropped.
            PersonalizedPushChannel.Instance.PPCAggragetorEvent.Subscribe(
                (Action<DrawlinePushDataModel>)delegate (DrawlinePushDataModel pushData)
                {
                    Weldalio.Core.Protocols.Logger.Info("画线同步推送");
                    if (pushData == null)
                    {
                        return;
                    }
                    AcceptServerPushData(pushData);
                }
            );
        }

        /// <summary>
        /// Double-checked creation: the outer check avoids taking the lock once the instance
        /// exists, and the inner check stops a second thread that waited on the lock from building
        /// another instance.
        /// </summary>
        public static DrawlineCloudStorageManager GetInstance()
        {
            if (_cloudStorageManager == null)
            {
                lock (_objLock)
                {
                    if (_cloudStorageManager == null)
                        _cloudStorageManager = new DrawlineCloudStorageManager();
                }
            }
            return _cloudStorageManager;
        }

        /// <summary>
        /// 接收服务端推送数据
        /// </summary>
        /// <param name="pushData"></param>
        public void AcceptServerPushData(DrawlinePushDataModel pushData)
        {
            // Handles only pushes that come from another device, are not flagged OldSync and carry
            // at least one line group. It applies the change to visible charts, queues a metadata
            // refresh for the security, and flags every chart showing that security as changed.
            // Exceptions are logged and not rethrown.
            try
            {
                // Captured before any work, so the time reported later covers the whole handling
                // of the push.
                DateTime acceptTime = DateTime.Now;
                if (pushData.From != _deviceID && !pushData.OldSync && pushData.Lines != null && pushData.Lines.Count > 0)
                {
                    Weldalio.Core.Protocols.Logger.Info($"Accept drawline push，data = {pushData.Market} {pushData.Code}, Operation: {OptionAction[pushData.Option - 1]}");

                    string key = $"{pushData.Market}_{pushData.Code}";
                    string changeID = pushData.ChangeID;

                    // HandlePushData is async void: it runs synchronously up to its first await, a
                    // cloud download, and then finishes on its own while this method goes on.
                    HandlePushData(pushData, changeID, acceptTime);

                    // Stopping before the add and starting after it restarts the 500 ms interval,
                    // so several pushes in a row lead to a single metadata refresh per security.
                    _delayUploadTimer.Stop();
                    if (!_toBeDownloadMetaData.Contains(key))
                    {
                        _toBeDownloadMetaData.Add(key);
                    }
                    _delayUploadTimer.Start();

                    // Flags every chart function whose security matches, visible or not, whereas
                    // HandlePushData only touches visible charts.
                    foreach (var chartFunction in DrawlineManager.GetInstance().DrawLineChartFunctions)
                    {
                        if (chartFunction.CurrentSecurity != null)
                        {
                            if (chartFunction.CurrentSecurity.Market?.ToString() == pushData.Market)
                            {
                                if (chartFunction.CurrentSecurity.Code?.ToString() == pushData.Code)
                                {

                                    chartFunction.MetaDataChanged = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Info("AcceptServerPushData Error" + ex.Message);
            }
        }


        /// <summary>
        /// 延时执行上传相关任务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void DelayUploadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopped first so it does not fire again while the awaits below are pending. The
            // three phases run in order: modify uploads, then metadata downloads, then deletes,
            // each item awaited before the next.
            _delayUploadTimer.Stop();

            //序列化上传画线
            while (TryTakeModifiedLines(out ModifiedLinesRequest lines))
            {
                await UploadModifiedLinesAsync(lines);
            }

            //序列化下载mateData信息
            while (_toBeDownloadMetaData.TryTake(out string security))
            {
                // Expects exactly two parts: "1_ABC" gives market "1" and code "ABC". A key whose
                // market or code contains '_' yields more parts and is dropped without a download.
                string[] values = security.Split('_');
                if (values.Length == 2)
                {
                    await DownloadDrawLineMetaData(values[0], values[1]);
                }
            }

            //上传删除请求
            while (_deleteTasks.TryDequeue(out Task deleteTask))
            {
                if (deleteTask != null)
                {
                    // Tasks in this queue are created unstarted in DeleteChartDrawlines, so they
                    // must be started here; awaiting each one keeps the delete requests in
                    // sequence.
                    await Task.Delay(REQUESTDELAYTIME);
                    deleteTask.Start();
                    await deleteTask;
                }
            }

            // If a producer queued more work while the loops ran, its own Start call already
            // restarted the timer, and the timer is left running.
            if (_toBeUploadModifyLines.IsEmpty && _toBeDownloadMetaData.IsEmpty && _deleteTasks.IsEmpty)
            {
                _delayUploadTimer.Stop();
            }
        }

        /// <summary>
        /// Applies a push to every visible chart whose security matches. Option 2 removes lines
        /// locally; any other option downloads the listed IDs. A push group matches a chart in one
        /// of two ways. A cross-period group matches by page, and pages "109C8" and "C09C8" count
        /// as the same. Any other group needs both period and page to match. Matched groups are
        /// removed from the push, so a second chart for the same security does not handle them
        /// again.
        /// </summary>
        private async void HandlePushData(DrawlinePushDataModel pushData, string changeID, DateTime acceptTime)
        {
            try
            {
                //标记是否进行了本次操作
                bool handled = false;
                foreach (var func in DrawlineManager.GetInstance().DrawLineChartFunctions)
                {
                    if (!Security.IsNullOrBad(func.CurrentSecurity) && func.CurrentCanvas.IsVisible)
                    {
                        // Every group has already been consumed by earlier charts, so the
                        // remaining charts are not checked.
                        if (pushData.Lines.Count == 0)
                        {
                            break;
                        }

                        string market = func.CurrentSecurity.Market?.ToString();
                        string code = func.CurrentSecurity.Code?.ToString();
                        if (pushData.Market == market && pushData.Code == code)
                        {
                            //避免重复保存到xml
                            func.OperationRecord.Clear();
                            handled = true;
                            string periodID = func.GetPeriodID();
                            // The chart's page ID comes from whether it is a candle chart and from
                            // its indicator key; it is compared with the page of each push group
                            // below.
                            string page = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                            if (pushData.Option == 2)//删除
                            {
                                bool found = false;
                                for (int i = 0; i < pushData.Lines.Count; i++)
                                {
                                    bool match = false;
                                    PushLineData lineData = pushData.Lines[i];
                                    // For example, a group with Period "69632" and Page "C09C8"
                                    // matches a chart whose page is "109C8". A group with Period
                                    // "X" and Page "P" matches only a chart with period X and page
                                    // P.
                                    if (lineData.Period == CROSSPERIOD)
                                    {
                                        if (lineData.Page == "109C8" || lineData.Page == "C09C8")
                                        {
                                            if (page == "109C8" || page == "C09C8")
                                            {
                                                match = true;
                                            }
                                        }
                                        else if (lineData.Page == page)
                                        {
                                            match = true;
                                        }
                                    }
                                    else if (lineData.Period == periodID && lineData.Page == page)
                                    {
                                        match = true;
                                    }
                                    if (match)
                                    {
                                        found = true;
                                        foreach (var id in lineData.IDs)
                                        {
                                            // An ID that does not parse is skipped. For any other
                                            // ID, the version entry is dropped from memory and
                                            // from the file even when this chart does not hold the
                                            // line.
                                            if (long.TryParse(id, out long lineID))
                                            {
                                                // Takes the first graphic with that cloud ID; the
                                                // line is also removed from the chart's per-ID XML
                                                // history.
                                                GraphicsBase line = func.GraphicsList.Find(x => x.CloudID == lineID);
                                                if (line != null)
                                                {
                                                    func.GraphicsList.Remove(line);
                                                    func.DrawLineHistoryXml.Remove(lineID);
                                                }
                                                _versionDic.TryRemove(lineID, out long version);
                                                // The section is the literal "Version", the same
                                                // name as the VERSION constant used elsewhere for
                                                // this file.
                                                IniFile.SaveIniFile("Version", lineID.ToString(), null, VersionFile);
                                            }
                                        }

                                        // Removing shifts the next group into slot i, and the
                                        // decrement makes the loop visit that slot again. With
                                        // Lines [A, B] and A matching at i = 0, B moves to index
                                        // 0, i becomes -1, and the loop increment brings it back
                                        // to 0.
                                        pushData.Lines.Remove(lineData);
                                        i--;
                                    }
                                }
                                if (found)
                                {
                                    //无需上传云端，保存到xml
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                                        func.RefreshDrawing();
                                        this.SaveDataToXml(func, true, false, false);
                                        func.OperationRecord.Clear();
                                    });
                                }
                            }
                            else//添加、修改
                            {
                                // IDs from every matching group are gathered into one list so this
                                // chart needs a single download call.
                                List<long> downloadLines = new List<long>();
                                for (int i = 0; i < pushData.Lines.Count; i++)
                                {
                                    bool match = false;
                                    PushLineData pushLine = pushData.Lines[i];
                                    if (pushLine.Period == CROSSPERIOD)
                                    {
                                        if (pushLine.Page == "109C8" || pushLine.Page == "C09C8")
                                        {
                                            if (page == "109C8" || page == "C09C8")
                                            {
                                                match = true;
                                            }
                                        }
                                        else if (pushLine.Page == page)
                                        {
                                            match = true;
                                        }
                                    }
                                    else if (pushLine.Period == periodID && pushLine.Page == page)
                                    {
                                        match = true;
                                    }
                                    if (match)
                                    {
                                        // Unlike the delete branch, IDs are parsed with
                                        // long.Parse, so a non-numeric ID throws and the outer
                                        // catch ends handling of the whole push.
                                        List<long> ids = pushLine.IDs.Select(it => long.Parse(it)).ToList();
                                        downloadLines.AddRange(ids);

                                        pushData.Lines.Remove(pushLine);
                                        i--;
                                    }
                                }
                                //1.添加需要下载的画线
                                await DownloadLinesFromCloud(market, code, periodID, page, downloadLines);
                            }
                        }
                    }
                }
                if (handled)
                {
                    // Milliseconds since the push arrived: if handling ends 250 ms after
                    // acceptTime, 250 is reported.
                    long ms = Convert.ToInt64((DateTime.Now - acceptTime).TotalMilliseconds);
                    // The returned task is not awaited; the report runs on its own and logs any
                    // error itself.
                    ReportSyncHandleTimeAsync(changeID, ms);
                }
            }
            catch (Exception exc)
            {
                Core.Protocols.Logger.Error("Accept drawline push data error：" + exc.ToString());
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "DrawlineCloudStorageManager",
                    Business = "HandlePushData"
                }, exc);
            }
        }

        /// <summary>
        /// 从本地版本文件加载画线版本号
        /// </summary>
        private void LoadDrawLineVersion()
        {
            // Each line is expected in the form "id=version". A line with no '=' is skipped.
            if (File.Exists(VersionFile))
            {
                // Reads the whole file. A section header line has no '=' and a non-numeric pair
                // fails TryParse, so both are skipped.
                var datas = File.ReadAllLines(VersionFile);
                foreach (var item in datas)
                {
                    string[] pair = item.Split('=');
                    if (pair.Length > 1 && long.TryParse(pair[0], out long id) && long.TryParse(pair[1], out long version))
                    {
                        // TryAdd keeps the first value, so if an ID appears twice only its earlier
                        // version is used.
                        _versionDic.TryAdd(id, version);
                    }
                }
            }
        }

        /// <summary>
        /// 上报客户端画线同步耗时
        /// </summary>
        /// <returns></returns>
        private async Task ReportSyncHandleTimeAsync(string changeID, long time)
        {
            // Posts the change ID and the client cost in milliseconds as JSON. The parsed response
            // is only logged through GetResponseJsonData. Exceptions are logged and sent to APM
            // and never reach the caller.
            try
            {
                Weldalio.Core.Protocols.Logger.Info($"Report sync handle time, changedID = {changeID}, time = {time}!");
                var info = new ReportSyncModel() { ChangedID = changeID, ClinetCost = time };
                string data = Newtonsoft.Json.JsonConvert.SerializeObject(info);
                var responseMessage = await DrawlineUtil.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.Post, "https://drawline.charts.example/metadata/report/v1/client_sync", "application/json", data, string.Empty);
                var retData = DrawlineUtil.GetResponseJsonData(responseMessage, "Report sync handle time Successed!", "Report sync handle time error");
            }
            catch (Exception exc)
            {
                Core.Protocols.Logger.Error("Get drawline cloud id error:" + exc.ToString());
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "DrawlineCloudStorageManager",
                    Business = "ReportSyncHandleTimeAsync"
                }, exc);
            }
        }

        /// <summary>
        /// 云端上传，获取新建画线id,GetAsync<HttpResponseMessage>结果null:网络异常或超时
        /// </summary>
        /// <returns></returns>
        private async Task<List<long>> GetCloudIDAsync(int count)
        {
            // A count of zero or less returns an empty list without a request. The count is passed
            // both in the URL template and as the form data string, and any failure or non-array
            // reply also yields an empty list, never null.
            if (count > 0)
            {
                try
                {
                    Weldalio.Core.Protocols.Logger.Info($"Get drawline cloud id, count = {count}!");

                    string data = string.Format("count={0}", count);
                    var responseMessage = await DrawlineUtil.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.Get, "https://drawline.charts.example/metadata/lines/v1/id?count={0}", "application/x-www-form-urlencoded", string.Empty, data);
                    var retData = DrawlineUtil.GetResponseJsonData(responseMessage, "Get drawline cloud id success!", "Get drawline cloud id error");
                    // JToken.HasValues is false for a token without children, so an empty ID array
                    // also falls through to the empty list.
                    if (retData != null && retData.HasValues)
                    {
                        JArray idArray = retData.Value<JArray>();
                        if (idArray != null)
                        {
                            return idArray.ToObject<List<long>>();
                        }
                    }
                }
                catch (Exception exc)
                {
                    Core.Protocols.Logger.Error("Get drawline cloud id error:" + exc.ToString());
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                    {
                        WidgetName = "DrawlineCloudStorageManager",
                        Business = "GetCloudIDAsync"
                    }, exc);
                }
            }
            return new List<long>();
        }

        /// <summary>
        /// 反序列化obj对象
        /// </summary>
        /// <typeparam name="T">type类型</typeparam>
        /// <param name="data">data数据</param>
        /// <returns>anything</returns>
        private static T JsonDeserializeObject<T>(string data)
        {
            // Returns default(T) for null or empty input and for JSON that fails to parse; the
            // parse error is logged, not thrown.
            if (string.IsNullOrEmpty(data))
                return default;
            try
            {
                return JsonConvert.DeserializeObject<T>(data);
            }
            catch (Exception exc)
            {
                Core.Protocols.Logger.Error("JsonDeserializeObject : " + exc.Message);
            }
            return default;
        }

        /// <summary>
        /// 获取画线元数据：如果出现网络异常，_allLinesMateDataDic[key]置为null，下次能够重新请求数据
        /// </summary>
        /// <param name="market">市场</param>
        /// <param name="code">代码</param>
        /// <returns></returns>
        private async Task DownloadDrawLineMetaData(string market, string code)
        {
            // Fetches the metadata for one security and stores it under "market_code". Code 0
            // stores the returned groups. Code 10001 stores an empty list. Any other code is
            // logged and changes nothing. An exception stores null only if the key was never set,
            // so a failed refresh keeps the existing metadata.
            string key = $"{market}_{code}";
            try
            {
                Weldalio.Core.Protocols.Logger.Info($"Get drawline cloud meta data, market={market}, code = {code}!");
                string data = string.Format("market={0}&hq_code={1}&source=1", market, code);
                // ConfigureAwait(false) lets the rest run on a pool thread; the dictionary it
                // writes is a ConcurrentDictionary.
                string metaDataStr = await DrawlineUtil.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.Get, "https://drawline.charts.example/metadata/lines/v1/metadata_horizontal?market={0}&hq_code={1}&source=1", "application/x-www-form-urlencoded", string.Empty, data).ConfigureAwait(false);
                if (!string.IsNullOrEmpty(metaDataStr))
                {
                    CloudMetaDataResponse cloudMetaData = JsonDeserializeObject<CloudMetaDataResponse>(metaDataStr);
                    if (cloudMetaData != null)
                    {
                        if (cloudMetaData.Code == 0)
                        {
                            _allLinesMateDataDic[key] = cloudMetaData.Data;
                            Weldalio.Core.Protocols.Logger.Info($"Get drawline cloud meta data success!");
                        }
                        else if (cloudMetaData.Code == 10001)
                        {
                            _allLinesMateDataDic[key] = new List<MetaDataResponseData>();
                        }
                        else
                        {
                            Core.Protocols.Logger.Error($"Get drawline cloud meta data error! Code = {cloudMetaData.Code}");
                        }
                    }
                }
                // Any path that left the key absent, such as an empty reply or an unknown code,
                // stores an empty list, so CheckDrawLineMetaData will not request this security
                // again.
                if (!_allLinesMateDataDic.ContainsKey(key))
                {
                    _allLinesMateDataDic[key] = new List<MetaDataResponseData>();
                }
            }
            catch (Exception exc)
            {
                // The earlier value is kept when one exists; only a never-fetched key is set to
                // null.
                if (!_allLinesMateDataDic.ContainsKey(key))
                {
                    _allLinesMateDataDic[key] = null;
                }
                Core.Protocols.Logger.Error("Get drawline cloud meta error:" + exc.ToString());
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "DrawlineCloudStorageManager",
                    Business = "DownloadDrawLineMetaData"
                }, exc);

            }
        }

        /// <summary>
        /// 上传画线到云端
        /// </summary>
        /// <param name="upload"></param>
        /// <returns></returns>
        private async Task<Dictionary<long, string>> UploadNewLinesToCloudAsync(UploadNewLineRequest upload)
        {
            // An empty line list returns an empty map without a request. Otherwise the request is
            // stamped with this instance's device ID and sent, and the result maps each accepted
            // cloud ID to its new version. An exception returns an empty map, which
            // UploadNewlinesRequestAsync treats as a failed upload.
            try
            {
                if (upload.LineList.Count == 0)
                    return new Dictionary<long, string>();

                upload.DeviceID = _deviceID;
                Dictionary<long, string> linesResponse = await DrawlineUtil.GetResponseDrawlineData(Newtonsoft.Json.JsonConvert.SerializeObject(upload), OperationType.Upload);
                return linesResponse;
            }
            catch (Exception exc)
            {
                Core.Protocols.Logger.Error("Upload drawline to cloud error:" + exc.ToString());
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "DrawlineCloudStorageManager",
                    Business = "UploadNewLinesToCloudAsync"
                }, exc);
            }
            return new Dictionary<long, string>();

        }

        /// <summary>
        /// 请求修改图形数据
        /// </summary>
        /// <param name="lines">修改的图形</param>
        private async Task<Dictionary<long, string>> UploadModifiedLinesToCloudAsync(ModifiedLinesRequest lines)
        {
            // Same pattern as the new-line upload: an empty list or an exception returns an empty
            // map; otherwise the device ID is stamped and the server's cloud-ID-to-version map is
            // returned.
            if (lines.LineList.Count > 0)
            {
                try
                {
                    Core.Protocols.Logger.Info($"update ModifiedLines to cloud {lines.LineList.Count}");

                    lines.DeviceID = _deviceID;
                    Dictionary<long, string> linesResponse = await DrawlineUtil.GetResponseDrawlineData(Newtonsoft.Json.JsonConvert.SerializeObject(lines), OperationType.Modified);
                    return linesResponse;
                }
                catch (Exception exc)
                {
                    Core.Protocols.Logger.Error("update cloud drawline error:" + exc.ToString());
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                    {
                        WidgetName = "DrawlineCloudStorageManager",
                        Business = "UploadModifiedLinesToCloudAsync"
                    }, exc);
                }
            }
            return new Dictionary<long, string>();
        }

        /// <summary>
        /// 分批下载云端画线
        /// </summary>
        /// <param name="market"></param>
        /// <param name="hqCode"></param>
        /// <param name="downloadIDs"></param>
        /// <returns></returns>
        private async Task<DownloadLinesResponse> DownloadCloudDrawlineAsync(string market, string hqCode, List<long> downloadIDs)
        {
            // Splits the IDs into batches and merges the replies into one response object, which
            // is returned even after an exception. A batch with an empty reply or without a line
            // list adds nothing, so the result can be partial. Code, Market and Code come from the
            // last batch that returned lines.
            DownloadLinesResponse downloadLines = new DownloadLinesResponse();
            try
            {
                int skip = 0;
                int take = DrawlineManager.DrawlineDownloadBatchSize;
                // With 250 IDs and a batch size of 100 this gives ceil(2.5) = 3 requests of 100,
                // 100 and 50 IDs; an empty ID list gives zero requests.
                int count = (int)Math.Ceiling(1.0 * downloadIDs.Count / take);
                for (int i = 0; i < count; i++)
                {
                    var batchIds = downloadIDs.Skip(skip).Take(take).ToList();
                    skip += take;
                    string post_data = Newtonsoft.Json.JsonConvert.SerializeObject(new DrawlineDownloadRequestModel()
                    {
                        Market = market,
                        Code = hqCode,
                        LineList = batchIds
                    });
                    Core.Protocols.Logger.Info($"Download cloud drawline xml, data = {post_data}");
                    if (!string.IsNullOrEmpty(post_data))
                    {
                        string response = await DrawlineUtil.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.Post, "https://drawline.charts.example/storage/lines/v2/download", "application/json", post_data, string.Empty);
                        if (!string.IsNullOrEmpty(response))
                        {
                            Core.Protocols.Logger.Info($"Download cloud drawline xml success!");
                            // Unlike the metadata download, this parse throws on malformed JSON,
                            // and the catch below then skips every batch that remains.
                            var downloadResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<DownloadLinesResponse>(response);
                            if (downloadResponse != null && downloadResponse.Data != null && downloadResponse.Data.LineList != null)
                            {
                                downloadLines.Code = downloadResponse.Code;
                                downloadLines.Data.Market = downloadResponse.Data.Market;
                                downloadLines.Data.Code = downloadResponse.Data.Code;
                                downloadLines.Data.LineList.AddRange(downloadResponse.Data.LineList);
                            }
                        }
                    }
                    // Waits IDBATCHSIZE milliseconds, 100, after every batch, including the last.
                    await Task.Delay(IDBATCHSIZE);
                }
                return downloadLines;
            }
            catch (Exception exc)
            {
                Core.Protocols.Logger.Error($"Download drawline error, market={market},code = {hqCode}, error:" + exc.ToString());

                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "DrawlineCloudStorageManager",
                    Business = "DownloadCloudDrawlineAsync"
                }, exc);
            }
            return downloadLines;
        }

        /// <summary>
        /// 只能删除自己新建的画线
        /// </summary>
        /// <returns></returns>
        private async Task<bool> UploadDeleteLinesRequest(DeletelinesReuqest deleteDrawline)
        {
            // An empty line list counts as success without a request. Otherwise each group is
            // logged, the request is sent with the device ID, and the method returns the parsed
            // response cast to bool when that response has values. Every other outcome, including
            // an exception, returns false.
            try
            {
                if (deleteDrawline.Lines.Count == 0)
                {
                    return true;
                }
                deleteDrawline.DeviceID = _deviceID;
                string data = Newtonsoft.Json.JsonConvert.SerializeObject(deleteDrawline);

                if (string.IsNullOrEmpty(data))
                    return true;

                foreach (var item in deleteDrawline.Lines)
                {
                    Weldalio.Core.Protocols.Logger.Info($"Upload Delete Drawlines, Period = {item.Period}, Page = {item.Page},Count = {item.IDs.Count}!");
                }
                var response = await DrawlineUtil.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.Delete, "https://drawline.charts.example/metadata/lines/v1/delete_line", "application/json", data, string.Empty).ConfigureAwait(false);
                var retData = DrawlineUtil.GetResponseJsonData(response, "Upload Delete Drawlines Successed!", "Delete cloud drawline error");
                return retData != null && retData.HasValues && (bool)retData;
            }
            catch (Exception exc)
            {
                Core.Protocols.Logger.Error("delete cloud drawline error:" + exc.ToString());
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "DrawlineCloudStorageManager",
                    Business = "UploadDeleteLinesRequest"
                }, exc);
            }

            return false;
        }

        #region 画线同步操作步骤

        /// <summary>
        /// 更新元数据中画线的版本号
        /// </summary>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <param name="lineVerisonDic">画线id与版本号</param>
        private void UpdateDrawlineMetaData(string market, string code, Dictionary<long, string> lineVerisonDic)
        {
            // Writes new versions onto matching lines in every period and page group of the
            // security. It does nothing when the key is absent or its list is null.
            string key = $"{market}_{code}";
            if (_allLinesMateDataDic.ContainsKey(key))
            {
                List<MetaDataResponseData> responseDatas = _allLinesMateDataDic[key];
                if (responseDatas != null)
                {
                    foreach (var item in responseDatas)
                    {
                        foreach (var line in item.LineList)
                        {
                            if (lineVerisonDic.ContainsKey(line.ID))
                            {
                                line.Version = lineVerisonDic[line.ID];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 把画线元数据加入相应的品种市场
        /// </summary>
        /// <param name="uploadLines"></param>
        /// <param name="lineVerisonDic">service端为新建画线生产的版本号</param>
        private void InsertNewLineInToMetaData(string market, string code, string period, string page, Dictionary<GraphicsBase, string> uploadLines, Dictionary<long, string> lineVerisonDic)
        {
            // Records lines the server accepted. Each line whose cloud ID is in the reply with a
            // numeric version has its not-uploaded marker written with a null value and its
            // version stored in memory and in VersionFile. It is then added to the cross-period or
            // normal list for the metadata. A line missing from the reply gets CloudID -1 back, so
            // a later save or load treats it as new again.
            string key = $"{market}_{code}";
            List<MetaDataLineModel> metaLineList = new List<MetaDataLineModel>();
            List<MetaDataLineModel> crossMetaLineList = new List<MetaDataLineModel>();
            foreach (var item in uploadLines)
            {
                MetaDataLineModel metaDataResponseData = new MetaDataLineModel();
                if (lineVerisonDic.ContainsKey(item.Key.CloudID))
                {
                    metaDataResponseData.ID = item.Key.CloudID;
                    // A line in the reply whose version does not parse is neither recorded nor
                    // reset, and keeps its cloud ID.
                    if (long.TryParse(lineVerisonDic[item.Key.CloudID], out long version))
                    {
                        // This is the same key that UploadNewlinesRequestAsync sets to "1" after a
                        // failed upload; here it is written with a null value once the upload is
                        // confirmed.
                        IniFile.SaveIniFile(NOTUPLOADLINES, item.Key.CloudID.ToString(), null, NotUploadLinesFile);
                        // TryAdd leaves an existing in-memory version untouched, while the file
                        // line below always writes the new one.
                        _versionDic.TryAdd(item.Key.CloudID, version);
                        IniFile.SaveIniFile(VERSION, item.Key.CloudID.ToString(), version.ToString(), VersionFile);
                        metaDataResponseData.Version = lineVerisonDic[item.Key.CloudID];
                        if (item.Key.IsCrossPeriodLine)
                        {
                            crossMetaLineList.Add(metaDataResponseData);
                        }
                        else
                        {
                            metaLineList.Add(metaDataResponseData);
                        }
                    }
                }
                else
                {
                    item.Key.CloudID = -1;
                }
            }
            // If the key already exists, its entries are merged into it. Otherwise a new list is
            // added, and the cross-period entry is appended to it when normal lines are present too.
            if (_allLinesMateDataDic.ContainsKey(key))
            {
                AddMetaData(key, period, page, metaLineList);
                AddMetaData(key, CROSSPERIOD, page, crossMetaLineList);
            }
            else
            {
                // For a new key, the normal list is added first, and AddOrUpdate then appends the
                // cross-period group to it. With two normal lines and one cross line the key ends
                // as [normal group of 2, cross group of 1].
                if (metaLineList.Count > 0)
                {
                    MetaDataResponseData metaResponse = new MetaDataResponseData();
                    metaResponse.Period = period;
                    metaResponse.Page = page;
                    metaResponse.LineList = new List<MetaDataLineModel>();
                    metaResponse.LineList.AddRange(metaLineList);
                    _allLinesMateDataDic.TryAdd(key, new List<MetaDataResponseData>() { metaResponse });
                }
                if (crossMetaLineList.Count > 0)
                {
                    MetaDataResponseData crossMetaResponse = new MetaDataResponseData();
                    crossMetaResponse.Period = CROSSPERIOD;
                    crossMetaResponse.Page = page;
                    crossMetaResponse.LineList = new List<MetaDataLineModel>();
                    crossMetaResponse.LineList.AddRange(crossMetaLineList);
                    // The update function also replaces a null list, so a key stored as null after
                    // a failed download gets a real list here.
                    _allLinesMateDataDic.AddOrUpdate(key, new List<MetaDataResponseData>() { crossMetaResponse }, (k, list) =>
                    {
                        if (list == null)
                        {
                            list = new List<MetaDataResponseData>();
                        }
                        list.Add(crossMetaResponse);
                        return list;
                    });
                }
            }
        }

        /// <summary>
        /// 从_allLinesMateDataDic中删除画线元数据
        /// </summary>
        /// <param name="deleteLines"></param>
        private bool DeleteDrawlineMetaData(string market, string code, DeletelinesReuqest deleteLines)
        {
            // Removes each requested ID from its period and page group and drops groups left
            // empty. It returns true only when every group and every ID was found. On the first
            // miss it returns false and keeps the removals made so far: for a group [5, 9] where
            // only 5 exists, 5 is removed and the result is false, which makes the caller download
            // the metadata again.
            string key = $"{market}_{code}";
            if (_allLinesMateDataDic.ContainsKey(key))
            {
                if (_allLinesMateDataDic[key] != null)
                {
                    List<MetaDataResponseData> metaList = _allLinesMateDataDic[key];
                    foreach (var item in deleteLines.Lines)
                    {
                        MetaDataResponseData metaData = metaList?.Find(x => x.Page == item.Page && x.Period == item.Period);
                        if (metaData != null)
                        {
                            foreach (var id in item.IDs)
                            {
                                MetaDataLineModel lineMetaData = metaData.LineList.Find(x => x.ID == id);
                                if (lineMetaData != null)
                                {
                                    metaData.LineList.Remove(lineMetaData);
                                }
                                else
                                {
                                    return false;
                                }
                            }

                            if (metaData.LineList.Count == 0)
                            {
                                metaList?.Remove(metaData);
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 添加画线元数据
        /// </summary>
        /// <param name="period"></param>
        /// <param name="metaLineList"></param>
        private void AddMetaData(string key, string period, string page, List<MetaDataLineModel> metaLineList)
        {
            // An empty list does nothing. Otherwise the lines are appended to the group with the
            // same period and page, or a new group is created; a null list for the key is replaced
            // by a new list holding that group. Callers check the key first, because reading an
            // absent key through the indexer throws.
            if (metaLineList.Count > 0)
            {
                if (_allLinesMateDataDic[key] != null)
                {
                    MetaDataResponseData metaResponse = _allLinesMateDataDic[key]?.Find(x => x.Period == period && x.Page == page);
                    if (metaResponse != null)
                    {
                        metaResponse.LineList.AddRange(metaLineList);
                    }
                    else
                    {
                        metaResponse = new MetaDataResponseData();
                        metaResponse.Page = page;
                        metaResponse.Period = period;
                        metaResponse.LineList = new List<MetaDataLineModel>();
                        metaResponse.LineList.AddRange(metaLineList);
                        _allLinesMateDataDic[key]?.Add(metaResponse);
                    }
                }
                else
                {
                    _allLinesMateDataDic[key] = new List<MetaDataResponseData>();
                    MetaDataResponseData metaResponse = new MetaDataResponseData();
                    metaResponse.Page = page;
                    metaResponse.Period = period;
                    metaResponse.LineList = new List<MetaDataLineModel>();
                    metaResponse.LineList.AddRange(metaLineList);
                    _allLinesMateDataDic[key]?.Add(metaResponse);
                }
            }
        }

        /// <summary>
        /// 确保提前下载ids
        /// </summary>
        /// <returns></returns>
        private async Task<bool> DownloadNewLineIDs(int count)
        {
            // Refills the pool when it holds no more IDs than requested, including the case where
            // it holds exactly that many. It asks for count minus the pool size plus 100, doubled
            // when under 1000. With 30 IDs pooled and 50 requested: 50 - 30 + 100 = 120, doubled
            // to 240. The constructor's first call with an empty pool asks for 400.
            if (_newIDs.Count <= count)
            {
                int num = count - _newIDs.Count + IDBATCHSIZE;
                if (num < 1000)
                {
                    num *= 2;
                }
                //获取新画线id
                List<long> idResponse = await GetCloudIDAsync(num);
                // False only when a refill was needed and no IDs came back; UploadNewLines then
                // skips the upload.
                if (idResponse != null && idResponse.Count > 0)
                {
                    // Pushed onto a stack, so the last ID in the reply is the first one popped.
                    lock (_newIDs)
                    {
                        foreach (var item in idResponse)
                        {
                            _newIDs.Push(item);
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 画线xml存储
        /// <summary>
        /// 数据写入xml，并收集发送服务端字典成员
        /// </summary>
        /// <param name="graphicsList">对应createtime时间的图形集合</param>
        /// <param name="fileName">文件名</param>
        /// <param name="isCrossPeriodLine">是否跨周期线</param>
        /// <param name="newLines">outparam:存储发生变更本地画线</param>
        /// <param name="modifiedLines">outparam:存储修改画线集合</param>
        private void SaveGraphicsToXmlFile(DrawLineChartFunction func, List<GraphicsBase> graphicsList, string fileName, bool isCrossPeriodLine, Dictionary<GraphicsBase, string> newLines, Dictionary<GraphicsBase, string> modifiedLines, bool enableCloudSync, bool recordOperate)
        {
            // Builds a new document rooted at DrawLineData with one node per graphic whose
            // cross-period flag equals isCrossPeriodLine, skipping graphics with no XML points.
            // Writing a node can assign a pooled cloud ID. When cloud sync is on, sync-enabled
            // lines are sorted into newLines or modifiedLines. When func is given and
            // recordOperate is set, the chart's history and operations are updated.
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", ""));
            XmlElement drawlineroot = document.CreateElement(_drawlineDataRoot);
            document.AppendChild(drawlineroot);
            HashSet<long> addSet = new HashSet<long>();
            HashSet<long> editSet = new HashSet<long>();
            foreach (GraphicsBase g in graphicsList)
            {
                if (g != null)
                {
                    // Together with the next check this keeps only graphics whose cross-period
                    // flag equals isCrossPeriodLine: the cross file drops normal lines at this
                    // check, and the normal file drops cross lines at the next.
                    if (!isCrossPeriodLine || g.IsCrossPeriodLine)
                    {
                        if (isCrossPeriodLine || !g.IsCrossPeriodLine)
                        {
                            if (!g.IsCrossPeriodLine)
                            {
                                // Normal lines turn their key points into XML points before
                                // writing; cross-period lines are written from the XmlPointData
                                // they already hold.
                                g.KeyPointToXmlPoint();
                            }

                            if (g.XmlPointData.Count != 0)
                            {
                                XmlElement basicNode = document.CreateElement(DrawlineConfigNames.DrawLine);
                                drawlineroot.AppendChild(basicNode);
                                bool isnew = false;
                                // Given the two filters above, this condition holds for every
                                // graphic that reaches it.
                                if (isCrossPeriodLine && g.IsCrossPeriodLine || !isCrossPeriodLine && !g.IsCrossPeriodLine)
                                {
                                    // True only when this call popped a cloud ID for a line that
                                    // was still at -1.
                                    isnew = SetDrawlineNodeValue(document, basicNode, g, _newIDs);
                                }
                                if (isnew && recordOperate && func != null)
                                {
                                    func.AddDrawLineXmlToStack(g.CloudID, basicNode.OuterXml);
                                    addSet.Add(g.CloudID);
                                }

                                if (g.IsSyncCloudEnabled)
                                {
                                    // When cloud sync is off, a line that just got an ID is not
                                    // collected here and falls through to the Modified check.
                                    if (enableCloudSync && isnew && newLines != null)
                                    {
                                        newLines[g] = basicNode.OuterXml;
                                    }
                                    else if (g.Modified)
                                    {
                                        if (enableCloudSync && modifiedLines != null)
                                        {
                                            modifiedLines[g] = basicNode.OuterXml;
                                        }
                                        // Cleared even when the line was not collected because
                                        // sync is off, so that change is saved only locally;
                                        // GetModifiedUploadData sets it back when it cannot build
                                        // request data.
                                        g.Modified = false;
                                        if (recordOperate && func != null)
                                        {
                                            func.UpdateDrawLineHistoryXml(g.CloudID, basicNode.OuterXml);
                                            editSet.Add(g.CloudID);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // At most one operation is recorded per call: when both sets have entries, only the
            // Add operation is recorded.
            if (addSet.Count > 0 && func != null)
            {
                func.AddDrawlineOperation(addSet, OperationType.Add);
            }
            else if (editSet.Count > 0 && func != null)
            {
                func.AddDrawlineOperation(editSet, OperationType.Save);
            }
            // A file that does not exist is not created just to hold an empty root; an existing
            // file is overwritten even when no lines remain.
            if (!File.Exists(fileName) && !drawlineroot.HasChildNodes)
                return;
            //保存
            WeldalioFile.XmlSave(document, fileName);
        }

        /// <summary>
        /// 把线条基本信息写入Node
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="basicNode"></param>
        /// <param name="graphic"></param>
        /// <param name="_newIDs">线程中进行更改，虽然与服务端交互数据src为线程号，但安全隐患大</param>
        /// <returns></returns>
        public static bool SetDrawlineNodeValue(XmlDocument xmlDoc, XmlElement basicNode, GraphicsBase graphic, Stack<long> _newIDs)
        {
            // Writes one line's attributes onto basicNode and appends child elements. Checked
            // scale configs of multi-scale lines become DynamicLineConfig nodes, a normal line
            // with a base point gets one BasePoint node, and each XML point becomes a KeyPoint
            // node. Flags are written as "1" or "0". Any exception is logged and sent to APM, and
            // the method returns false, with the node possibly only partly filled.
            try
            {
                bool isFromCloud = false;
                // The LineType attribute holds graphic.ID, the drawing-type number, which is
                // separate from the CloudId attribute written below.
                basicNode.SetAttribute(DrawlineConfigNames.LineType, graphic.ID.ToString());
                // A line still at -1 takes an ID from the pool. The pool is a plain Stack that
                // this method and UploadNewlinesRequestAsync pop from on different threads, so
                // each takes a lock on it. When the pool is empty, the line is written with -1
                // and is not reported as new.
                if (graphic.CloudID == -1 && _newIDs != null)
                {
                    lock (_newIDs)
                    {
                        if (_newIDs.Count > 0)
                        {
                            graphic.CloudID = _newIDs.Pop();
                            isFromCloud = true;
                        }
                    }
                }
                basicNode.SetAttribute(DrawlineConfigNames.CloudId, graphic.CloudID.ToString());
                basicNode.SetAttribute(DrawlineConfigNames.LineName, graphic.Name);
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
                    basicNode.SetAttribute(DrawlineConfigNames.IsShowTextMark, graphic.IsShowTextMark == true ? "1" : "0");
                }
                // Zero or negative ExtendLine values are all written as "0".
                if (graphic.ExtendLine > 0)
                {
                    basicNode.SetAttribute(DrawlineConfigNames.ExtendLine, graphic.ExtendLine.ToString());

                }
                else
                {
                    basicNode.SetAttribute(DrawlineConfigNames.ExtendLine, "0");
                }
                // The ArrowType attribute is omitted when the value is zero or less, unlike
                // ExtendLine, which is always written.
                int ArrowType = graphic.ArrowType;
                if (ArrowType > 0)
                {
                    basicNode.SetAttribute(DrawlineConfigNames.ArrowType, ArrowType.ToString());
                }

                if (graphic is GraphicsGraffitiLine GraphicsDragLine)
                {
                    var strDrawPath = GraphicsDragLine.GraffitiPath.ToString();
                    basicNode.SetAttribute(DrawlineConfigNames.GraffitiPath, strDrawPath);
                    basicNode.SetAttribute(DrawlineConfigNames.OriginXUnitWidth, GraphicsDragLine.OriginXUnitWidth.ToString());
                    basicNode.SetAttribute(DrawlineConfigNames.OriginYUnitHeight, GraphicsDragLine.OriginYUnitHeight.ToString());
                    basicNode.SetAttribute(DrawlineConfigNames.InitOverTurnState, GraphicsDragLine.InitOverTurnState ? "1" : "0");
                }

                if (graphic.UsingObjectColor)
                {
                    // The colour is written as the integer from HelperFunctions.color_to_int under
                    // the literal attribute name "Color".
                    basicNode.SetAttribute("Color", HelperFunctions.color_to_int(graphic.ObjectColor).ToString());
                }

                if (graphic is GraphicsFibPeriodLine)
                {
                    basicNode.SetAttribute(DrawlineConfigNames.IsNewTypeFib, ((GraphicsFibPeriodLine)graphic).IsNewTypeFib ? "1" : "0");
                }

                if (graphic is GraphicsTextBase)
                {
                    basicNode.SetAttribute(DrawlineConfigNames.TextFontFamilyName, graphic.TextFontFamilyName);
                    basicNode.SetAttribute(DrawlineConfigNames.TextFontBrushKey, graphic.TextFontBrushKey);
                    basicNode.SetAttribute(DrawlineConfigNames.TextContent, graphic.TextContent);
                    basicNode.SetAttribute(DrawlineConfigNames.TextBold, graphic.TextBold ? "1" : "0");
                    basicNode.SetAttribute(DrawlineConfigNames.TextUnderline, graphic.TextUnderline ? "1" : "0");
                    basicNode.SetAttribute(DrawlineConfigNames.TextFontSize, graphic.TextFontSize.ToString());
                    basicNode.SetAttribute(DrawlineConfigNames.TextBorderVisible, graphic.BorderVisible ? "1" : "0");
                    ///如果是水平线或者涨 跌线或者斐波那奇线，保存时是没有TextMaxLength这个属性的，存储线条说明属性时会出现空描述，用分类统计无法统计出来
                    if (graphic is GraphicsText || graphic is GraphicsCallout)
                    {
                        basicNode.SetAttribute(DrawlineConfigNames.TextMaxLength, graphic.TextMaxLength.ToString());
                    }
                }
                //涨跌线添加线上方描述文字属性
                if (graphic is GraphicsProfitLossbase)
                {
                    basicNode.SetAttribute(DrawlineConfigNames.IsPercentageMode, ((GraphicsProfitLossbase)graphic).IsPercentageMode ? "1" : "0");
                }

                //画线工具主副图扩展
                foreach (KeyValuePair<string, string> keyValuePair in graphic.ExtraProperty)
                {
                    // Extra properties are written after the fixed attributes, and SetAttribute
                    // replaces an existing value, so an extra key that equals a fixed attribute
                    // name overrides it.
                    basicNode.SetAttribute(keyValuePair.Key, keyValuePair.Value);
                }

                if (graphic is GraphicsMultiScaleLinesBase)
                {
                    foreach (LinePropertyConfig config in graphic.LineConfigs)
                    {
                        // Unchecked configs are not written at all; a written config always
                        // carries IsChecked "1".
                        if (config.IsChecked)
                        {
                            XmlElement lineConfig = xmlDoc.CreateElement(DrawlineConfigNames.DynamicLineConfig);
                            basicNode.AppendChild(lineConfig);

                            lineConfig.SetAttribute(DrawlineConfigNames.DynamicLineIndex, config.Index.ToString());
                            lineConfig.SetAttribute(DrawlineConfigNames.DynamicLineIsChecked, "1");
                            lineConfig.SetAttribute(DrawlineConfigNames.DynamicLineScale, config.Scale.ToString());
                            lineConfig.SetAttribute(DrawlineConfigNames.DynamicLineBackgroundBrushKey, config.Brushkey.ToString());
                            lineConfig.SetAttribute(DrawlineConfigNames.DynamicLineBackgroundOpacity, config.Opacity.ToString());

                            //扩展属性
                            foreach (KeyValuePair<string, string> keyValuePair in config.ExtraProperty)
                            {
                                lineConfig.SetAttribute(keyValuePair.Key, keyValuePair.Value);
                            }
                        }
                    }
                }
                #region  主副图 画线 base point ，为了流畅显示，在画线的时候，不从K线数据中查找时间，直接使用两点之间的距离扩展

                if (graphic.IsCrossPeriodLine == false && graphic.XmlBasePoint != null)
                {
                    XmlElement pointNode = xmlDoc.CreateElement(DrawlineConfigNames.BasePoint);
                    basicNode.AppendChild(pointNode);

                    //保存本地时间
                    string realTime = graphic.XmlBasePoint.RealTime.ToString("yyyyMMddHHmmss");
                    pointNode.SetAttribute(DrawlineConfigNames.XTime, realTime);
                    pointNode.SetAttribute(DrawlineConfigNames.YData, graphic.XmlBasePoint.Price.ToString());
                    pointNode.SetAttribute(DrawlineConfigNames.OpenPrice, graphic.XmlBasePoint.OpenPrice.ToString());

                    if (!string.IsNullOrEmpty(graphic.XmlBasePoint.FuquanState))
                    {
                        //复权状态从画线Flag 判断是否是对应跨周期
                        if (graphic.IsCrossPeriodLine || graphic is GraphicsHorizonLine || graphic is GraphicsProfitLossbase)
                        {
                            pointNode.SetAttribute(DrawlineConfigNames.FuQuanState, graphic.XmlBasePoint.FuquanState.ToString());
                        }
                    }

                    foreach (KeyValuePair<string, string> keyValuePair in graphic.XmlBasePoint.ExtraProperty)
                    {
                        pointNode.SetAttribute(keyValuePair.Key, keyValuePair.Value);
                    }
                }

                #endregion


                foreach (KeyPointData xmlKeyPointData in graphic.XmlPointData)
                {
                    XmlElement pointNode = xmlDoc.CreateElement(DrawlineConfigNames.KeyPoint);
                    basicNode.AppendChild(pointNode);
                    //保存本地时间
                    string realTime = xmlKeyPointData.RealTime.ToString("yyyyMMddHHmmss");
                    pointNode.SetAttribute(DrawlineConfigNames.XTime, realTime);
                    pointNode.SetAttribute(DrawlineConfigNames.Distance, xmlKeyPointData.Distance.ToString());
                    pointNode.SetAttribute(DrawlineConfigNames.YDataType, "20480");
                    pointNode.SetAttribute(DrawlineConfigNames.YData, xmlKeyPointData.Price.ToString());
                    pointNode.SetAttribute(DrawlineConfigNames.OpenPrice, xmlKeyPointData.OpenPrice.ToString());
                    // Key points store FuQuanState only for cross-period lines with a non-empty
                    // state.
                    if (graphic.IsCrossPeriodLine)
                    {
                        if (!string.IsNullOrEmpty(xmlKeyPointData.FuquanState))
                        {
                            //关键点数据需要添加复权state标识
                            pointNode.SetAttribute(DrawlineConfigNames.FuQuanState, xmlKeyPointData.FuquanState.ToString());
                        }
                    }

                    foreach (KeyValuePair<string, string> keyValuePair in xmlKeyPointData.ExtraProperty)
                    {
                        pointNode.SetAttribute(keyValuePair.Key, keyValuePair.Value);
                    }
                }
                return isFromCloud;
            }
            catch (Exception exc)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "DrawlineCloudStorageManager",
                    Business = "SetDrawlineNodeValue"
                }, exc);
                Core.Protocols.Logger.Error("画线写入xml节点属性出错，错误:" + exc.ToString());
                return false;
            }
        }

        #endregion


        #region 画线xml云端读取
        /// <summary>
        /// 删除目录中没有文件的文件夹
        /// </summary>
        /// <param name="folderName"></param>
        private static void DeleteEmptyFolder(string folderName, bool isEmptyDeleted)
        {
            // A folder is deleted only when it exists, holds no files or subfolders, and
            // isEmptyDeleted is true.
            if (Directory.Exists(folderName))
            {
                var entries = Directory.EnumerateFileSystemEntries(folderName);
                if (entries == null || !entries.Any())
                {
                    if (isEmptyDeleted)
                        WeldalioFile.DeleteDirectory(folderName);
                }
            }
        }

        /// <summary>
        /// 将旧品种目录重命名为 市场_代码 目录，isSaving用于区分是加载数据还是保存数据
        /// </summary>
        /// <param name="security"></param>
        private string RenameDirectory(Security security, bool isSaving = true)
        {
            // Works under _objLock. The old folder is named by security.ToString() and the new one
            // by "market_code", both under users\<user>\DrawLine_New in the application folder. If
            // the old folder exists, it is moved when the new one is absent, or deleted with its
            // contents when both exist. The new path is returned even after an error.
            lock (_objLock)
            {
                string path_old = System.AppDomain.CurrentDomain.BaseDirectory + "users\\" + _userName + "\\" + _drawlineDataDirRoot + "\\" + $"{security}";
                string path_new = System.AppDomain.CurrentDomain.BaseDirectory + "users\\" + _userName + "\\" + _drawlineDataDirRoot + "\\" + $"{security.Market}_{security.Code}";
                try
                {
                    if (Directory.Exists(path_old))
                    {
                        if (!Directory.Exists(path_new))
                        {
                            Directory.Move(path_old, path_new);
                        }
                        else
                        {
                            Directory.Delete(path_old, true);
                        }
                    }
                    else if (isSaving && !Directory.Exists(path_new))
                    {
                        Directory.CreateDirectory(path_new);
                    }
                    // Saving creates the new folder when needed; loading removes it again if it
                    // turned out empty.
                    if (!isSaving)
                        DeleteEmptyFolder(path_new, true);

                    return path_new;
                }
                catch (Exception exc)
                {
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                    {
                        WidgetName = "DrawlineCloudStorageManager",
                        Business = "RenameDirectory"
                    }, exc);
                    Core.Protocols.Logger.Error("DrawlineCloudStorage，RenameDirectory Error：" + exc.ToString());
                    return path_new;
                }
            }
        }

        /// <summary>
        /// 获取画线顶层目录,会根据market\Code进行重命名
        /// </summary>
        /// <returns></returns>
        private void GetFilePath(DrawLineChartFunction func, bool isSaving, out string oldFullPath, out string fullPath, out string crossPeriodfullPath)
        {
            // Builds three file paths in the security folder. For a candle chart with period ID P
            // and indicator key K they are "P_K.xml" for normal lines, "P_C09C8_K.xml" for the
            // old-format file and "crossperiod_K.xml" for cross-period lines. With no key the "_K"
            // part is left out. Non-candle charts use "8192" and "8192_109c8" in place of the
            // period parts.
            string path = RenameDirectory(func.CurrentSecurity, isSaving);
            string fullPath1 = func.IsCandle() ? func.DataProvider.candleDataCollection.KlinePeriod.GetRealId().ToString() : "8192";
            string fullPath2 = func.IsCandle() ? func.DataProvider.candleDataCollection.KlinePeriod.GetRealId().ToString() + "_C09C8" : "8192_109c8";
            string fullPath3 = _crossFileName;

            if (!string.IsNullOrEmpty(func.IndicatorKey))
            {
                fullPath1 += "_" + func.IndicatorKey + ".xml";
                fullPath2 += "_" + func.IndicatorKey + ".xml";
                fullPath3 += "_" + func.IndicatorKey + ".xml";
            }
            else
            {
                fullPath1 += ".xml";
                fullPath2 += ".xml";
                fullPath3 += ".xml";
            }

            fullPath = path + "\\" + fullPath1;
            oldFullPath = path + "\\" + fullPath2;
            crossPeriodfullPath = path + "\\" + fullPath3;
        }

        /// <summary>
        /// 下载在线云端画线
        /// </summary>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <param name="period"></param>
        /// <param name="page"></param>
        /// <param name="downloadLines"></param>
        private async Task DownloadLinesFromCloud(string market, string code, string period, string page, List<long> downloadLines)
        {
            // An empty ID list returns without a request. On reply code 0 the lines are inserted
            // through Dispatcher.Invoke, which blocks until the UI thread has applied them; other
            // codes are logged.
            if (downloadLines.Count == 0)
            {
                return;
            }
            try
            {
                DownloadLinesResponse drawlineDownload = await DownloadCloudDrawlineAsync(market, code, downloadLines);
                if (drawlineDownload != null)
                {
                    if (drawlineDownload.Code == 0)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            InsertDownloadLinesToChartFunction(period, page, drawlineDownload.Data);
                        });
                    }
                    else
                    {
                        Core.Protocols.Logger.Error($"Download drawline data error! Code = {drawlineDownload.Code}");
                    }
                }
            }
            catch (Exception exc)
            {
                Weldalio.Core.Protocols.Logger.Error("Download drawline data error! Exception:" + exc.ToString());
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "DrawlineCloudStorageManager",
                    Business = "DownloadLinesFromCloud"
                }, exc);
            }
        }

        private void InsertDownloadLinesToChartFunction(string period, string page, DownloadLineResponseData downloadLines)
        {
            // Runs on the UI thread. It looks for the first visible chart with the same market,
            // code, page and period. Each downloaded XML becomes a graphic that replaces any line
            // with the same cloud ID. The graphic's history and version are reset to the
            // downloaded ones. The chart is then redrawn and saved locally without cloud sync, and
            // the new versions are written to VersionFile.
            if (downloadLines.LineList.Count == 0)
            {
                return;
            }
            if (string.IsNullOrEmpty(page))
            {
                return;
            }

            List<string> versions = new List<string>();

            foreach (var func in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                if (!Security.IsNullOrBad(func.CurrentSecurity) && func.CurrentCanvas.IsVisible)
                {
                    string market = func.CurrentSecurity.Market?.ToString();
                    string code = func.CurrentSecurity.Code?.ToString();
                    string periodID = func.GetPeriodID();
                    string pge = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                    if (downloadLines.Market == market && downloadLines.Code == code && pge == page && period == periodID)
                    {
                        var allCandle = func.GetAllCandleDateTimes(out double wdith, out DateTime firstRealTime, out int firstDataIndex);
                        // One document is reused; each LoadXml call replaces its contents with the
                        // next line's XML.
                        XmlDocument xmlDoc = new XmlDocument();
                        foreach (DownloadLineModel lineModel in downloadLines.LineList)
                        {
                            xmlDoc.LoadXml(lineModel.LineXmlData);
                            if (xmlDoc.HasChildNodes && xmlDoc.FirstChild != null)
                            {
                                var graphic = DrawLineCommon.GetDrawLineFromXml(func, xmlDoc.FirstChild, allCandle, wdith, firstRealTime, firstDataIndex);
                                // Lines whose XML yields no graphic, or whose graphic has cloud
                                // sync turned off, are skipped and get no version entry.
                                if (graphic != null && graphic.IsSyncCloudEnabled)
                                {
                                    var sameGraphic = func.GraphicsList.Find(x => x.CloudID == lineModel.ID);
                                    if (sameGraphic != null)
                                    {
                                        // Removing the old copy first leaves at most one graphic
                                        // per cloud ID in the chart.
                                        func.GraphicsList.Remove(sameGraphic);
                                    }
                                    //赋值云端ID
                                    graphic.CloudID = lineModel.ID;
                                    func.GraphicsList.Add(graphic);

                                    if (func.DrawLineHistoryXml.ContainsKey(lineModel.ID))
                                    {
                                        // The history stack is reset so the downloaded XML is its
                                        // only entry.
                                        func.DrawLineHistoryXml[lineModel.ID].Clear();
                                        func.DrawLineHistoryXml[lineModel.ID].Push(lineModel.LineXmlData);
                                    }
                                    else
                                    {
                                        func.AddDrawLineXmlToStack(lineModel.ID, lineModel.LineXmlData);
                                    }
                                    if (long.TryParse(lineModel.Version, out long version))
                                    {
                                        // The indexer overwrites any older version, unlike the
                                        // TryAdd used in LoadDrawLineVersion.
                                        _versionDic[lineModel.ID] = version;
                                        // Stored as "id=version", for example "1234=7", which the
                                        // loop after the charts splits back into key "1234" and
                                        // value "7".
                                        versions.Add($"{lineModel.ID}={version}");
                                    }
                                }
                            }
                        }
                        // Clearing the record, redrawing and saving run once after all lines are
                        // inserted, not once per line.
                        func.OperationRecord.Clear();
                        func.RefreshDrawing();
                        this.SaveDataToXml(func, true, false, false); //云端同步数据一定会引起本地画线变更，必须保存到xml

                        var drawlineHoverToolBarWindow = DrawlineHoverToolBarWindow.GetInstance();
                        if (drawlineHoverToolBarWindow != null)
                        {
                            drawlineHoverToolBarWindow.HideToolBar();
                        }
                        // Only the first visible matching chart receives the lines.
                        break;
                    }
                }
            }
            // Each version is saved under its id in the version file, replacing any earlier entry.
            if (versions.Count > 0)
            {
                foreach (var entry in versions)
                {
                    string[] pair = entry.Split('=');
                    IniFile.SaveIniFile(VERSION, pair[0], pair[1], VersionFile);
                }
            }
        }

        /// <summary>
        /// 上传本地新增画线
        /// </summary>
        /// <param name="graphicsList"></param>
        /// <param name="fullPath"></param>
        /// <param name="crossPeriodfullPath"></param>
        /// <param name="uploadLines"></param>
        /// <returns></returns>
        private async Task UploadNewLines(
            List<GraphicsBase> graphicsList, string oldFullPath, string fullPath, string crossPeriodfullPath, string market, string code, string period, string page, Dictionary<GraphicsBase, string> uploadLines, bool needSave)
        {
            // Returns early for no lines or an empty page, and when the ID pool cannot be filled.
            // Up to DrawlineRequestBatchSize lines go in one request. More are split: with a batch
            // size of 50, 120 lines become requests of 50, 50 and 20, each after a 300 ms pause.
            // The upload counts as successful when any request succeeds.
            if (uploadLines.Count == 0 || string.IsNullOrEmpty(page))
            {
                return;
            }

            //提前检查是否有足够的新画线id，不足则下载
            bool downloadIDsState = await DownloadNewLineIDs(uploadLines.Count);
            if (!downloadIDsState)
            {
                return;
            }

            bool uploadSuccess = false;
            // "Less than size + 1" means a count equal to the batch size still goes out as a
            // single request with no pause.
            if (uploadLines.Count < DrawlineManager.DrawlineRequestBatchSize + 1)
            {
                uploadSuccess = await UploadNewlinesRequestAsync(market, code, period, page, uploadLines);
            }
            else
            {
                int skip = 0;
                int take = DrawlineManager.DrawlineRequestBatchSize;
                int count = (int)Math.Ceiling(1.0 * uploadLines.Count / take);
                for (int i = 0; i < count; i++)
                {
                    // Skip and Take enumerate the dictionary again for each batch; its entries are
                    // not added or removed between batches, so the batches do not overlap.
                    Dictionary<GraphicsBase, string> groups = uploadLines.Skip(skip).Take(take).ToDictionary(x => x.Key, x => x.Value);
                    skip += take;
                    await Task.Delay(REQUESTDELAYTIME);
                    if (await UploadNewlinesRequestAsync(market, code, period, page, groups))
                    {
                        uploadSuccess = true;
                    }
                }
            }

            //保存到xml
            if (uploadSuccess && needSave)
            {
                // The old-format file is removed, and both files are rewritten on the UI thread so
                // the cloud IDs assigned during the upload reach disk. With func null and both
                // collections null, this rewrite records no operations and collects nothing.
                WeldalioFile.Delete(oldFullPath);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SaveGraphicsToXmlFile(null, graphicsList, fullPath, false, null, null, false, false);

                    SaveGraphicsToXmlFile(null, graphicsList, crossPeriodfullPath, true, null, null, false, false);
                }));
            }
        }

        private async Task<bool> UploadNewlinesRequestAsync(string market, string code, string period, string page, Dictionary<GraphicsBase, string> uploadLines)
        {
            // Builds one request from the given lines. A line still at -1 takes an ID from the
            // pool; when the pool is empty, that line is left out of the request. Cross-period
            // lines are sent with CROSSPERIOD as their period, and every line is sent with Source
            // 1.
            UploadNewLineRequest upload = new UploadNewLineRequest();
            upload.Market = market;
            upload.Code = code;
            upload.LineList = new List<UploadLineMode>();
            for (int keyindex = 0; keyindex < uploadLines.Count; keyindex++)
            {
                // ElementAt on a dictionary walks from the start each time, in the same order a
                // foreach would use.
                var item = uploadLines.ElementAt(keyindex);
                UploadLineMode uploadLine = new UploadLineMode();
                if (item.Key.CloudID == -1)
                {
                    lock (_newIDs)
                    {
                        if (_newIDs.Count == 0)
                        {

                            continue;
                        }


                        item.Key.CloudID = _newIDs.Pop();                     //取出拿到服务器发回来的线条ID
                    }
                }

                uploadLine.ID = item.Key.CloudID;
                //如果是跨周期线，把周期改为69632
                if (item.Key.IsCrossPeriodLine)
                {
                    uploadLine.Period = CROSSPERIOD;
                }
                else
                {
                    uploadLine.Period = period;
                }
                uploadLine.Page = page;
                uploadLine.LineType = item.Key.ID;
                uploadLine.Source = 1;
                uploadLine.LineXmlData = item.Value;
                upload.LineList.Add(uploadLine);
            }
            Dictionary<long, string> lineVerisonDic = await UploadNewLinesToCloudAsync(upload);
            // A null or empty reply counts as failure. Every line in the batch, including any left
            // out of the request, is then marked "1" in NotUploadLinesFile under its current cloud
            // ID, so LoadGraphicsFromXml queues it for upload again on the next load.
            if (lineVerisonDic == null || lineVerisonDic.Count == 0)
            {
                foreach (var item in uploadLines)
                {
                    IniFile.SaveIniFile(NOTUPLOADLINES, item.Key.CloudID.ToString(), "1", NotUploadLinesFile);

                }
                return false;
            }
            // Only a non-empty reply reaches this point, so metadata and versions are updated only
            // for IDs the server returned.
            InsertNewLineInToMetaData(market, code, period, page, uploadLines, lineVerisonDic);
            return true;
        }

        /// <summary>
        /// 待上传队列新建对象，并添加请求队列
        /// </summary>
        /// <param name="modifiedLines"></param>
        private void UploadModifiedLines(string market, string code, string period, string page, Dictionary<GraphicsBase, string> modifiedLines)
        {
            // Builds a modify request and merges it into a pending request for the same market and
            // code. An entry with the same ID is replaced, and new IDs are appended: pending [3,
            // 4] merged with [4, 5] becomes [3, 4 (new), 5]. A request that matches none is added
            // as a new one. The timer is then restarted, so the upload happens 500 ms after the
            // last change.
            if (modifiedLines.Count == 0 || string.IsNullOrEmpty(page))
            {
                return;
            }
            ModifiedLinesRequest lines = GetModifiedUploadData(market, code, period, page, modifiedLines);
            if (lines.LineList.Count == 0)
            {
                return;
            }

            //添加到待上传队列
            _delayUploadTimer.Stop();

            // The same lock is taken in TryTakeModifiedLines, so a request cannot be taken while
            // lines are being merged into it.
            lock (_toBeUploadModifyLines)
            {
                bool isInclude = false;
                foreach (var item in _toBeUploadModifyLines)
                {
                    if (item.Market == lines.Market && item.Code == lines.Code)
                    {
                        isInclude = true;
                        foreach (var line in lines.LineList)
                        {
                            var oldLine = item.LineList.Find(x => x.ID == line.ID);
                            if (oldLine != null)
                            {
                                item.LineList.Remove(oldLine);
                            }
                            item.LineList.Add(line);
                        }
                    }
                }
                if (!isInclude)
                {
                    _toBeUploadModifyLines.Add(lines);
                }
            }

            _delayUploadTimer.Start();
        }

        /// <summary>
        /// Used by the timer handler; taking under the bag's lock keeps a take from overlapping a
        /// merge.
        /// </summary>
        private bool TryTakeModifiedLines(out ModifiedLinesRequest lines)
        {
            lock (_toBeUploadModifyLines)
            {
                return _toBeUploadModifyLines.TryTake(out lines);
            }
        }

        /// <summary>
        /// Sends one pending request. Each returned ID with a numeric version updates memory,
        /// VersionFile and the in-memory metadata. An empty reply or an exception leaves versions
        /// unchanged, and the request is not queued again.
        /// </summary>
        private async Task UploadModifiedLinesAsync(ModifiedLinesRequest lines)
        {
            try
            {
                var lineVerisonDic = await UploadModifiedLinesToCloudAsync(lines);

                if (lineVerisonDic.Count > 0)
                {
                    foreach (var item in lineVerisonDic)
                    {
                        if (long.TryParse(lineVerisonDic[item.Key], out long version))
                        {
                            _versionDic[item.Key] = version;
                            IniFile.SaveIniFile("Version", item.Key.ToString(), version.ToString(), VersionFile);
                        }
                        else
                        {
                            // The line ID is filled into the logged message.
                            Core.Protocols.Logger.Error($"Modified line ID And version miss match, ID={item.Key}!");
                        }
                    }
                    UpdateDrawlineMetaData(lines.Market, lines.Code, lineVerisonDic);
                    Core.Protocols.Logger.Info("update ModifiedLines to cloud " + lines.Code);
                }
            }
            catch (Exception exc)
            {
                Core.Protocols.Logger.Error("Upload modified lines error:" + exc.ToString());
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "DrawlineCloudStorageManager",
                    Business = "UploadModifiedLinesAsync"
                }, exc);
            }
        }

        /// <summary>
        /// Lines still at -1 are skipped, since they have no cloud ID yet and go through the
        /// new-line upload. Cross-period lines are sent with CROSSPERIOD as their period. The
        /// result may have an empty line list, which UploadModifiedLines checks before queuing.
        /// </summary>
        private ModifiedLinesRequest GetModifiedUploadData(string market, string code, string period, string page, Dictionary<GraphicsBase, string> modifiedLines)
        {
            ModifiedLinesRequest uploadLinesRequest = new ModifiedLinesRequest();
            uploadLinesRequest.Market = market;
            uploadLinesRequest.Code = code;
            uploadLinesRequest.LineList = new List<ModifiedRequestData>();
            foreach (var item in modifiedLines)
            {
                if (item.Key.IsCrossPeriodLine)
                {
                    period = CROSSPERIOD;
                }
                if (item.Key.CloudID != -1)
                {
                    ModifiedRequestData modifiedLine = GetModifiedOneData(item.Key.CloudID, period, page, item.Key.ID, item.Value);
                    if (modifiedLine != null)
                    {
                        uploadLinesRequest.LineList.Add(modifiedLine);
                    }
                    else
                    {
                        // Marking the line modified again lets the next save collect it once more.
                        item.Key.Modified = true;
                    }
                }
            }
            return uploadLinesRequest;
        }

        /// <summary>
        /// The version sent is the one known locally for the ID, or "-1" when _versionDic has no
        /// entry for it.
        /// </summary>
        public ModifiedRequestData GetModifiedOneData(long id, string period, string page, int lineType, string xml)
        {
            ModifiedRequestData modifiedData = new ModifiedRequestData();
            modifiedData.ID = id;
            modifiedData.Period = period;
            modifiedData.Page = page;
            modifiedData.LineType = lineType;
            if (_versionDic.ContainsKey(id))
            {
                modifiedData.Version = _versionDic[id].ToString();
            }
            else
            {
                modifiedData.Version = "-1";
            }
            modifiedData.LineXmlData = xml;
            return modifiedData;
        }

        /// <summary>
        /// When the delete succeeds, a small delete patches the local metadata and downloads it
        /// again if the patch fails, and a last batch always downloads the metadata again. Whether
        /// or not the delete succeeded, a last batch with a key clears both uploading flags.
        /// </summary>
        private async Task UploadDeleteLinesAsync(DeletelinesReuqest deleteLines, string securityKey, string securityCrossKey, bool largeData, bool lastBatch)
        {
            if (await UploadDeleteLinesRequest(deleteLines).ConfigureAwait(false))
            {
                //删除成功后更新本地元数据，失败则重新下载元数据
                if (!largeData)
                {
                    if (!DeleteDrawlineMetaData(deleteLines.Market, deleteLines.Code, deleteLines))
                        await DownloadDrawLineMetaData(deleteLines.Market, deleteLines.Code).ConfigureAwait(false);
                }
                if (lastBatch)
                {
                    await DownloadDrawLineMetaData(deleteLines.Market, deleteLines.Code).ConfigureAwait(false);
                }
            }
            if (lastBatch && !string.IsNullOrEmpty(securityKey))
            {
                UploadingStateDic[securityKey] = false;
                UploadingStateDic[securityCrossKey] = false;
            }
        }
        #endregion

        /// <summary>
        /// 检查是否存在MetaData画线，不存在则调用GET接口
        /// </summary>
        public async Task CheckDrawLineMetaData(string market, string code)
        {
            // Double-checked under an async lock: the outer check skips the lock once the key
            // exists, and the inner check stops a caller that waited from downloading again. A key
            // stored with a null value counts as present.
            string key = $"{market}_{code}";
            if (!_allLinesMateDataDic.ContainsKey(key))
            {
                using (await DrawlineCloudStorageManager._threadAsyncLock.LockAsync())
                {
                    if (!_allLinesMateDataDic.ContainsKey(key))
                    {
                        await DownloadDrawLineMetaData(market, code).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Keys are "market_code_period_page" for normal lines and "market_code_69632_IndicatorKey"
        /// for cross-period lines. While either flag is true, LoadGraphicsFromFile and
        /// SaveDataToXml run without cloud sync. The flags are set during new-line uploads and
        /// cleared by those uploads and by the delete paths.
        /// </summary>
        public ConcurrentDictionary<string, bool> UploadingStateDic = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// 加载画线
        /// </summary>
        public void LoadGraphicsFromFile(DrawLineChartFunction func, bool requiredCloudSync)
        {
            try
            {
                // Reloads all lines of one chart. It first clears the chart's lists. It then loads
                // the old-format and normal files against the metadata for this period and page,
                // and the cross file against the cross-period metadata. Files that held no lines
                // are deleted, and files from which lines were dropped are rewritten. Finally it
                // starts an upload of new lines or, when there are none, a download of newer cloud
                // lines.
                if (func.CurrentSecurity == null || func.DataProvider == null)
                {
                    return;
                }
                func.GraphicsList.Clear();     //清空画线工具集合
                func.OperationRecord.Clear();  //画线工具加载过程同时操作
                func.DrawLineHistoryXml.Clear();

                // isSaving is false, so an empty security folder is removed instead of created.
                GetFilePath(func, false, out string oldFullPath, out string fullPath, out string crossPeriodfullPath);
                Dictionary<GraphicsBase, string> needUploadLines = new Dictionary<GraphicsBase, string>();
                List<long> needDownloadLines = new List<long>();
                List<GraphicsBase> allGraphics = new List<GraphicsBase>();
                List<MetaDataLineModel> lineMetaDatas = new List<MetaDataLineModel>();
                string page = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                string market = func.CurrentSecurity.Market?.ToString();
                string code = func.CurrentSecurity.Code?.ToString();
                string period = func.GetPeriodID(); ;
                bool findNeedDeleteLines = false;
                string securityKey = $"{market}_{code}_{period}_{page}";
                string securityCrossKey = $"{market}_{code}_{CROSSPERIOD}_{func.IndicatorKey}";
                // An empty page, or an upload already running for this chart's normal or cross
                // key, turns cloud sync off for this load; the lines are then read from disk
                // without any cloud comparison.
                if (string.IsNullOrEmpty(page) || (UploadingStateDic.ContainsKey(securityKey) && UploadingStateDic[securityKey]) || (UploadingStateDic.ContainsKey(securityCrossKey) && UploadingStateDic[securityCrossKey]))
                {
                    requiredCloudSync = false;
                }
                //<1>从本地Xml获取保存图形数据
                string metaDataKey = $"{market}_{code}";
                // Metadata lines for this exact period and page start out as download candidates;
                // LoadGraphicsFromXml removes those whose local version is already current.
                if (requiredCloudSync && _allLinesMateDataDic.ContainsKey(metaDataKey) && _allLinesMateDataDic[metaDataKey] != null)
                {
                    MetaDataResponseData metaData = _allLinesMateDataDic[metaDataKey]?.Find(x => x.Period == period && x.Page == page);
                    if (metaData != null && metaData.LineList.Count > 0)
                    {
                        foreach (var item in metaData.LineList)
                        {
                            needDownloadLines.Add(item.ID);
                            lineMetaDatas.Add(item);
                        }
                    }
                }
                List<KeyValuePair<string, bool>> files = new List<KeyValuePair<string, bool>>();
                if (File.Exists(oldFullPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(oldFullPath);
                    // A false result means the file had no root or no lines; such files are
                    // deleted by the background task further down.
                    bool delete = LoadGraphicsFromXml(func, xmlDoc, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, lineMetaDatas, ref findNeedDeleteLines);
                    files.Add(new KeyValuePair<string, bool>(oldFullPath, delete));
                }
                if (File.Exists(fullPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(fullPath);
                    bool delete = LoadGraphicsFromXml(func, xmlDoc, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, lineMetaDatas, ref findNeedDeleteLines);
                    files.Add(new KeyValuePair<string, bool>(fullPath, delete));
                }
                //发现需要删除的画线时重新保存
                if (findNeedDeleteLines)
                {
                    // The dropped lines are gone from allGraphics, so rewriting the normal file
                    // removes them from disk. The flag is reset so the check after the cross file
                    // reacts only to drops from that file.
                    WeldalioFile.Delete(oldFullPath);
                    SaveGraphicsToXmlFile(null, allGraphics, fullPath, false, null, null, false, false);
                    findNeedDeleteLines = false;
                }
                //副图加载对应页面的跨周期线，主图加载商品期权页面（109C8、C09C8）上的跨周期线
                if (requiredCloudSync && _allLinesMateDataDic.ContainsKey(metaDataKey) && _allLinesMateDataDic[metaDataKey] != null)
                {
                    // A deputy chart takes cross-period metadata of its own page. Any other chart
                    // takes the cross-period groups on pages "109C8" and "C09C8", and these are
                    // added before the cross file is read so its lines can be compared with them.
                    if (func.IsDeputyChart)
                    {
                        MetaDataResponseData commonCrossMetaData = _allLinesMateDataDic[metaDataKey]?.Find(x => x.Period == CROSSPERIOD && x.Page == page);
                        if (commonCrossMetaData != null && commonCrossMetaData.LineList.Count > 0)
                        {
                            foreach (var item in commonCrossMetaData.LineList)
                            {
                                needDownloadLines.Add(item.ID);
                                lineMetaDatas.Add(item);
                            }
                        }
                    }
                    else
                    {
                        //商品期权上的跨周期线
                        List<MetaDataResponseData> optionCrossMateDatas = _allLinesMateDataDic[metaDataKey]?.FindAll(x => x.Period == CROSSPERIOD && (x.Page == "109C8" || x.Page == "C09C8"));
                        if (optionCrossMateDatas != null)
                        {
                            foreach (var optionCrossMateDatasItem in optionCrossMateDatas)
                            {
                                if (optionCrossMateDatasItem.LineList.Count > 0)
                                {
                                    foreach (var item in optionCrossMateDatasItem.LineList)
                                    {
                                        needDownloadLines.Add(item.ID);
                                        lineMetaDatas.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }
                if (File.Exists(crossPeriodfullPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(crossPeriodfullPath);
                    bool delete = LoadGraphicsFromXml(func, xmlDoc, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, lineMetaDatas, ref findNeedDeleteLines);
                    files.Add(new KeyValuePair<string, bool>(crossPeriodfullPath, delete));
                }
                //发现需要删除的画线时重新保存
                if (findNeedDeleteLines)
                {
                    // The cross-file filter writes only cross-period lines, so normal lines in
                    // allGraphics are not copied into this file.
                    SaveGraphicsToXmlFile(null, allGraphics, crossPeriodfullPath, true, null, null, false, false);
                }

                func.SetCrossPeriodLineVisible();
                //把需要删除的临时配置文件删除
                Task.Factory.StartNew((args) =>
                {
                    List<KeyValuePair<string, bool>> paths = args as List<KeyValuePair<string, bool>>;
                    if (paths?.Count > 0)
                    {
                        foreach (var item in paths)
                        {
                            if (!item.Value)
                                WeldalioFile.Delete(item.Key);
                        }
                    }
                }, files);

                // Without cloud sync the chart now shows only what was on disk, and no requests
                // are made.
                if (!requiredCloudSync)
                {
                    return;
                }

                //开启上传画线任务，如果上传失败？当重新下载数据时再次上传
                if (needUploadLines.Count > 0)
                {
                    // Both flags are set before the task starts, so a save or load of the same
                    // chart made meanwhile skips cloud sync until the upload ends.
                    UploadingStateDic[securityKey] = true;
                    UploadingStateDic[securityCrossKey] = true;

                    Task.Run(async () =>
                    {
                        await UploadNewLines(allGraphics, oldFullPath, fullPath, crossPeriodfullPath, market, code, period, page, needUploadLines, true);
                        UploadingStateDic[securityKey] = false;
                        UploadingStateDic[securityCrossKey] = false;
                    });
                }
                //如果有需要下载的数据，只有在没有需要上传的情况下下载，因为新建画线，上传完成会将新的画线版本存到本地，如果再下载会导致重复画线数据
                if (needDownloadLines.Count > 0 && needUploadLines.Count == 0)
                {
                    Task.Run(() =>
                    {
                        // The returned task is not awaited; DownloadLinesFromCloud catches and
                        // logs its own errors.
                        DownloadLinesFromCloud(market, code, period, page, needDownloadLines);
                    });
                }
            }
            catch (Exception exc)
            {
                Core.Protocols.Logger.Error("加载画线文件出错，错误：" + exc.ToString());
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "DrawlineCloudStorageManager",
                    Business = "LoadGraphicsFromFile"
                }, exc);
            }
        }

        /// <summary>
        /// 从xml加载画线
        /// </summary>
        /// <param name="xmlDoc">画线xml文档</param>
        /// <param name="needUploadLines">需要上传的本地画线</param>
        /// <param name="needDownloadLines">需要下载的云端画线</param>
        public bool LoadGraphicsFromXml(DrawLineChartFunction func, XmlDocument xmlDoc,
             bool requiredCloudSync, List<GraphicsBase> allGraphics, Dictionary<GraphicsBase, string> needUploadLines, List<long> needDownloadLines, List<MetaDataLineModel> lineMetaDatas, ref bool findNeedDeleteLines)
        {
            // Returns false when the document has no root or no child nodes, and true otherwise,
            // even if every node is dropped. Each node becomes a graphic and its points are turned
            // into key points. When sync is on, each sync-enabled line is sorted: queued for
            // upload, kept but removed from the download list when the local version is current,
            // or dropped with findNeedDeleteLines set when the cloud no longer lists it.
            XmlNode xmlnodes = xmlDoc.SelectSingleNode(_drawlineDataRoot);
            if (xmlnodes == null || !xmlnodes.HasChildNodes || xmlnodes.ChildNodes.Count == 0)
                return false;

            XmlNodeList xmlList = xmlnodes.ChildNodes;

            List<DateTime> allCandle = func.GetAllCandleDateTimes(out double wdith, out DateTime firstRealTime, out int firstDataIndex);

            foreach (var item in xmlList)
            {
                if (!(item is XmlNode xmlNode))
                {
                    continue;
                }


                #region   创建线对象
                // Nodes that do not yield a graphic are skipped without setting
                // findNeedDeleteLines.
                GraphicsBase GraphicsItem = DrawLineCommon.CreateGraphicsFromXml(func, xmlNode);
                if (GraphicsItem == null)
                    continue;

                GraphicsItem.ChartFunction = func;

                // Graphics of type 98 and 99 are passed to ResetIntelligenceLine with the
                // IWC_Press_line and IWC_Gold_line tool types.
                if (GraphicsItem.ID == 98)
                {
                    func.ResetIntelligenceLine(GraphicsItem, ToolType.IWC_Press_line);
                }
                else if (GraphicsItem.ID == 99)
                {
                    func.ResetIntelligenceLine(GraphicsItem, ToolType.IWC_Gold_line);
                }

                if (func.IsCandle())
                {
                    // A candle chart with no candles keeps the line but sets CanDraw to false, and
                    // its XML points are not converted.
                    if (allCandle.Count == 0)//如果为0,将线设置为不可见。
                    {
                        GraphicsItem.CanDraw = false;
                    }
                    else
                    {
                        GraphicsItem.XmlPointToKeyPoint(allCandle, wdith, firstRealTime, firstDataIndex);
                    }
                }
                else
                {
                    //把时间转换成索引，变为关键点数据
                    GraphicsItem.XmlPointToKeyPoint(allCandle, wdith, firstRealTime, firstDataIndex);
                }
                #endregion

                if (requiredCloudSync && GraphicsItem.IsSyncCloudEnabled)
                {
                    //本地新建画线，需要上传
                    if (GraphicsItem.CloudID == -1 && needUploadLines != null)
                    {
                        needUploadLines.Add(GraphicsItem, xmlNode.OuterXml);
                    }
                    else if (lineMetaDatas != null && lineMetaDatas.Count > 0)  //在线记录
                    {
                        // If the local line is in the metadata, its versions are compared. A
                        // server version 5 against a local 3 keeps the ID in the download list. A
                        // local 5 against a server 5 removes it. When no local version is known,
                        // the ID is removed and the server's version is stored as the local one.
                        var linemateData = lineMetaDatas.Find(line => line.ID == GraphicsItem.CloudID);
                        if (linemateData != null)
                        {
                            if (needDownloadLines != null && needDownloadLines.Count > 0)
                            {
                                if (long.TryParse(linemateData.Version, out long newVersion))
                                {
                                    if (_versionDic.ContainsKey(GraphicsItem.CloudID))
                                    {
                                        if (newVersion > _versionDic[GraphicsItem.CloudID])
                                        {
                                            //服务端最新，执行下载
                                        }
                                        else
                                        {
                                            needDownloadLines.Remove(GraphicsItem.CloudID);
                                        }
                                    }
                                    else
                                    {
                                        needDownloadLines.Remove(GraphicsItem.CloudID);
                                        _versionDic[linemateData.ID] = newVersion;
                                        IniFile.SaveIniFile(VERSION, linemateData.ID.ToString(), linemateData.Version
                                            , VersionFile);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A line absent from the metadata survives only if a failed upload
                            // left it marked "1". It is then queued for upload and its marker is
                            // written with a null value; any other such line is dropped.
                            string isnew = IniFile.GetInitKeyValue(NOTUPLOADLINES, GraphicsItem.CloudID.ToString(), NotUploadLinesFile);
                            if (!string.IsNullOrEmpty(isnew) && isnew == "1")
                            {
                                if (needUploadLines != null)
                                {
                                    needUploadLines.Add(GraphicsItem, xmlNode.OuterXml);
                                    IniFile.SaveIniFile(NOTUPLOADLINES, GraphicsItem.CloudID.ToString(), null, NotUploadLinesFile);
                                }
                            }
                            else
                            {
                                findNeedDeleteLines = true;
                                continue;
                            }
                        }
                    }
                    else
                    {
                        // With no metadata lines to compare, a line marked "1" is queued for
                        // upload. Any other line is dropped unless the security's metadata entry
                        // exists and is null, which is what a failed download leaves.
                        string isnew = IniFile.GetInitKeyValue(NOTUPLOADLINES, GraphicsItem.CloudID.ToString(), NotUploadLinesFile);
                        string securityid = $"{func.CurrentSecurity.Market}_{func.CurrentSecurity.Code}";
                        if (!string.IsNullOrEmpty(isnew) && isnew == "1")
                        {
                            if (needUploadLines != null)
                            {
                                needUploadLines.Add(GraphicsItem, xmlNode.OuterXml);
                                IniFile.SaveIniFile(NOTUPLOADLINES, GraphicsItem.CloudID.ToString(), null, NotUploadLinesFile);
                            }
                        }
                        else if (!_allLinesMateDataDic.ContainsKey(securityid) || _allLinesMateDataDic[securityid] != null)
                        {
                            //元数据中不存在的画线需要删除
                            findNeedDeleteLines = true;
                            continue;
                        }
                    }
                }

                ///执行两次：跨周期线和普通画线
                allGraphics.Add(GraphicsItem);
                func.GraphicsList.Add(GraphicsItem); //获取的最终画线集合
                // Lines that already have a cloud ID also get their XML pushed onto the chart's
                // history stack.
                if (GraphicsItem.CloudID != -1)
                {
                    func.AddDrawLineXmlToStack(GraphicsItem.CloudID, xmlNode.OuterXml);
                }
            }

            return true;
        }

        /// <summary>
        /// 调整画线时，将画线保存到Xml文件以及发送到服务器
        /// </summary>
        /// <param name="func"></param>
        /// <param name="updateOtherChartFunction"></param>
        /// <param name="requiredCloudSync"></param>
        /// <param name="recordOperate">是否记录操作时id修改及撤销</param>
        public void SaveDataToXml(DrawLineChartFunction func, bool updateOtherChartFunction = true, bool requiredCloudSync = true, bool recordOperate = true)
        {
            // Writes the chart's lines to the normal and cross files, collecting new and modified
            // sync-enabled lines as it goes, and then deletes the old-format file. It can refresh
            // the other charts, and when cloud sync is allowed it starts the new-line upload and
            // queues modified lines for the timer. Any exception is logged and sent to APM.
            try
            {
                //1.获取Xml路径，获取到的路径可能不存在
                GetFilePath(func, true, out string oldFullPath, out string fullPath, out string crossPeriodfullPath);
                string market = func.CurrentSecurity.Market?.ToString();
                string code = func.CurrentSecurity.Code?.ToString();
                string period = func.GetPeriodID();
                string page = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);

                //2.复制当前画线集合
                List<GraphicsBase> allGraphics = new List<GraphicsBase>();
                // A copy is taken, so the background upload works on the list as it was at save
                // time even if the chart's list changes later.
                for (int i = 0; i < func.GraphicsList.Count; i++)
                {
                    allGraphics.Add(func.GraphicsList[i]);
                }

                string securityKey = $"{market}_{code}_{period}_{page}";
                string securityCrossKey = $"{market}_{code}_{CROSSPERIOD}_{func.IndicatorKey}";
                // Same rule as in LoadGraphicsFromFile: no page, or an upload already running for
                // this chart, turns cloud sync off for this save.
                if (string.IsNullOrEmpty(page) || (UploadingStateDic.ContainsKey(securityKey) && UploadingStateDic[securityKey]) || (UploadingStateDic.ContainsKey(securityCrossKey) && UploadingStateDic[securityCrossKey]))
                {
                    requiredCloudSync = false;
                }
                Dictionary<GraphicsBase, string> newLines = new Dictionary<GraphicsBase, string>();
                Dictionary<GraphicsBase, string> modifiedLines = new Dictionary<GraphicsBase, string>();

                //3.保存到指定xml
                SaveGraphicsToXmlFile(func, allGraphics, fullPath, false, newLines, modifiedLines, requiredCloudSync, recordOperate);
                // Both calls share newLines and modifiedLines, so one upload covers normal and
                // cross-period lines; pooled IDs are given out inside these calls, before the XML
                // is written.
                SaveGraphicsToXmlFile(func, allGraphics, crossPeriodfullPath, true, newLines, modifiedLines, requiredCloudSync, recordOperate);

                // The old-format file is removed on every save, since its lines are now written to
                // the new files.
                WeldalioFile.Delete(oldFullPath);

                // 保存后，更新其他图表的画线
                if (updateOtherChartFunction)
                {
                    // Dispatcher.Invoke blocks until the other charts have been updated on the UI
                    // thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        DrawlineManager.GetInstance().UpdateOtherChartLines(func);
                    }));
                }

                if (requiredCloudSync)
                {
                    Task.Run(() =>
                    {
                        // Not awaited. needSave is false because the assigned cloud IDs were
                        // already written by the saves above; an empty newLines makes
                        // UploadNewLines return at once.
                        UploadNewLines(allGraphics, oldFullPath, fullPath, crossPeriodfullPath, market, code, period, page, newLines, false);
                    });
                    UploadModifiedLines(market, code, period, page, modifiedLines);
                }

            }
            catch (Exception exc)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "DrawlineCloudStorageManager",
                    Business = "SaveDataToXml"
                }, exc);
                Core.Protocols.Logger.Error("画线保存到xml配置中出错，错误：" + exc.ToString());
            }
        }

        /// <summary>
        /// 删除指定画线
        /// </summary>
        /// <param name="removeGraphics">各图表需要删除的画线</param>
        /// <param name="largeData">是否为大批量删除</param>
        /// <param name="lastBatch">是否为最后一批</param>
        public void DeleteChartDrawlines(Dictionary<DrawLineChartFunction, List<GraphicsBase>> removeGraphics, string securityKey, string securityCrossKey, bool updateOtherChartFunction, bool largeData, bool lastBatch)
        {
            // Builds a single delete request for the security of the first chart in the map;
            // charts showing another security are skipped entirely, their lines left in place.
            // Lines are removed from each chart, pending modify entries for them are dropped, and
            // their cloud IDs are grouped by cross-period or normal. Lines still at -1 are removed
            // only locally.
            DeletelinesReuqest deleteLines = new DeletelinesReuqest();
            deleteLines.Lines = new List<DeleteRequestData>();
            foreach (var func in removeGraphics)
            {
                string market = func.Key.CurrentSecurity.Market?.ToString();
                string code = func.Key.CurrentSecurity.Code?.ToString();
                string period = func.Key.GetPeriodID();
                string page = IndicatorKeyHelper.GetInditorID(func.Key.IsCandle(), func.Key.IndicatorKey);
                if (string.IsNullOrEmpty(deleteLines.Market) || string.IsNullOrEmpty(deleteLines.Code))
                {
                    deleteLines.Market = market;
                    deleteLines.Code = code;
                }
                if (deleteLines.Market != market || deleteLines.Code != code)
                {
                    continue;
                }
                List<long> lines = new List<long>();
                List<long> crossLines = new List<long>();
                foreach (var line in func.Value)
                {
                    func.Key.GraphicsList.Remove(line);
                    // The pending modify request for this security is looked up for each line, so
                    // its queued entry for a deleted cloud ID is removed and not uploaded after
                    // the delete.
                    ModifiedLinesRequest modifys = null;
                    foreach (var item in _toBeUploadModifyLines)
                    {
                        if (item.Market == market && item.Code == code)
                        {
                            modifys = item;
                            break;
                        }
                    }
                    if (line.CloudID != -1)
                    {
                        if (line.IsCrossPeriodLine)
                        {
                            crossLines.Add(line.CloudID);
                        }
                        else
                        {
                            lines.Add(line.CloudID);
                        }
                        if (modifys != null && modifys.LineList.Count > 0)
                        {
                            var modify = modifys.LineList.Find(x => x.ID == line.CloudID);
                            if (modify != null)
                            {
                                modifys.LineList.Remove(modify);
                            }
                        }
                    }

                }
                // Groups are added only when the chart has a page; a chart with an empty page has
                // its lines removed locally without a cloud delete.
                if (!string.IsNullOrEmpty(page))
                {
                    if (crossLines.Count > 0)
                    {
                        deleteLines.Lines.Add(new DeleteRequestData() { Period = CROSSPERIOD, Page = page, IDs = crossLines });
                    }

                    if (lines.Count > 0)
                    {
                        deleteLines.Lines.Add(new DeleteRequestData() { Period = period, Page = page, IDs = lines });
                    }
                }
                // The non-short-circuit "|" gives the same result as "||" here: the chart is saved
                // for a small delete and for the last batch of a large one; large=true with
                // last=false skips the save.
                if (!largeData | lastBatch)
                {
                    func.Key.RefreshDrawing();
                    // Saved with cloud sync and operation recording off, because the deletion
                    // itself goes to the cloud as a delete request.
                    this.SaveDataToXml(func.Key, updateOtherChartFunction, false, false);
                }

            }


            // Nothing to send to the cloud; the uploading flags passed in are still cleared so
            // later loads and saves may sync again.
            if (deleteLines.Lines.Count == 0)
            {
                if (!string.IsNullOrEmpty(securityKey))
                {
                    UploadingStateDic[securityKey] = false;
                    UploadingStateDic[securityCrossKey] = false;
                }
                return;
            }
            if (largeData)
            {
                _delayUploadTimer.Stop();
                // Created unstarted; the timer handler starts it after a 300 ms pause, and
                // GetResult blocks its pool thread until the delete and any metadata refresh
                // finish.
                Task task = new Task(() =>
                {
                    UploadDeleteLinesAsync(deleteLines, securityKey, securityCrossKey, largeData, lastBatch).GetAwaiter().GetResult();
                });
                _deleteTasks.Enqueue(task);
                _delayUploadTimer.Start();
            }
            else
            {
                // A small delete is sent at once on a pool thread; the task returned by
                // UploadDeleteLinesAsync is not awaited, and errors are handled inside it.
                Task.Run(() =>
                {
                    UploadDeleteLinesAsync(deleteLines, securityKey, securityCrossKey, largeData, lastBatch);
                });
            }
        }
    }
}

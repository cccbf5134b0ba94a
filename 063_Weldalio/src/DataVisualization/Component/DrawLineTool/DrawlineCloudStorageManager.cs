/*
 * Keeps the hand-drawn lines of each chart in per-security XML files and keeps those files in step
 * with a cloud line service. One lazily created instance loads lines from disk and checks them
 * against cached server metadata and per-line versions. It then uploads new lines, queues edits
 * and deletions, and downloads newer copies. Edits, metadata refreshes and large deletions are
 * batched behind one restartable timer; other network calls run on background tasks, and chart
 * changes go through the UI dispatcher. Shared state is the version map mirrored to Version.ini,
 * the metadata cache keyed by market and code, a stack of pre-fetched cloud IDs, and upload flags
 * that make loads and saves skip syncing while an upload runs.
 */
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using Weldalio.UI.Theming;
using System.Threading.Tasks;
using Weldalio.Sdk;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// The constructor is private, so GetInstance is the only way in, and every chart shares this
    /// one object's caches, timer, ID stack and upload flags.
    /// </summary>
    public class DrawlineCloudStorageManager
    {
        #region 成员变量
        /// <summary>
        /// Guards only the creation of the single instance in GetInstance; nothing else locks on
        /// it.
        /// </summary>
        private static readonly object _objLock = new object();
        /// <summary>
        /// Static async lock used by CheckDrawLineMetaData. Unlike a C# lock statement it can be
        /// held across an await, so one metadata download runs at a time for all securities.
        /// </summary>
        private static readonly AsyncLock _threadAsyncLock = new AsyncLock();
        /// <summary>
        /// The single instance, created once under _objLock and returned by every later GetInstance
        /// call.
        /// </summary>
        private static DrawlineCloudStorageManager _cloudStorageManager;
        /// <summary>
        /// Used both as the folder name under each user folder and as the XML root element name.
        /// SaveGraphicsToXmlFile writes that root and LoadGraphicsFromXml looks it up, so renaming
        /// it stops existing files from loading.
        /// </summary>
        private static string _drawlineDataRoot = "DrawLineData";

        /// <summary>
        /// Maps a cloud line ID to the version known locally. It is filled from Version.ini at
        /// construction and updated after uploads, edits and downloads. LoadGraphicsFromXml
        /// compares it with server metadata to decide whether a line needs downloading, and
        /// GetModifiedOneData sends it with each edit.
        /// </summary>
        private ConcurrentDictionary<Int64,Int64> _versionDic = new ConcurrentDictionary<Int64, Int64>();

        /// <summary>
        /// 全部画线数据的元数据
        /// </summary>
        private ConcurrentDictionary<string, List<MetaDataResponseData>> _allLinesMateDataDic = new ConcurrentDictionary<string, List<MetaDataResponseData>>();


        /// <summary>
        /// 未上传画线ID缓存
        /// </summary>
        private Stack<Int64> _newIDs = new Stack<Int64>();

        /// <summary>
        /// ID批量获取的个数
        /// </summary>
        public const int IDBATCHSIZE = 100;

        /// <summary>
        /// 时间周期 半小时线
        /// </summary>
        public const string CROSSPERIOD = "69632";

        /// <summary>
        /// 差异上传时间间隔（毫秒）
        /// </summary>
        public const int TIMEINTERVAL = 500;

        /// <summary>
        /// 等待请求执行间隔，不能大于差异上传时间间隔
        /// </summary>
        private const int REQUESTDELAYTIME = 300;

        /// <summary>
        /// Section name in Version.ini. Each key is a cloud ID and each value a version, which
        /// LoadDrawLineVersion reads back by splitting "id=version" lines.
        /// </summary>
        private const string VERSION = "Version";
        /// <summary>
        /// Section name in NotUploadLines.ini. A key equal to a cloud ID with the value "1" marks a
        /// line whose upload failed. LoadGraphicsFromXml re-queues such a line instead of dropping
        /// it, and the key is deleted once the line is queued again or uploaded.
        /// </summary>
        private const string NOTUPLOADLINES = "NotUploadLines";

        /// <summary>
        /// 画线延迟上传定时器 20200219
        /// </summary>
        private Timer _delayUploadTimer;
        /// <summary>
        /// 修改画线缓存 20200219
        /// </summary>
        private ConcurrentBag<ModifiedLinesRequest> _toBeUploadModifyLines = new ConcurrentBag<ModifiedLinesRequest>();
        /// <summary>
        /// 删除画线请求缓存
        /// </summary>
        private ConcurrentQueue<Task> _deleteTasks = new ConcurrentQueue<Task>();

        /// <summary>
        /// A new GUID per instance, sent as DeviceID with every add, update and delete request.
        /// AcceptServerPushData ignores pushes whose From equals it, so this process's own changes
        /// coming back as pushes are not applied twice.
        /// </summary>
        private readonly string _deviceID = string.Empty;
        /// <summary>
        /// The account is read once, when the single instance is built; RenameDirectory builds
        /// every security folder path from it.
        /// </summary>
        private string _userName = NewProtocol.CurrentToken.Info.Account;
        /// <summary>
        /// Both ini paths are fixed at construction under the application base directory. For an
        /// account "A" they become users\A\DrawLineData\Version.ini and
        /// users\A\DrawLineData\NotUploadLines.ini.
        /// </summary>
        private string _versionFile = AppDomain.CurrentDomain.BaseDirectory + @"users\" + NewProtocol.CurrentToken.Info.Account + @"\" + _drawlineDataRoot + @"\Version.ini";
        private string _notUploadLinesFile = AppDomain.CurrentDomain.BaseDirectory + @"users\" + NewProtocol.CurrentToken.Info.Account + @"\" + _drawlineDataRoot + @"\NotUploadLines.ini";
        /// <summary>
        /// Base name of the cross-period file in each security folder. GetFilePath appends "_" plus
        /// the IndicatorKey when there is one, then ".xml".
        /// </summary>
        private string _crossFileName = "crossperiod";

        /// <summary>
        /// 待下载元数据的参数缓存 20200219
        /// </summary>
        private ConcurrentBag<string> _toBeDownloadMetaData = new ConcurrentBag<string>();

        /// <summary>
        /// 上传状态记录 "Market_CODE_PERIOD_PageID" 备用：不知道什么场景会上传之前需要校验当前是否在上传防止服务器上传连续上传导致数据库占用
        /// </summary>
        public ConcurrentDictionary<string, bool> UploadingStateDic = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Exposes the live metadata cache. A key holding null means the last download for that
        /// market and code failed or returned code 10001; every reader here checks for null and
        /// then treats the security as having no metadata.
        /// </summary>
        public ConcurrentDictionary<string, List<MetaDataResponseData>> AllLinesMateDataDic
        {
            get { return _allLinesMateDataDic; }
        }

        /// <summary>
        /// Both path properties return the values fixed when the instance was constructed; they do
        /// not follow later account changes.
        /// </summary>
        public string VersionFile
        {
            get { return _versionFile; }
        }

        public string NotUploadLinesFile
        {
            get { return _notUploadLinesFile; }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// Construction order: start filling the ID stack (the returned task is not awaited),
        /// create the device ID, load Version.ini into _versionDic, subscribe to server pushes, and
        /// create the batching timer stopped. With an empty stack, DownloadNewLineIDs(100) asks for
        /// (100 − 0 + 100) × 2 = 400 IDs.
        /// </summary>
        private DrawlineCloudStorageManager()
        {
            DownloadNewLineIDs(IDBATCHSIZE);
            _deviceID = Guid.NewGuid().ToString();

            LoadDrawLineVersion();

            // AcceptServerPushData runs on whichever thread raises this event. The delete path in
            // HandlePushData switches to the dispatcher for drawing and saving, and downloads are
            // inserted through the dispatcher too.
            ConsoleEvents.DrawlineDataPushEvent += AcceptServerPushData;
            //延迟上传定时器，用于合批上传修改的数据
            _delayUploadTimer = new Timer(TIMEINTERVAL);
            // System.Timers.Timer raises Elapsed on a thread-pool thread and, with AutoReset left
            // at its default of true, would keep firing. The handler therefore stops the timer
            // first. The Stop call here keeps the timer idle until the first queued work calls
            // Start.
            _delayUploadTimer.Elapsed += DelayUploadTimer_Elapsed;
            _delayUploadTimer.Stop();
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// Double-checked creation. The outer null test skips the lock once the instance exists.
        /// The inner test stops two threads that both passed the outer test from each building an
        /// instance.
        /// </summary>
        internal static DrawlineCloudStorageManager GetInstance()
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
        /// 处理服务器推送的画线数据
        /// </summary>
        /// <param name="pushString">推送的Json字符串</param>
        public void AcceptServerPushData(string pushString)
        {
            // Deserialization may yield null, and the condition below then ignores the push. A
            // push is applied only when it is not OldSync, carries at least one line entry, and
            // comes from another device ID.
            DrawlinePushDataModel pushData = JsonHelper.DeserializeObjectByString<DrawlinePushDataModel>(pushString);
            //Option = 0 表示 清除，1 表示增加或修改，2 表示删除（和清除）
            if (pushData != null && !pushData.OldSync && pushData.Lines != null && pushData.Lines.Count > 0 && pushData.From != _deviceID)
            {
                LogHelper.Quote.LogWhenInnerUser("Accept drawline push，data = " + pushString);
                // HandlePushData removes each line entry it applies from pushData.Lines. After
                // this call the list may be shorter than the data just logged.
                HandlePushData(pushData);
                string key = pushData.Market + "_" + pushData.Code;

                // Stop followed by Start restarts the 500 ms interval, so each push postpones the
                // flush. For example, pushes at 0 ms and 400 ms are flushed together at about 900
                // ms. The key "market_code" is queued once, and DelayUploadTimer_Elapsed refreshes
                // the metadata for it.
                _delayUploadTimer.Stop();
                if (!_toBeDownloadMetaData.Contains(key))
                    _toBeDownloadMetaData.Add(key);
                _delayUploadTimer.Start();
                // Every chart on the pushed security is flagged, including hidden ones that
                // HandlePushData skipped, so each of them learns its metadata has changed.
                foreach (var func in DrawlineManager.GetInstance().DrawLineChartFunctions)
                {
                    if (func.CurrentSecurity.Market.ToString() == pushData.Market && func.CurrentSecurity.Code.ToString() == pushData.Code)
                    {
                        func.MetaDataChanged = true;
                    }
                }
            }
        }


        /// <summary>
        /// 校验同屏图表元数据
        /// </summary>
        /// <returns></returns>
        internal async Task CheckDrawLineMetaData(string market, string code)
        {
            // A download happens only when the cache has no entry at all. DownloadDrawLineMetaData
            // always leaves the key in place, even as null after a failure, so this method does
            // not retry a failed fetch. The second check inside the async lock stops callers that
            // waited on the lock from downloading the same security again.
            string key = market + "_" + code;
            if (!_allLinesMateDataDic.ContainsKey(key))
            {
                using (await _threadAsyncLock.LockAsync())
                {
                    if (!_allLinesMateDataDic.ContainsKey(key))
                    {
                        await DownloadDrawLineMetaData(market, code).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// 本地加载画线
        /// </summary>
        /// <param name="func"></param>
        /// <param name="requiredCloudSync">是否需要云同步</param>
        internal void LoadGraphicsFromFile(DrawLineChartFunction func, bool requiredCloudSync)
        {
            // Without a security or data provider there are no candle times or file paths to work
            // with, so the chart is left as it is. Otherwise its list is cleared and rebuilt
            // entirely from the files below.
            if (func.CurrentSecurity == null || func.DataProvider == null)
                return;
            func.GraphicsList.Clear();

            string oldFullPath;
            string fullPath;
            string crossPeriodfullPath;

            // With false, a missing Market_Code folder is not created; a legacy folder is still
            // renamed or removed by RenameDirectory.
            GetFilePath(func, false, out oldFullPath, out fullPath, out crossPeriodfullPath);
            try
            {
                var needUploadLines = new Dictionary<GraphicsBase, string>();
                var needDownloadLines = new List<long>();
                var allGraphics = new List<GraphicsBase>();
                var lineMetaDatas = new List<MetaDataLineModel>();
                // page is the indicator ID sent with every cloud request for this chart. An empty
                // page turns syncing off below, because requests need it.
                string page = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                string market = func.CurrentSecurity.Market.ToString();
                string code = func.CurrentSecurity.Code.ToString();
                string period = func.GetPeriodID(true);

                bool findNeedDeleteLines = false;

                // securityKey is built from the period and the page, while securityCrossKey uses
                // CROSSPERIOD and the IndicatorKey. SaveDataToXml and DeleteChartDrawlines callers
                // use the same two keys, so all of them see one shared set of upload flags.
                string securityKey = market + "_" + code + "_" + period + "_" + page;

                string securityCrossKey = market + "_" + code + "_" + CROSSPERIOD + "_" + func.IndicatorKey;

                // While an upload for either key is still running, this load only reads files. It
                // then neither queues the same unnumbered lines a second time nor drops lines
                // whose metadata has not arrived yet.
                if (string.IsNullOrEmpty(page) || (UploadingStateDic.ContainsKey(securityKey) && UploadingStateDic[securityKey]) || (UploadingStateDic.ContainsKey(securityCrossKey) && UploadingStateDic[securityCrossKey]))
                {
                    requiredCloudSync = false;
                }

                string metaDataKey = market + "_" + code;
                // Before any file is read, lineMetaDatas and needDownloadLines are seeded with
                // every server line for this period and page. LoadGraphicsFromXml removes IDs
                // whose local copy is current, so the IDs that remain are the ones to download.
                if (requiredCloudSync && _allLinesMateDataDic.ContainsKey(metaDataKey) && _allLinesMateDataDic[metaDataKey] != null)
                {
                    MetaDataResponseData metaData = _allLinesMateDataDic[metaDataKey].Find(x => x.Period == period && x.Page == page);
                    if (metaData != null && metaData.LineList.Count > 0)
                    {
                        foreach (var line in metaData.LineList)
                        {
                            needDownloadLines.Add(line.ID);
                            lineMetaDatas.Add(line);
                        }
                    }
                }
                // The legacy file is read before the current one. Both feed the same collections,
                // so lines from either file end up in one list and one upload set.
                if (System.IO.File.Exists(oldFullPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(oldFullPath);
                    LoadGraphicsFromXml(func, doc, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, lineMetaDatas, ref findNeedDeleteLines);
                }
                if (System.IO.File.Exists(fullPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(fullPath);
                    LoadGraphicsFromXml(func, doc, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, lineMetaDatas, ref findNeedDeleteLines);
                }
                // Lines left out during loading are removed from disk by rewriting the period file
                // from allGraphics and deleting the legacy file. SaveGraphicsToXmlFile with false
                // writes only non-cross lines. The flag is reset so the cross-period pass below
                // reports only its own drops.
                if (findNeedDeleteLines)
                {
                    if (System.IO.File.Exists(oldFullPath))
                    {
                        System.IO.File.Delete(oldFullPath);
                    }
                    SaveGraphicsToXmlFile(allGraphics, fullPath, false, false, null, null, false);
                    findNeedDeleteLines = false;
                }
                // Cross-period metadata is added only now, after the period files were checked.
                // lineMetaDatas keeps the period entries as well, so the cross file is compared
                // against both. A deputy chart takes cross lines for its own page; any other chart
                // takes cross lines of pages "109C8" and "C09C8".
                if (requiredCloudSync && _allLinesMateDataDic.ContainsKey(metaDataKey) && _allLinesMateDataDic[metaDataKey] != null)
                {
                    if (func.IsDeputyChart)
                    {
                        MetaDataResponseData metaData = _allLinesMateDataDic[metaDataKey].Find(x => x.Period == CROSSPERIOD && x.Page == page);
                        if (metaData != null && metaData.LineList.Count > 0)
                        {
                            foreach (var line in metaData.LineList)
                            {
                                needDownloadLines.Add(line.ID);
                                lineMetaDatas.Add(line);
                            }
                        }
                    }
                    else
                    {
                        foreach (var metaLine in _allLinesMateDataDic[metaDataKey].FindAll(x => x.Period == CROSSPERIOD && (x.Page == "109C8" || x.Page == "C09C8")))
                        {
                            if (metaLine.LineList.Count > 0)
                            {
                                foreach (var line in metaLine.LineList)
                                {
                                    needDownloadLines.Add(line.ID);
                                    lineMetaDatas.Add(line);
                                }
                            }
                        }
                    }
                }

                if (System.IO.File.Exists(crossPeriodfullPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(crossPeriodfullPath);
                    LoadGraphicsFromXml(func, doc, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, lineMetaDatas, ref findNeedDeleteLines);
                }
                if (findNeedDeleteLines)
                {
                    SaveGraphicsToXmlFile(allGraphics, crossPeriodfullPath, true, false, null, null, false);
                }
                // Runs after all three files have been read, so it sees the complete GraphicsList,
                // cross-period lines included.
                func.SetCrossPeriodLineVisible();

                // With syncing off, the files have already been loaded and rewritten where needed;
                // nothing is sent or fetched.
                if (!requiredCloudSync)
                {
                    #region 如果不需要同步，上传和下载则直接跳过
                    return;
                    #endregion
                }
                // Both upload flags are set before the task starts and cleared after it finishes,
                // so loads and saves for this chart skip syncing in between. needSave true makes
                // UploadNewLines rewrite the files after IDs are assigned.
                if (needUploadLines.Count > 0)
                {
                    UploadingStateDic[securityKey] = true;
                    UploadingStateDic[securityCrossKey] = true;

                    Task.Run(async () =>
                    {
                         await UploadNewLines(allGraphics, oldFullPath, fullPath, crossPeriodfullPath, market, code, period, page, needUploadLines, true);

                        UploadingStateDic[securityKey] = false;
                        UploadingStateDic[securityCrossKey] = false;
                    });
                }
                // Downloads start only when nothing needs uploading; with uploads pending, they
                // wait for a later load. The task is not awaited, so this method returns before
                // any downloaded line is inserted.
                if (needDownloadLines.Count > 0 && needUploadLines.Count == 0)
                {
                    Task.Run(() =>
                    {
                        DownloadLinesFromCloud(market, code, period, page, needDownloadLines);
                    });
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as malformed XML in a file, ends the load. Lines added to
                // the chart before it stay, and nothing is rethrown.
                LogHelper.Quote.LogError("加载画线文件出错，路径=" + fullPath + "，跨周期路径=" + crossPeriodfullPath + "，错误：" + ex.ToString());
            }
        }

        /// <summary>
        /// 加载Xml画线
        /// </summary>
        /// <param name="func"></param>
        /// <param name="xmlDoc"></param>
        internal void LoadGraphicsFromXml(DrawLineChartFunction func, XmlDocument xmlDoc, bool requiredCloudSync,
            List<GraphicsBase> allGraphics, Dictionary<GraphicsBase, string> needUploadLines, List<Int64> needDownloadLines, List<MetaDataLineModel> lineMetaDatas, ref bool findNeedDeleteLines)
        {
            // Files without the DrawLineData root element add nothing. Candle times and the first
            // point are computed once per file and reused for every line node.
            XmlNode drawlineDataRoot = xmlDoc.SelectSingleNode(_drawlineDataRoot);
            if ((drawlineDataRoot == null))
                return;

            XmlNodeList drawlineRootChildNodes = drawlineDataRoot.ChildNodes;
            var allDateTimes = new List<DateTime>();
            var firstPtX = 0.0;
            var firstTime = new DateTime();
            var firstInAllDataIndex = 0;
            allDateTimes = func.GetAllCandleDateTimes(out firstPtX, out firstTime, out firstInAllDataIndex);

            foreach (var childNode in drawlineRootChildNodes)
            {
                XmlNode drawlineNode = (XmlNode)childNode;
                // GetGraphicsFromXml returns null for nodes it cannot parse. Those nodes never
                // reach allGraphics, so any rewrite of the file leaves them out.
                var graphicsItem = GetGraphicsFromXml(func, drawlineNode, allDateTimes, firstPtX, firstTime, firstInAllDataIndex);
                if (graphicsItem != null)
                {
                    if (requiredCloudSync)
                    {
                        // With syncing on, a CloudID of -1 means the line has never received a
                        // cloud ID. It goes to the upload set together with its node XML.
                        if (graphicsItem.CloudID == -1 && needUploadLines != null)
                        {
                            needUploadLines.Add(graphicsItem, drawlineNode.OuterXml);
                        }
                        else
                        {
                            if (lineMetaDatas != null && lineMetaDatas.Count > 0)
                            {
                                // If the server version is not newer than the local one, the ID
                                // leaves the download list: server "7" with local 7 means no
                                // download, while server "8" with local 7 keeps it. With no local
                                // version, the local copy is taken as current and the server
                                // version is written to Version.ini. Nothing is pruned when the
                                // list is empty or the version does not parse.
                                MetaDataLineModel metaLine = lineMetaDatas.Find(x=>x.ID == graphicsItem.CloudID);
                                if (metaLine != null)
                                {
                                    Int64 serverVersion;
                                    if (needDownloadLines != null && needDownloadLines.Count > 0 && Int64.TryParse(metaLine.Version, out serverVersion))
                                    {
                                        if (_versionDic.ContainsKey(graphicsItem.CloudID))
                                        {
                                            var localVersion = _versionDic[graphicsItem.CloudID];
                                            if (serverVersion <= localVersion)
                                            {
                                                needDownloadLines.Remove(graphicsItem.CloudID);
                                            }
                                        }
                                        else
                                        {
                                            needDownloadLines.Remove(graphicsItem.CloudID);
                                            SaveIniFile(VERSION, metaLine.ID.ToString(),metaLine.Version, VersionFile);
                                        }
                                    }
                                }
                                else
                                {
                                    //1、删除了云端数据可能导致文件中的数据和云端不一致, 需要删除本地文件中的画线
                                    //2、或云端复制了文件夹，导致本地画线也存在，但是云端没有数据，导致画线不显示
                                    string notUploadCloudID = GetInitKeyValue(NOTUPLOADLINES, graphicsItem.CloudID.ToString(), NotUploadLinesFile);
                                    // A line whose cloud ID is missing from server metadata is
                                    // kept only if NotUploadLines.ini flags it with "1". It is
                                    // then queued for upload again and the flag is deleted by
                                    // writing null. Otherwise continue skips it, so it never
                                    // reaches the chart, and findNeedDeleteLines tells the caller
                                    // to rewrite the file.
                                    if (!string.IsNullOrEmpty(notUploadCloudID) && notUploadCloudID == "1")
                                    {
                                        if (needUploadLines != null)
                                        {
                                            needUploadLines.Add(graphicsItem, drawlineNode.OuterXml);
                                            SaveIniFile(NOTUPLOADLINES, graphicsItem.CloudID.ToString(), null, NotUploadLinesFile);
                                        }
                                    }
                                    else
                                    {
                                        findNeedDeleteLines = true;
                                        //去掉需要再次域名文件的画线
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                // The same rule applies when no metadata lines exist for this
                                // chart at all. Every line with a cloud ID that is not flagged is
                                // then left out. GetInitKeyValue returns an empty string when the
                                // ini file is missing, which also counts as not flagged.
                                string notUploadCloudID = GetInitKeyValue(NOTUPLOADLINES, graphicsItem.CloudID.ToString(), NotUploadLinesFile);
                                if (!string.IsNullOrEmpty(notUploadCloudID) && notUploadCloudID == "1")
                                {
                                    if (needUploadLines != null)
                                    {
                                        needUploadLines.Add(graphicsItem, drawlineNode.OuterXml);
                                        SaveIniFile(NOTUPLOADLINES, graphicsItem.CloudID.ToString(), null, NotUploadLinesFile);
                                    }
                                }
                                else
                                {
                                    findNeedDeleteLines = true;
                                    //去掉需要再次域名文件的画线
                                    continue;
                                }
                            }
                        }
                    }

                    // Kept lines go both to allGraphics, which is used for rewrites and uploads,
                    // and directly into the chart's GraphicsList.
                    allGraphics.Add(graphicsItem);
                    func.GraphicsList.Add(graphicsItem);
                }
            }
        }

        /// <summary>
        /// 保存画线
        /// </summary>
        /// <param name="func"></param>
        /// <param name="updateOtherChartFunction">是否更新成对出现的图表</param>
        /// <param name="requiredCloudSync">是否需要云同步</param>
        internal async void SaveDataToXml(DrawLineChartFunction func, bool updateOtherChartFunction, bool requiredCloudSync, bool updateKeyPoint)
        {
            try
            {
                string oldFullPath;
                string fullPath;
                string crossPeriodfullPath;
                // true makes sure the Market_Code folder exists before the files below are written
                // into it.
                GetFilePath(func, true, out oldFullPath, out fullPath, out crossPeriodfullPath);

                var allGraphics = new List<GraphicsBase>();

                string market = func.CurrentSecurity.Market.ToString();
                string code = func.CurrentSecurity.Code.ToString();
                string period = func.GetPeriodID(true);
                string page = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                // A new list is built from the current lines. The file writes and background
                // upload use this list while GraphicsList may change, though the graphic objects
                // themselves are shared.
                for (int i = 0; i < func.GraphicsList.Count; i++)
                {
                    allGraphics.Add(func.GraphicsList[i]);
                }

                string securityKey = market + "_" + code + "_" + period + "_" + page;
                string securityCrossKey = market + "_" + code + "_" + CROSSPERIOD + "_" + func.IndicatorKey;

                //上一组待上传数据尚未上传完时，不能做数据同步操作
                if (string.IsNullOrEmpty(page) || (UploadingStateDic.ContainsKey(securityKey) && UploadingStateDic[securityKey]) || (UploadingStateDic.ContainsKey(securityCrossKey) && UploadingStateDic[securityCrossKey]))
                {
                    requiredCloudSync = false;
                }

                if (requiredCloudSync)
                {
                    // Tops the ID stack up to at least one ID per graphic before
                    // SetDrawlineNodeValue pops them. If the stack still runs short, the remaining
                    // new lines keep CloudID -1 and are written without an ID.
                    await DownloadNewLineIDs(allGraphics.Count);
                }

                var newLines = new Dictionary<GraphicsBase, string>();
                var modifyLines = new Dictionary<GraphicsBase, string>();
                // newLines and modifyLines are shared by both calls, so they collect period and
                // cross-period lines together. Both files are rewritten in full, and the legacy
                // file is deleted afterwards.
                SaveGraphicsToXmlFile(allGraphics, fullPath, false, updateKeyPoint, newLines, modifyLines, requiredCloudSync);
                SaveGraphicsToXmlFile(allGraphics, crossPeriodfullPath, true, updateKeyPoint, newLines, modifyLines, requiredCloudSync);
                if (System.IO.File.Exists(oldFullPath))
                {
                    System.IO.File.Delete(oldFullPath);
                }
                if (updateOtherChartFunction)
                {
                    DrawlineManager.GetInstance().UpdateOtherChartLines(func);
                }

                // New lines go up on a background task with needSave false, because their IDs were
                // already written into the files above. Edits are merged into the timer-driven
                // batch rather than sent immediately.
                if(requiredCloudSync)
                {
                    Task.Run(() =>
                    {
                        UploadNewLines(allGraphics, oldFullPath, fullPath, crossPeriodfullPath, market, code, period, page, newLines, false);
                    });
                    UploadModifiedLines(market, code, period, page, modifyLines);
                }
            }
            catch (Exception ex)
            {
                // This method is async void, so exceptions from the awaited ID download or from
                // the file writes stop here and are only logged.
                LogHelper.Quote.LogError("画线保存到xml配置中出错，错误：" + ex.ToString());
            }
        }

        /// <summary>
        /// Removes the given lines from their charts and sends one delete request. Only the first
        /// market and code met are handled; pairs for any other security are skipped without
        /// touching their charts. securityKey and securityCrossKey name the upload flags that are
        /// cleared when nothing is sent or after the last batch.
        /// </summary>
        public void DeleteChartDrawlines(Dictionary<DrawLineChartFunction, List<GraphicsBase>> removeGraphics,
            string securityKey, string securityCrossKey,
            bool updateOtherChartFunction, bool largeData, bool lastBatch)
        {
            var deleteLines = new DeletelinesReuqest();
            deleteLines.Lines = new List<DeleteRequestData>();
            foreach (var graphicsPair in removeGraphics)
            {
                var market = graphicsPair.Key.CurrentSecurity.Market.ToString();
                var code = graphicsPair.Key.CurrentSecurity.Code.ToString();
                var period = graphicsPair.Key.GetPeriodID(true);
                var page = IndicatorKeyHelper.GetInditorID(graphicsPair.Key.IsCandle(), graphicsPair.Key.IndicatorKey);
                // The first pair sets the request's market and code, which every later pair is
                // compared against.
                if (string.IsNullOrEmpty(deleteLines.Market) || string.IsNullOrEmpty(deleteLines.Code))
                {
                    deleteLines.Market = market;
                    deleteLines.Code = code;
                }
                if (deleteLines.Market != market || deleteLines.Code != code)
                {
                    //不处理
                    continue;
                }
                List<Int64> periodLines = new List<Int64>();
                List<Int64> crossLines = new List<Int64>();
                foreach (var line in graphicsPair.Value)
                {
                    graphicsPair.Key.GraphicsList.Remove(line);
                    ModifiedLinesRequest modifiedLines = null;
                    foreach (var uploadLines in _toBeUploadModifyLines)
                    {
                        if (uploadLines.Market == market && uploadLines.Code == code)
                        {
                            modifiedLines = uploadLines;
                            break;
                        }
                    }
                    // Lines with CloudID -1 were never uploaded. They are removed from the chart
                    // but not added to the request.
                    if (line.CloudID != -1)
                    {
                        if (line.IsCrossPeriodLine)
                        {
                            crossLines.Add(line.CloudID);
                        }
                        else
                        {
                            periodLines.Add(line.CloudID);
                        }
                        // Any pending batched edit for the same cloud ID is removed, so the timer
                        // flush does not send an update for a line that is being deleted.
                        if (modifiedLines != null && modifiedLines.LineList.Count > 0)
                        {
                            //移除修改的数据
                            var oneLine = modifiedLines.LineList.Find(x=>x.ID == line.CloudID);
                            if (oneLine != null)
                                modifiedLines.LineList.Remove(oneLine);
                        }
                    }
                }
                // With an empty page nothing is sent for this chart. Otherwise cross lines go in a
                // CROSSPERIOD entry and the rest under the chart period, both with this page. For
                // example, two cross IDs and one period ID give two entries.
                if (!string.IsNullOrEmpty(page))
                {
                    if (crossLines.Count > 0)
                        deleteLines.Lines.Add(new DeleteRequestData { Period = CROSSPERIOD, Page = page, IDs = crossLines });
                    if (periodLines.Count > 0)
                        deleteLines.Lines.Add(new DeleteRequestData { Period = period, Page = page, IDs = periodLines });
                }
                //大数据量场景不需要中间步骤保存图表
                if (!largeData || lastBatch)
                {
                    graphicsPair.Key.RefreshDrawing();
                    // Saving with sync off rewrites the files without sending anything. In a large
                    // multi-call deletion only the last batch saves.
                    SaveDataToXml(graphicsPair.Key, updateOtherChartFunction,false,false);
                }
            }
            // When nothing is sent, no upload task will clear the flags, so they are cleared here.
            if (deleteLines.Lines.Count == 0)
            {
                if (!string.IsNullOrEmpty(securityKey))
                {
                    UploadingStateDic[securityKey] = false;
                    UploadingStateDic[securityCrossKey] = false;
                }
                return;
            }

            //合并短时间连续删除操作
            if(largeData)
            {
                // Large deletions are stored as unstarted tasks and the timer is restarted.
                // DelayUploadTimer_Elapsed starts them one after another, 300 ms apart, after the
                // edits and metadata refreshes.
                _delayUploadTimer.Stop();
                Task task = new Task(async () =>
                {
                    await UploadDeleteLinesAsync(deleteLines, securityKey, securityCrossKey,largeData,lastBatch);
                });
                _deleteTasks.Enqueue(task);
                _delayUploadTimer.Start();
            }
            else
            {
                // Small deletions are sent at once on a pool thread. The task returned by
                // UploadDeleteLinesAsync is not awaited.
                Task.Run(() =>
                {
                    UploadDeleteLinesAsync(deleteLines, securityKey, securityCrossKey,largeData,lastBatch);
                });
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 定时器到期后统一处理修改上传、元数据下载和删除请求
        /// </summary>
        private async void DelayUploadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // AutoReset would fire the timer again every 500 ms while the awaits below run, so it
            // is stopped first. The order is fixed: edits, then metadata refreshes, then
            // deletions.
            _delayUploadTimer.Stop();
            ModifiedLinesRequest modifiedLines;
            // TryTake empties the bag, including requests that UploadModifiedLines adds while this
            // loop is running.
            while (_toBeUploadModifyLines.TryTake(out modifiedLines))
            {
                await UploadModifiedLinesAsync(modifiedLines);
            }
            string metaDataKey;
            while (_toBeDownloadMetaData.TryTake(out metaDataKey))
            {
                // A key has to split into exactly two parts. A market or code that itself contains
                // "_" gives more parts, and its refresh is dropped.
                string[] keys = metaDataKey.Split('_');
                if (keys.Length == 2)
                {
                    await DownloadDrawLineMetaData(keys[0], keys[1]);
                }
            }
            Task deleteTask;
            // Each delete task is started after a 300 ms pause. Start only launches it, so the
            // next pause begins without waiting for that request to finish.
            while (_deleteTasks.TryDequeue(out deleteTask))
            {
                await Task.Delay(REQUESTDELAYTIME);
                deleteTask.Start();
            }
            // This handler never restarts the timer. Work queued after its loop has drained waits
            // for its producer's own Start call.
            if (_toBeUploadModifyLines.Count <= 0 && _toBeDownloadMetaData.Count <= 0 && _deleteTasks.Count <= 0)
            {
                _delayUploadTimer.Stop();
            }
        }

        /// <summary>
        /// 将推送的画线变化应用到当前可见的图表
        /// </summary>
        /// <param name="pushData"></param>
        private void HandlePushData(DrawlinePushDataModel pushData)
        {
            // Applies a push to the visible charts of the pushed security. Each matched line entry
            // is removed from pushData.Lines, so when several charts show the same period and page
            // only the first one applies it. The loop stops once no entries remain.
            try
            {
                foreach (var func in DrawlineManager.GetInstance().DrawLineChartFunctions)
                {
                    if (func.CurrentCanvas.IsVisible)
                    {
                        if (pushData.Lines.Count == 0)
                            break;
                        string market = func.CurrentSecurity.Market.ToString();
                        string code = func.CurrentSecurity.Code.ToString();
                        if (pushData.Market == market && pushData.Code == code)
                        {
                            string period = func.GetPeriodID(true);
                            string page = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                            // Matching rule: a cross-period entry matches when both pages are
                            // "109C8" or "C09C8" in any combination, or when the pages are equal.
                            // Any other entry needs an equal period and page. For example, a cross
                            // entry on "C09C8" matches a chart on "109C8".
                            if (pushData.Option == 2)
                            {
                                bool hasDeleted = false;
                                for (int i = 0; i < pushData.Lines.Count; i++)
                                {
                                    bool isMatched = false;
                                    PushLineData pushLine = pushData.Lines[i];
                                    if (pushLine.Period == CROSSPERIOD)
                                    {
                                        if ((pushLine.Page == "109C8" || pushLine.Page == "C09C8") && (page == "109C8" || page == "C09C8"))
                                        {
                                            isMatched = true;
                                        }
                                        else if (pushLine.Page == page)
                                        {
                                            isMatched = true;
                                        }
                                    }
                                    else if (pushLine.Period == period && pushLine.Page == page)
                                    {
                                        isMatched = true;
                                    }
                                    if (isMatched)
                                    {
                                        hasDeleted = true;
                                        foreach (var id in pushLine.IDs)
                                        {
                                            GraphicsBase oldLine = func.GraphicsList.Find(x => x.CloudID == id);
                                            if (oldLine != null)
                                            {
                                                func.GraphicsList.Remove(oldLine);
                                            }
                                            // The deleted ID's version is removed from memory and,
                                            // through a null value, from Version.ini, so no stale
                                            // version is left behind for it.
                                            Int64 removedVersion;
                                            _versionDic.TryRemove(id, out removedVersion);
                                            SaveIniFile(VERSION, id.ToString(), null, VersionFile);
                                        }
                                        // Removing the entry at i and then decrementing i makes
                                        // the next pass look at the element that moved into
                                        // position i.
                                        pushData.Lines.Remove(pushLine);
                                        i--;
                                    }
                                }
                                if (hasDeleted)
                                {
                                    // Drawing and saving run through the dispatcher with Invoke,
                                    // which waits until they finish. The save turns sync off so
                                    // the deletion is not sent back to the server.
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                                        func.RefreshDrawing();
                                        SaveDataToXml(func, true, false, false);
                                    }));
                                }
                            }
                            else
                            {
                                // For any other option, the matched IDs are fetched from the
                                // server and inserted by InsertDownloadLinesToChartFunction. The
                                // returned task is not awaited.
                                List<Int64> downloadLines = new List<Int64>();
                                for (int i = 0; i < pushData.Lines.Count; i++)
                                {
                                    bool isMatched = false;
                                    PushLineData pushLine = pushData.Lines[i];
                                    if (pushLine.Period == CROSSPERIOD)
                                    {
                                        if (pushLine.Page == "109C8" || pushLine.Page == "C09C8")
                                        {
                                            if (page == "109C8" || page == "C09C8")
                                            {
                                                isMatched = true;
                                            }
                                        }
                                        else if (pushLine.Page == page)
                                        {
                                            isMatched = true;
                                        }
                                    }
                                    else if (pushLine.Period == period && pushLine.Page == page)
                                    {
                                        isMatched = true;
                                    }
                                    if (isMatched)
                                    {
                                        downloadLines.AddRange(pushLine.IDs);
                                        pushData.Lines.Remove(pushLine);
                                        i--;
                                    }
                                }
                                DownloadLinesFromCloud(market, code, period, page, downloadLines);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("Accept drawline push data error：" + ex.ToString());
            }
        }

        /// <summary>
        /// 读取本地画线版本号
        /// </summary>
        private void LoadDrawLineVersion()
        {
            // Each "id=version" line is parsed. Section headers and other non-numeric lines fail
            // the first TryParse and are skipped. TryAdd keeps the first value when an ID appears
            // twice.
            if (System.IO.File.Exists(VersionFile))
            {
                foreach (string line in System.IO.File.ReadAllLines(VersionFile))
                {
                    string[] pair = line.Split('=');
                    Int64 id;
                    Int64 version;
                    if (Int64.TryParse(pair[0], out id) && Int64.TryParse(pair[1], out version))
                    {
                        _versionDic.TryAdd(id, version);
                    }
                }
            }
        }

        private void SaveIniFile(string section, string key, string value, string path)
        {
            // WritePrivateProfileString writes key=value under the section. A null value deletes
            // the key, which callers here use to clear flags and versions.
            WinApi.WritePrivateProfileString(section, key, value, path);
        }

        private string GetInitKeyValue(string secion, string key, string path)
        {
            // A missing file returns an empty string; otherwise "-1" is passed as the default for
            // an absent key. Callers act only on the value "1".
            if (System.IO.File.Exists(path))
            {
                return ini_file.GetPrivateProfileString(secion, key, "-1", path);
            }
            return string.Empty;
        }

        /// <summary>
        /// 写入和上传更改后的画线
        /// </summary>
        private void UploadModifiedLines(string market, string code, string period, string page, Dictionary<GraphicsBase, string> modifiedLines)
        {
            // Nothing is queued for an empty page, or when none of the edited lines has a cloud
            // ID.
            if (modifiedLines.Count == 0 || string.IsNullOrEmpty(page))
                return;
            ModifiedLinesRequest lines = GetModifiedUploadData(market, code, period, page, modifiedLines);
            if (lines.LineList.Count == 0)
                return;

            // The timer is stopped while the bag is merged, then restarted, which postpones the
            // flush. Edits at 0 ms and 200 ms leave one request that is sent at about 700 ms.
            _delayUploadTimer.Stop();

            bool isExiting = false;
            //合批更新
            foreach (var item in _toBeUploadModifyLines)
            {
                if (item.Market == lines.Market && item.Code == lines.Code)
                {
                    isExiting = true;
                    //终止定时器，推迟时间到期
                    foreach (var line in lines.LineList)
                    {
                        var oldLine = item.LineList.Find(x => x.ID == line.ID);
                        if (oldLine != null)
                            item.LineList.Remove(oldLine);
                        item.LineList.Add(line);
                    }
                }
            }
            //不存在时新加缓存
            if (!isExiting)
            {
                _toBeUploadModifyLines.Add(lines);
            }

            _delayUploadTimer.Start();
        }

        private async Task UploadModifiedLinesAsync(ModifiedLinesRequest lines)
        {
            try
            {
                // The response maps each line ID to its new version. Every version that parses
                // updates _versionDic and Version.ini, and then the cached metadata is updated.
                Dictionary<Int64, string> l = await UploadModifiedLinesToCloudAsync(lines);
                if (l.Count > 0)
                {
                    //写入缓存
                    //写入本地文件
                    foreach (var item in l)
                    {
                        Int64 version;
                        if (Int64.TryParse(l[item.Key], out version))
                        {
                            _versionDic[item.Key] = version;
                            SaveIniFile(VERSION, item.Key.ToString(), version.ToString(), VersionFile);
                        }
                        else
                        {
                            LogHelper.Quote.LogError($"Modified line ID And version miss match, ID={item.Key}!");
                        }
                    }
                    UpdateDrawlineMetaData(lines.Market, lines.Code, l);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("Upload modified lines error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Builds one edit request for a security. Lines without a cloud ID are left out, and
        /// cross-period lines are sent with CROSSPERIOD as their period.
        /// </summary>
        private ModifiedLinesRequest GetModifiedUploadData(string market, string code, string period, string page, Dictionary<GraphicsBase, string> modifiedLines)
        {
            var lines = new ModifiedLinesRequest();
            lines.Market = market;
            lines.Code = code;
            lines.LineList = new List<ModifiedRequestData>();
            foreach (var line in modifiedLines)
            {
                if (line.Key.IsCrossPeriodLine)
                {
                    period = CROSSPERIOD;
                }
                if (line.Key.CloudID != -1)
                {
                    var uploadLine = GetModifiedOneData(line.Key.CloudID, period, page, line.Key.ID, line.Value);
                    if (uploadLine != null)
                    {
                        lines.LineList.Add(uploadLine);
                    }
                    else
                    {
                        line.Key.Modified = true;
                    }
                }
            }
            return lines;
        }
        /// <summary>
        /// Fills one edit entry. An ID unknown to _versionDic is sent with version "-1". lineType
        /// is the graphic's ID, the same value written as the LineType attribute.
        /// </summary>
        public ModifiedRequestData GetModifiedOneData(Int64 id, string period, string page, int lineType, string xml)
        {
            var modifiedLine = new ModifiedRequestData();
            modifiedLine.ID = id;
            modifiedLine.Period = period;
            modifiedLine.Page = page;
            modifiedLine.LineType = lineType;
            if (_versionDic.ContainsKey(id))
            {
                modifiedLine.Version = _versionDic[id].ToString();
            }
            else
            {
                modifiedLine.Version = "-1";
            }
            modifiedLine.LineXmlData = xml;

            return modifiedLine;
        }
        /// <summary>
        /// Writes a line's attributes and child points under names that CreateGraphicsFromXml reads
        /// back. Returns true only when this call gave the line a new cloud ID, which
        /// SaveGraphicsToXmlFile uses to report it as new. Errors are logged and reported as not
        /// new.
        /// </summary>
        private bool SetDrawlineNodeValue(XmlDocument xmlDoc, XmlElement basicNode, GraphicsBase graphic, bool enableCloudSync)
        {
            try
            {
                bool hasNewLine = false;
                basicNode.SetAttribute(DrawlineConfigNames.LineType, graphic.ID.ToString());
                // IDs are popped under the same lock that DownloadNewLineIDs holds while pushing
                // them. An empty stack leaves CloudID at -1, so the line is written without an ID
                // and is found as not uploaded on the next synced load.
                if (enableCloudSync && graphic.CloudID == -1)
                {
                    lock (_newIDs)
                    {
                        if (_newIDs.Count > 0)
                        {
                            graphic.CloudID = _newIDs.Pop();
                            hasNewLine = true;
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
                    basicNode.SetAttribute(DrawlineConfigNames.IsShowTextMark, graphic.IsShowTextMark.Value ? "1" : "0");
                }
                // Zero or negative ExtendLine values are stored as "0"; CreateGraphicsFromXml also
                // reads a missing attribute as 0.
                if (graphic.ExtendLine > 0)
                {
                    basicNode.SetAttribute(DrawlineConfigNames.ExtendLine, graphic.ExtendLine.ToString());
                }
                else
                {
                    basicNode.SetAttribute(DrawlineConfigNames.ExtendLine, "0");
                }
                // The legacy Color attribute is written only when UsingObjectColor is set. The
                // reader still accepts it from older files.
                if (graphic.UsingObjectColor)
                {
                    basicNode.SetAttribute("Color", HelperFunctions.ColorToInt(graphic.ObjectColor).ToString());
                }
                if (graphic is GraphicsGraffitiLine)
                {
                    var gragraphic = graphic as GraphicsGraffitiLine;
                    var graffiti = gragraphic.GraffitiPath.ToString();
                    basicNode.SetAttribute(DrawlineConfigNames.GraffitiPath, graffiti);
                    basicNode.SetAttribute(DrawlineConfigNames.OriginXUnitWidth, gragraphic.OriginXUnitWidth.ToString());
                    basicNode.SetAttribute(DrawlineConfigNames.OriginYUnitHeight, gragraphic.OriginYUnitHeight.ToString());
                    basicNode.SetAttribute(DrawlineConfigNames.InitOverTurnState, gragraphic.InitOverTurnState ? "1" : "0");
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
                    if (graphic is GraphicsText || graphic is GraphicsCallout)
                    {
                        basicNode.SetAttribute(DrawlineConfigNames.TextMaxLength, graphic.TextMaxLength.ToString());
                    }
                }

                // ExtraProperty holds attributes the reader did not recognise, so unknown
                // attributes survive a load and save round trip.
                foreach (var item in graphic.ExtraProperty)
                {
                    basicNode.SetAttribute(item.Key, item.Value);
                }
                // Only checked scale lines are written. CreateGraphicsFromXml unchecks every
                // config before reading, so an absent entry reads back as unchecked.
                if (graphic is GraphicsMultiScaleLinesBase)
                {
                    foreach (var childConfigNode in graphic.LineConfigs)
                    {
                        if (childConfigNode.IsChecked)
                        {
                            XmlElement _childConfigNode = xmlDoc.CreateElement(DrawlineConfigNames.DynamicLineConfig);
                            basicNode.AppendChild(_childConfigNode);
                            _childConfigNode.SetAttribute(DrawlineConfigNames.DynamicLineIndex, childConfigNode.Index.ToString());
                            _childConfigNode.SetAttribute(DrawlineConfigNames.DynamicLineIsChecked, "1");
                            _childConfigNode.SetAttribute(DrawlineConfigNames.DynamicLineScale, childConfigNode.Scale.ToString());
                            _childConfigNode.SetAttribute(DrawlineConfigNames.DynamicLineBackgroundBrushKey, childConfigNode.Brushkey.ToString());
                            _childConfigNode.SetAttribute(DrawlineConfigNames.DynamicLineBackgroundOpacity, childConfigNode.Opacity.ToString());
                            foreach (var item in childConfigNode.ExtraProperty)
                            {
                                _childConfigNode.SetAttribute(item.Key, item.Value);
                            }
                        }
                    }
                }
                // Cross-period lines are written without a base point; the period file is the only
                // place a BasePoint element appears.
                if (!graphic.IsCrossPeriodLine && graphic.XmlBasePoint != null)
                {

                    XmlElement xmlBasePoint = xmlDoc.CreateElement(DrawlineConfigNames.BasePoint);
                    basicNode.AppendChild(xmlBasePoint);
                    // The 14-character "yyyyMMddHHmmss" form is read back by the longest branch of
                    // TryParseExactDateTime.
                    string xTimeStamp = graphic.XmlBasePoint.RealTime.ToString("yyyyMMddHHmmss");
                    xmlBasePoint.SetAttribute(DrawlineConfigNames.XTime, xTimeStamp);
                    xmlBasePoint.SetAttribute(DrawlineConfigNames.YData, graphic.XmlBasePoint.Price.ToString());
                    xmlBasePoint.SetAttribute(DrawlineConfigNames.OpenPrice, graphic.XmlBasePoint.OpenPrice.ToString());
                    foreach (var item in graphic.XmlBasePoint.ExtraProperty)
                    {
                        xmlBasePoint.SetAttribute(item.Key, item.Value);
                    }
                }
                foreach (var xmlPoint in graphic.XmlPointData)
                {
                    XmlElement keyPoint = xmlDoc.CreateElement(DrawlineConfigNames.KeyPoint);
                    basicNode.AppendChild(keyPoint);
                    string pointTimeStamp = xmlPoint.RealTime.ToString("yyyyMMddHHmmss");
                    keyPoint.SetAttribute(DrawlineConfigNames.XTime, pointTimeStamp);
                    keyPoint.SetAttribute(DrawlineConfigNames.Distance, xmlPoint.Distance.ToString());
                    // The reader has no case for YDataType, so this fixed value goes into
                    // ExtraProperty on load and is written again by the loop below.
                    keyPoint.SetAttribute(DrawlineConfigNames.YDataType, "20480");
                    keyPoint.SetAttribute(DrawlineConfigNames.YData, xmlPoint.Price.ToString());
                    keyPoint.SetAttribute(DrawlineConfigNames.OpenPrice, xmlPoint.OpenPrice.ToString());
                    // FuquanState is written only for cross-period lines, and only when it is set.
                    if (graphic.IsCrossPeriodLine)
                    {
                        if (!string.IsNullOrEmpty(xmlPoint.FuquanState))
                        {
                            keyPoint.SetAttribute(DrawlineConfigNames.FuQuanState, xmlPoint.FuquanState.ToString());
                        }
                    }
                    foreach (var item in xmlPoint.ExtraProperty)
                    {
                        keyPoint.SetAttribute(item.Key, item.Value);
                    }
                }

                return hasNewLine;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("画线写入xml节点属性出错，错误:" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Moves a legacy folder named after security.ToString() to Market_Code. When both folders
        /// exist, the legacy one is deleted with its contents, so the Market_Code folder's content
        /// is kept. The Market_Code path is returned even when the move fails.
        /// </summary>
        private string RenameDirectory(Security security, bool needCreateNewFolder)
        {
            var oldPath = AppDomain.CurrentDomain.BaseDirectory + @"users\" + _userName + @"\" + _drawlineDataRoot + @"\" + security.ToString();
            var marketCodePath = AppDomain.CurrentDomain.BaseDirectory + @"users\" + _userName + @"\" + _drawlineDataRoot + @"\" + security.Market.ToString() + "_" + security.Code.ToString();
            try
            {
                if (System.IO.Directory.Exists(oldPath))
                {
                    if (!System.IO.Directory.Exists(marketCodePath))
                    {
                        System.IO.Directory.Move(oldPath, marketCodePath);
                    }
                    else
                    {
                        System.IO.Directory.Delete(oldPath, true);
                    }
                }
                else if (needCreateNewFolder && !System.IO.Directory.Exists(marketCodePath))
                {
                    System.IO.Directory.CreateDirectory(marketCodePath);
                }
                return marketCodePath;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("文件夹重命名出错，错误：" + ex.ToString());
                return marketCodePath;
            }
        }

        /// <summary>
        /// A chart with GetPeriodID(false) "P" and IndicatorKey "K" gives Market_Code\P_K.xml and
        /// Market_Code\crossperiod_K.xml. The legacy name is the kline period ID plus "_C09C8" on
        /// candle charts, or "8192_109c8" otherwise. Without an IndicatorKey each name simply ends
        /// in ".xml".
        /// </summary>
        private void GetFilePath(DrawLineChartFunction func, bool needCreateNewFolder, out string oldFullPath, out string fullPath, out string crossPeriodfullPath)
        {
            var marketCodePath = RenameDirectory(func.CurrentSecurity, needCreateNewFolder);
            String period = func.GetPeriodID(false);
            String oldfileName = (func.IsCandle() ? func.DataProvider.candleDataCollection.KlinePeriod.GetRealId().ToString() + "_C09C8" : "8192_109c8");
            String crossPerioidFileName = _crossFileName;
            if (!string.IsNullOrEmpty(func.IndicatorKey))
            {
                period += "_" + func.IndicatorKey + ".xml";
                oldfileName += "_" + func.IndicatorKey + ".xml";
                crossPerioidFileName += "_" + func.IndicatorKey + ".xml";
            }
            else
            {
                period += ".xml";
                oldfileName += ".xml";
                crossPerioidFileName += ".xml";
            }
            fullPath = marketCodePath + @"\" + period;
            oldFullPath = marketCodePath + @"\" + oldfileName;
            crossPeriodfullPath = marketCodePath + @"\" + crossPerioidFileName;
        }

        /// <summary>
        /// 从服务器下载画线数据
        /// </summary>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <param name="period"></param>
        /// <param name="page"></param>
        /// <param name="downloadLines"></param>
        private async Task DownloadLinesFromCloud(string market, string code, string period, string page, List<Int64> downloadLines)
        {
            // A null response from a failed request is ignored, and non-zero codes are only
            // logged. On success the lines are inserted on the dispatcher, and Invoke blocks this
            // task until that is done.
            if (downloadLines.Count == 0)
                return;
            var drawlineDownload = await DownloadCloudDrawlineAsync(market, code, downloadLines);
            if (drawlineDownload != null)
            {
                if (drawlineDownload.Code == 0)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        InsertDownloadLinesToChartFunction(period, page, drawlineDownload.Data);
                    }));
                }
                else
                {
                    LogHelper.Quote.LogWhenInnerUser($"Download drawline data error! Code = {drawlineDownload.Code}");
                }
            }
        }

        private async Task<DownloadLinesResponse> DownloadCloudDrawlineAsync(string market, string hqCode, List<Int64> downloadLines)
        {
            try
            {

                // The request carries the market, code and list of IDs. The reply is deserialized
                // as it is; an empty reply or an exception gives null.
                var drawlineDownloadRequestModel = new DrawlineDownloadRequestModel
                {
                    Market = market,
                    Code = hqCode,
                    LineList = downloadLines
                };

                var jsonString = JsonHelper.SerializeObjectByModel(drawlineDownloadRequestModel);
                LogHelper.Quote.LogWhenInnerUser("Download cloud drawline xml, data = " + jsonString);

                var uploadUrl = "https://lines.example/storage/lines/v2/download";
                var getResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpHelper.Method.POST, uploadUrl, "application/json", jsonString);
                if (!string.IsNullOrEmpty(getResult))
                {
                    LogHelper.Quote.LogWhenInnerUser("Download cloud drawline xml success!");
                    var response = JsonHelper.DeserializeObjectByString<DownloadLinesResponse>(getResult);
                    return response;
                }
                return null;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("Download drawline error, market=" + market + ",code = " + hqCode + ", error:" + ex.ToString());
                return null;
            }
        }

        private void InsertDownloadLinesToChartFunction(string period, string page, DownloadLineResponseData downloadLines)
        {
            // Nothing happens with no lines or an empty page. Only the first visible chart whose
            // market, code, page and period all match receives the lines, because of the break
            // below. The download's period is compared with GetPeriodID(true).
            if (downloadLines.LineList.Count == 0)
                return;
            if (string.IsNullOrEmpty(page))
                return;
            DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
            foreach (var func in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                if (func.CurrentCanvas.IsVisible)
                {
                    var market = func.CurrentSecurity.Market.ToString();
                    var code = func.CurrentSecurity.Code.ToString();
                    var periodID = func.GetPeriodID(true);
                    var pageID = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                    if (downloadLines.Market == market && downloadLines.Code == code && pageID == page && period == periodID)
                    {
                        var allDateTimes = new List<DateTime>();
                        var firstPtX = 0.0;
                        var firstTime = new DateTime();
                        var firstInAllDataIndex = 0;
                        allDateTimes = func.GetAllCandleDateTimes(out firstPtX, out firstTime, out firstInAllDataIndex);

                        // One XmlDocument is reused; LoadXml replaces its content for each line.
                        // FirstChild is taken as the line node, so an XML declaration at the start
                        // of the data would be picked up instead.
                        XmlDocument xmlDoc = new XmlDocument();
                        foreach (var downloadLine in downloadLines.LineList)
                        {
                            xmlDoc.LoadXml(downloadLine.LineXmlData);
                            var graphicsItem = GetGraphicsFromXml(func, xmlDoc.FirstChild, allDateTimes, firstPtX, firstTime, firstInAllDataIndex);
                            if (graphicsItem != null)
                            {
                                // An existing copy with the same cloud ID is replaced. The new
                                // copy's CloudID is set from the server ID rather than from its
                                // XML.
                                GraphicsBase oldLine = func.GraphicsList.Find(x => x.CloudID == downloadLine.ID);
                                if (oldLine != null)
                                {
                                    func.GraphicsList.Remove(oldLine);
                                }
                                graphicsItem.CloudID = downloadLine.ID;
                                func.GraphicsList.Add(graphicsItem);
                                
                                Int64 version;
                                if (Int64.TryParse(downloadLine.Version, out version))
                                {
                                    _versionDic[downloadLine.ID] = version;
                                    SaveIniFile(VERSION, downloadLine.ID.ToString(), version.ToString(), VersionFile);
                                }
                            }
                        }
                        func.RefreshDrawing();
                        // The chart is saved with sync off, so downloaded lines are not sent back,
                        // and paired charts are updated.
                        SaveDataToXml(func, true, false,false);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 上传未上传过的画线
        /// </summary>
        /// <returns></returns>
        private async Task UploadNewLines(List<GraphicsBase> graphicsList, String oldFullPath, String fullPath, String crossPeriodfullPath,
            string market, string code, string period, string page, Dictionary<GraphicsBase, string> uploadLines, bool needSave)
        {
            // DownloadNewLineIDs makes sure at least one ID per line is cached. If that top-up
            // fails, nothing is sent.
            if (uploadLines.Count == 0 || string.IsNullOrEmpty(page))
                return;
            if (!await DownloadNewLineIDs(uploadLines.Count))
                return;
            bool uploadSuccess = false;
            // One request is sent when the count is at most the batch size; otherwise the set is
            // split. With a batch size of 100, 250 lines give ceil(250/100) = 3 requests of 100,
            // 100 and 50. The upload counts as a success if any one batch succeeds.
            if (uploadLines.Count < DrawlineManager.GetInstance().DrawlineRequestBatchSize + 1)
            {
                uploadSuccess = await UploadNewlinesRequestAsync(market, code, period, page, uploadLines);
            }
            else
            {
                int skip = 0;
                int take = DrawlineManager.GetInstance().DrawlineRequestBatchSize;
                int batchCount = (int)Math.Ceiling((double)uploadLines.Count / (double)take);
                for (int i = 0; i < batchCount; i++)
                {
                    var newLines = uploadLines.Skip(skip).Take(take).ToDictionary(x => x.Key, x => x.Value);
                    skip = skip + take;
                    if (await UploadNewlinesRequestAsync(market, code, period, page, newLines))
                    {
                        uploadSuccess = true;
                    }
                }
            }
            // needSave rewrites both files so newly popped IDs reach the disk; the legacy file is
            // deleted first.
            if (uploadSuccess && needSave)
            {
                if (System.IO.File.Exists(oldFullPath))
                {
                    System.IO.File.Delete(oldFullPath);
                }
                SaveGraphicsToXmlFile(graphicsList, fullPath, false, false, null, null, false);
                SaveGraphicsToXmlFile(graphicsList, crossPeriodfullPath, true, false, null, null, false);
            }

        }

        private async Task<bool> UploadNewlinesRequestAsync(string market, string code, string period, string page, Dictionary<GraphicsBase, string> uploadLines)
        {
            var upload = new UploadNewLineRequest();
            upload.Market = market;
            upload.Code = code;
            upload.LineList = new List<UploadLineMode>();
            foreach (var item in uploadLines)
            {
                var line = new UploadLineMode();
                // An ID is popped here only for lines that still have none. An empty stack leaves
                // that line out of this request.
                if (item.Key.CloudID == -1)
                {
                    lock (_newIDs)
                    {
                        if (_newIDs.Count <= 0)
                            continue;
                        item.Key.CloudID = _newIDs.Pop();
                    }
                }
                line.ID = item.Key.CloudID;
                if (item.Key.IsCrossPeriodLine)
                {
                    line.Period = CROSSPERIOD;
                }
                else
                {
                    line.Period = period;
                }
                line.Page = page;
                line.LineType = item.Key.ID;
                // Uploads always use source 1, the same source value the metadata query sends.
                line.Source = 1;
                line.LineXmlData = item.Value;
                upload.LineList.Add(line);
            }
            var l = await UploadNewLinesToCloudAsync(upload);
            // A null or empty result counts as failure. Every line in the set is flagged "1" in
            // NotUploadLines.ini under its cloud ID, so LoadGraphicsFromXml later retries these
            // lines instead of dropping them.
            if (l == null || l.Count == 0)
            {
                foreach (var item in uploadLines)
                {
                    SaveIniFile(NOTUPLOADLINES, item.Key.CloudID.ToString(), "1", NotUploadLinesFile);
                }
                return false;
            }

            InsertNewLineInToMetaData(market, code, period, page, uploadLines, l);
            return true;
        }

        #region 下载ID相关
        /// <summary>
        /// 从服务器下载IDs并缓存，当缓存不足指定数量时补充
        /// </summary>
        /// <param name="count">添加的ID数量</param>
        /// <returns>是否下载成功</returns>
        private async Task<bool> DownloadNewLineIDs(int count)
        {
            // A top-up happens only when fewer than count IDs are cached. It asks for the
            // shortfall plus IDBATCHSIZE, doubled when under 1000. Count 5 with 3 cached gives 5 −
            // 3 + 100 = 102, doubled to 204; count 2000 with none cached gives 2100, not doubled.
            // Returns true when enough IDs were already cached.
            if (_newIDs.Count < count)
            {
                int needDownload = count - _newIDs.Count + IDBATCHSIZE;
                if (needDownload < 1000)   //保证ID始终是个较大的缓存数量
                {
                    needDownload *= 2;
                }
                var ids = await GetCloudIDAsync(needDownload);
                if (ids != null && ids.Count > 0)
                {
                    lock (_newIDs)
                    {
                        foreach (var id in ids)
                        {
                            _newIDs.Push(id);
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        private async Task<List<Int64>> GetCloudIDAsync(int count)
        {
            // A count of zero or less returns an empty list without a request. Errors, a non-zero
            // status_code and exceptions also return an empty list, so callers check Count.
            if (count > 0)
            {
                try
                {
                    LogHelper.Quote.LogWhenInnerUser($"Get drawline cloud id, count = {count}!");
                    string getIDurl = $"https://lines.example/metadata/lines/v1/id?count={count}";

                    var getResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpHelper.Method.GET, getIDurl, "application/x-www-form-urlencoded");
                    if (!string.IsNullOrEmpty(getResult))
                    {
                        JObject jsonResult = JObject.Parse(getResult);
                        var status_code = jsonResult["status_code"];
                        if ((int)status_code == 0)
                        {
                            var idArrary = jsonResult["data"].Value<JArray>();
                            var ids = idArrary.ToObject<List<Int64>>();
                            LogHelper.Quote.LogWhenInnerUser($"Get drawline cloud id success!");
                            return ids;
                        }
                        else
                        {
                            LogHelper.Quote.LogError($"Get drawline cloud id error，code={status_code}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError("Get drawline cloud id error:" + ex.ToString());
                }
            }
            return new List<Int64>();
        }

        private async Task<Dictionary<Int64, string>> UploadNewLinesToCloudAsync(UploadNewLineRequest upload)
        {
            try
            {
                // An empty request returns an empty map without calling the service. The DeviceID
                // lets this process recognise the resulting push as its own. Each "data" entry
                // maps line_id to a version string; a repeated line_id makes Add throw, and the
                // catch then returns an empty map.
                if (upload.LineList.Count == 0)
                    return new Dictionary<Int64, string>();
                upload.DeviceID = _deviceID;

                var jsonString = JsonHelper.SerializeObjectByModel(upload);
                LogHelper.Quote.LogWhenInnerUser($"Upload new drawline, Count = {upload.LineList.Count}, data={jsonString}");

                var uploadUrl = "https://lines.example/metadata/lines/v1/add_line";
                var getResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpHelper.Method.POST, uploadUrl, "application/json", jsonString);
                if (!string.IsNullOrEmpty(getResult))
                {
                    JObject jsonResult = JObject.Parse(getResult);
                    var status_code = jsonResult["status_code"];
                    if ((int)status_code == 0)
                    {
                        LogHelper.Quote.LogWhenInnerUser("Upload New Lines Successed!");

                        var dataArrary = jsonResult["data"].Value<JArray>();
                        Dictionary<Int64, string> dic = new Dictionary<long, string>();
                        foreach (var item in dataArrary)
                        {
                            dic.Add((Int64)item["line_id"], item["version"].ToString());
                        }
                        return dic;
                    }
                    else
                    {
                        LogHelper.Quote.LogError($"Upload New Lines to cloud error，code={status_code}");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("Upload drawline to cloud error:" + ex.ToString());
            }
            return new Dictionary<Int64, string>();
        }

        /// <summary>
        /// 上传修改的画线
        /// </summary>
        /// <param name="lines"></param>
        /// <returns></returns>
        private async Task<Dictionary<Int64, string>> UploadModifiedLinesToCloudAsync(ModifiedLinesRequest lines)
        {
            // Same flow as adding lines but with PUT. ToDictionary throws on a repeated line_id,
            // which is caught and logged, and an empty map is returned.
            if (lines.LineList.Count > 0)
            {
                try
                {
                    lines.DeviceID = _deviceID;
                    var jsonString = JsonHelper.SerializeObjectByModel(lines);
                    LogHelper.Quote.LogWhenInnerUser("Upload modified drawline data =" + jsonString + "!");

                    var uploadUrl = "https://lines.example/metadata/lines/v1/update_line";
                    var getResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpHelper.Method.PUT, uploadUrl, "application/json", jsonString);
                    if (!string.IsNullOrEmpty(getResult))
                    {
                        JObject jsonResult = JObject.Parse(getResult);
                        var status_code = (int)jsonResult["status_code"];
                        if (status_code == 0)
                        {
                            LogHelper.Quote.LogWhenInnerUser("Upload modified drawline Successed! data = " + getResult);
                            return jsonResult["data"].Value<JArray>().ToDictionary(x => (Int64)x["line_id"], x => x["version"].ToString());
                        }
                        else
                        {
                            LogHelper.Quote.LogError($"update cloud drawline error，code={status_code}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError("update cloud drawline error:" + ex.ToString());
                }
            }
            return new Dictionary<Int64, string>();
        }


        /// <summary>
        /// 上传删除的画线
        /// </summary>
        /// <param name="deleteLines"></param>
        private async Task UploadDeleteLinesAsync(DeletelinesReuqest deleteLines, string securityKey, string securityCrossKey,bool largeData,bool lastBatch)
        {
            
            // ConfigureAwait(false) lets the continuations run off the UI context. After a
            // successful request, small deletions first update the cached metadata in place, and
            // if any entry or ID is missing the metadata is downloaded again. The last batch
            // always downloads it again.
            if (await UploadDeleteLinesRequest(deleteLines).ConfigureAwait(false))
            {
                //删除成功
                if (!largeData && !DeleteDrawlineMetaData(deleteLines.Market, deleteLines.Code, deleteLines))
                {
                    await DownloadDrawLineMetaData(deleteLines.Market, deleteLines.Code).ConfigureAwait(false);
                }
                //最后一批上传成功时更新元数据
                if (lastBatch)
                {
                    await DownloadDrawLineMetaData(deleteLines.Market, deleteLines.Code).ConfigureAwait(false);
                }
            }

            //图表线程处理不会等待所有异步操作完成，所以最好在异步操作完成后重置状态
            if (lastBatch)
            {
                // The flags are cleared on the last batch whether or not the request succeeded, so
                // later loads and saves for the chart sync again.
                if (!string.IsNullOrEmpty(securityKey))
                {
                    UploadingStateDic[securityKey] = false;
                    UploadingStateDic[securityCrossKey] = false;
                }
            }
        }

        private async Task<bool> UploadDeleteLinesRequest(DeletelinesReuqest deleteDrawline)
        {
            try
            {
                // An empty list counts as success. The result is the service's boolean "data"
                // field when status_code is 0, and false otherwise.
                if (deleteDrawline.Lines.Count == 0)
                    return true;
                deleteDrawline.DeviceID = _deviceID;
                var jsonString = JsonHelper.SerializeObjectByModel(deleteDrawline);
                foreach (var line in deleteDrawline.Lines)
                {
                    LogHelper.Quote.LogWhenInnerUser($"Upload Delete Drawlines, Period = {line.Period}, Page = {line.Page},Count = {line.IDs.Count}!");
                }
                var deleteUrl = "https://lines.example/metadata/lines/v1/delete_line";
                var getResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpHelper.Method.DELETE, deleteUrl, "application/json", jsonString).ConfigureAwait(false);
                if (!string.IsNullOrEmpty(getResult))
                {
                    JObject jsonResult = JObject.Parse(getResult);
                    var status_code = (int)jsonResult["status_code"];
                    if (status_code == 0)
                    {
                        LogHelper.Quote.LogWhenInnerUser("Upload Delete Drawlines Successed!");
                        return (bool)jsonResult["data"];
                    }
                    else
                    {
                        LogHelper.Quote.LogError($"delete cloud drawline error，code={status_code}");
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("delete cloud drawline error:" + ex.ToString());
                return false;
            }
        }
        #endregion

        #region 元数据相关
        /// <summary>
        /// Stores the list for "market_code" on code 0 and null on code 10001. Whatever happens,
        /// the key ends up present, so CheckDrawLineMetaData will not fetch it again. The timer and
        /// delete paths call this method directly and overwrite the entry.
        /// </summary>
        private async Task DownloadDrawLineMetaData(string market, string code)
        {
            string key = market + "_" + code;
            try
            {
                
                LogHelper.Quote.LogWhenInnerUser($"Get drawline cloud meta data, market={market}, code = {code}!");

                string getMetaUrl = $"https://lines.example/metadata/lines/v1/metadata_horizontal?market={market}&hq_code={code}&source=1";

                var getResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpHelper.Method.GET, getMetaUrl, "application/x-www-form-urlencoded").ConfigureAwait(false);
                if (!string.IsNullOrEmpty(getResult))
                {
                    var response = JsonHelper.DeserializeObjectByString<CloudMetaDataResponse>(getResult);

                    if (response != null)
                    {
                        if (response.Code == 0)
                        {
                            _allLinesMateDataDic[key] = response.Data;
                            LogHelper.Quote.LogWhenInnerUser("Get drawline cloud meta data success!");
                        }
                        else if (response.Code == 10001)
                        {
                            //证券不存在 解决请求多个错误
                            _allLinesMateDataDic[key] = null;
                        }
                        else
                        {
                            LogHelper.Quote.LogError($"Get drawline cloud meta data error! Code = {response.Code}");
                        }
                    }
                }
                if (!_allLinesMateDataDic.ContainsKey(key))
                {
                    _allLinesMateDataDic[key] = null;
                }
            }
            catch (Exception ex)
            {
                if (!_allLinesMateDataDic.ContainsKey(key))
                {
                    _allLinesMateDataDic[key] = null;
                }
                LogHelper.Quote.LogError("Get drawline cloud meta error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Updates versions in place for the IDs found. A missing key or a null list is ignored.
        /// </summary>
        private void UpdateDrawlineMetaData(string market, string code, Dictionary<Int64, string> lineVerisonDic)
        {
            string key = market + "_" + code;
            if (_allLinesMateDataDic.ContainsKey(key) && _allLinesMateDataDic[key] != null)
            {
                foreach (var linesMeta in _allLinesMateDataDic[key])
                {
                    foreach (var meta in linesMeta.LineList)
                    {
                        if (lineVerisonDic.ContainsKey(meta.ID))
                        {
                            meta.Version = lineVerisonDic[meta.ID];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each uploaded line the server returned: clear its NotUploadLines flag, record its
        /// version (TryAdd keeps an existing one), and add it to the cross or period list. Lines
        /// the server did not return get CloudID -1, so the next synced save numbers them again and
        /// uploads them.
        /// </summary>
        private void InsertNewLineInToMetaData(string market, string code, string period, string page, Dictionary<GraphicsBase,string> uploadLines, Dictionary<Int64, string> lineVerisonDic)
        {
            string key = market + "_" + code;
            
            List<MetaDataLineModel> metaLineList = new List<MetaDataLineModel>();
            List<MetaDataLineModel> crossMetaLineList = new List<MetaDataLineModel>();
            foreach (var item in uploadLines)
            {
                var metaLine = new MetaDataLineModel();
                if (lineVerisonDic.ContainsKey(item.Key.CloudID))
                {
                    metaLine.ID = item.Key.CloudID;
                    Int64 version;
                    if (Int64.TryParse(lineVerisonDic[item.Key.CloudID], out version))
                    {
                        SaveIniFile(NOTUPLOADLINES, item.Key.CloudID.ToString(), null, NotUploadLinesFile);
                        _versionDic.TryAdd(item.Key.CloudID, version);
                        SaveIniFile(VERSION, item.Key.CloudID.ToString(), version.ToString(), VersionFile);
                        metaLine.Version = lineVerisonDic[item.Key.CloudID];

                        if (item.Key.IsCrossPeriodLine)
                        {
                            crossMetaLineList.Add(metaLine);
                        }
                        else
                        {
                            metaLineList.Add(metaLine);
                        }
                    }
                }
                else
                {
                    item.Key.CloudID = -1;
                }
            }
            // When the key exists, AddMetaData merges the lists, replacing a null list if needed.
            // Otherwise the period entry is created with TryAdd. The cross entry is created with
            // TryAdd, or merged if the key already exists, including when the period entry was
            // added just above.
            if (_allLinesMateDataDic.ContainsKey(key))
            {
                AddMetaData(key, period, page, metaLineList);
                AddMetaData(key, CROSSPERIOD, page, crossMetaLineList);
            }
            else
            {
                if (metaLineList.Count > 0)
                {
                    var metaData = new MetaDataResponseData();
                    metaData.Period = period;
                    metaData.Page = page;
                    metaData.LineList = new List<MetaDataLineModel>();
                    metaData.LineList.AddRange(metaLineList);
                    _allLinesMateDataDic.TryAdd(key, new List<MetaDataResponseData> { metaData });
                }
                if(crossMetaLineList.Count > 0)
                {
                    var metaData = new MetaDataResponseData();
                    metaData.Period = CROSSPERIOD;
                    metaData.Page = page;
                    metaData.LineList = new List<MetaDataLineModel>();
                    metaData.LineList.AddRange(crossMetaLineList);
                    if (!_allLinesMateDataDic.TryAdd(key, new List<MetaDataResponseData> { metaData }))
                        AddMetaData(key, CROSSPERIOD, page, crossMetaLineList);
                }
            }
        }

        /// <summary>
        /// Returns true only when every entry and ID was found. On the first miss it returns false
        /// with earlier removals already applied, and the caller then downloads the metadata again.
        /// Entries left empty are removed; a missing key or null list returns false.
        /// </summary>
        private bool DeleteDrawlineMetaData(string market, string code, DeletelinesReuqest deleteLines)
        {
            string key = market + "_" + code;
            if (_allLinesMateDataDic.ContainsKey(key))
            {
                if (_allLinesMateDataDic[key] != null)
                {
                    var allMetaData = _allLinesMateDataDic[key];
                    foreach (var line in deleteLines.Lines)
                    {
                        var oneMeta = allMetaData.Find(x => x.Page == line.Page && x.Period == line.Period);
                        if (oneMeta != null)
                        {
                            foreach (var id in line.IDs)
                            {
                                var oneLine = oneMeta.LineList.Find(x => x.ID == id);
                                if (oneLine != null)
                                {
                                    oneMeta.LineList.Remove(oneLine);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            if (oneMeta.LineList.Count == 0)
                            {
                                allMetaData.Remove(oneMeta);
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
        /// An empty list does nothing. Lines are appended to the matching period and page entry, or
        /// a new entry is added; a null list is replaced by a new list. Duplicate IDs are not
        /// checked.
        /// </summary>
        private void AddMetaData(string key, string period, string page, List<MetaDataLineModel> metaLineList)
        {
            if (metaLineList.Count > 0)
            {
                if (_allLinesMateDataDic[key] != null)
                {
                    var metaData = _allLinesMateDataDic[key].Find(x => x.Period == period && x.Page == page);
                    if (metaData != null)
                    {
                        metaData.LineList.AddRange(metaLineList);
                    }
                    else
                    {
                        metaData = new MetaDataResponseData();
                        metaData.Page = page;
                        metaData.Period = period;
                        metaData.LineList = new List<MetaDataLineModel>();
                        metaData.LineList.AddRange(metaLineList);
                        _allLinesMateDataDic[key].Add(metaData);
                    }
                }
                else
                {
                    _allLinesMateDataDic[key] = new List<MetaDataResponseData>();
                    var metaData = new MetaDataResponseData();
                    metaData.Page = page;
                    metaData.Period = period;
                    metaData.LineList = new List<MetaDataLineModel>();
                    metaData.LineList.AddRange(metaLineList);
                    _allLinesMateDataDic[key].Add(metaData);
                }
            }
        }
        #endregion

        #region GraphicsBase相关的逻辑
        /// <summary>
        /// Binds the line to the chart and converts its saved times into chart points. On a candle
        /// chart with no candle times, the conversion is skipped and CanDraw is set to false.
        /// </summary>
        private GraphicsBase GetGraphicsFromXml(DrawLineChartFunction func, XmlNode drawlineNode, List<DateTime> allDateTimes, double firstPtX, DateTime firstTime, int firstInAllDataIndex)
        {
            GraphicsBase graphicsItem = CreateGraphicsFromXml(drawlineNode);
            if (graphicsItem != null)
            {
                graphicsItem.ChartFunction = func;
                if (func.IsCandle())
                {
                    if (allDateTimes.Count > 0)
                    {
                        graphicsItem.XmlPointToKeyPoint(allDateTimes, firstPtX, firstTime, firstInAllDataIndex);
                    }
                    else
                    {
                        graphicsItem.CanDraw = false;
                    }
                }
                else
                {
                    graphicsItem.XmlPointToKeyPoint(allDateTimes, firstPtX, firstTime, firstInAllDataIndex);
                }
            }
            return graphicsItem;
        }

        /// <summary>
        /// Type 102 becomes 70, type 70 with the literal LineName compared below becomes 18, and
        /// 104 becomes 87. An unknown type gives null. Any exception, such as a missing LineType
        /// attribute, is logged and returns null.
        /// </summary>
        private GraphicsBase CreateGraphicsFromXml(XmlNode lineNode)
        {
            try
            {
                XmlAttributeCollection lineAttribute = lineNode.Attributes;
                GraphicsBase item = null;
                int drawlinetype;
                if (Int32.TryParse(lineAttribute.GetNamedItem(DrawlineConfigNames.LineType).Value, out drawlinetype))
                {
                    if (drawlinetype == 102)
                    {
                        drawlinetype = 70;
                    }
                    if (drawlinetype == 70)
                    {
                        //2018.06.20之前的方式保存了70调界面中的椭圆
                        XmlNode graphicName = lineAttribute.GetNamedItem(DrawlineConfigNames.LineName);
                        if (graphicName.Name == DrawlineConfigNames.LineName && graphicName.Value == "椭圆")
                        {
                            drawlinetype = 18;
                        }
                    }
                    if (drawlinetype == 104)
                    {
                        drawlinetype = 87;
                    }
                    item = HelperFunctions.CreateGraphicsById(drawlinetype);
                }

                if (item == null)
                    return null;
                bool backgroundVisible = true;
                bool extendLine = false;
                // Attributes are read in document order. Known attributes set properties and the
                // rest go to ExtraProperty. LineType, LineName and IsVisible are skipped;
                // visibility comes from DrawlineManager.IsVisibleState.
                foreach (var itemAttribute in lineAttribute)
                {
                    XmlNode childNode = itemAttribute as XmlNode;
                    string key = childNode.Name;
                    if (key == DrawlineConfigNames.CloudId)
                    {
                        Int64 cloudId;
                        if (Int64.TryParse(childNode.Value, out cloudId))
                        {
                            item.CloudID = cloudId;
                        }
                    }
                    else if (key == DrawlineConfigNames.LineType || key == DrawlineConfigNames.LineName || key == DrawlineConfigNames.IsVisible)
                    {
                        continue;
                    }
                    else if (key == DrawlineConfigNames.LineThickness)
                    {
                        double lineThickness;
                        if (double.TryParse(childNode.Value, out lineThickness))
                        {
                            // The value is clamped to the range 1 to 4, then truncated: 0.5
                            // becomes 1, 2.7 becomes 2, and 6 becomes 4.
                            if (lineThickness < 1)
                            {
                                lineThickness = 1;
                            }
                            else if (lineThickness > 4)
                            {
                                lineThickness = 4;
                            }
                            item.LineThickness = (int)lineThickness;
                        }
                    }
                    else if (key == "Color")//老版本的颜色通过Color存储，新版本通过不同的key存储，兼容
                    {
                        int objectColor;
                        if (int.TryParse(childNode.Value, out objectColor))
                        {
                            item.ObjectColor = HelperFunctions.IntToColor(objectColor);
                        }
                    }
                    else if (key == DrawlineConfigNames.TextFontFamilyName && item is GraphicsTextBase)
                    {
                        item.TextFontFamilyName = childNode.Value;
                    }
                    else if (key == DrawlineConfigNames.IsCrossPeriodLine)
                    {
                        if (childNode.Value.ToLower() == "1")
                        {
                            item.IsCrossPeriodLine = true;
                        }
                        else
                        {
                            item.IsCrossPeriodLine = false;
                        }
                    }
                    else if (key == DrawlineConfigNames.PeriodID)
                    {
                        item.PeriodID = childNode.Value;
                    }
                    else if (key == DrawlineConfigNames.TextFontBrushKey && item is GraphicsTextBase)
                    {
                        item.TextFontBrushKey = childNode.Value;
                    }
                    else if (key == DrawlineConfigNames.TextContent && item is GraphicsTextBase)
                    {
                        item.TextContent = childNode.Value;
                    }
                    else if (key == DrawlineConfigNames.TextBold && item is GraphicsTextBase)
                    {
                        if (childNode.Value.ToLower() == "1")
                        {
                            item.TextBold = true;
                        }
                        else
                        {
                            item.TextBold = false;
                        }
                    }
                    else if (key == DrawlineConfigNames.TextUnderline && item is GraphicsTextBase)
                    {
                        if (childNode.Value.ToLower() == "1")
                        {
                            item.TextUnderline = true;
                        }
                        else
                        {
                            item.TextUnderline = false;
                        }
                    }
                    else if (key == DrawlineConfigNames.TextFontSize && item is GraphicsTextBase)
                    {
                        double textFontSize;
                        if (double.TryParse(childNode.Value, out textFontSize))
                        {
                            item.TextFontSize = textFontSize;
                        }
                        else
                        {
                            item.TextFontSize = 14;
                        }
                    }
                    else if (key == DrawlineConfigNames.TextBorderVisible && item is GraphicsTextBase)
                    {
                        if (childNode.Value.ToLower() == "1")
                        {
                            item.BorderVisible = true;
                        }
                        else
                        {
                            item.BorderVisible = false;
                        }
                    }
                    else if (key == DrawlineConfigNames.TextMaxLength)
                    {
                        int textMaxLength;
                        if (int.TryParse(childNode.Value, out textMaxLength))
                        {
                            // Zero, negative and unparsable values all become -1.
                            if (textMaxLength <= 0)
                            {
                                textMaxLength = -1;
                            }
                            item.TextMaxLength = textMaxLength;
                        }
                        else
                        {
                            item.TextMaxLength = -1;
                        }
                    }
                    else if (key == DrawlineConfigNames.IsLocked)
                    {
                        if (childNode.Value.ToLower() == "1")
                        {
                            item.Locked = true;
                        }
                        else
                        {
                            item.Locked = false;
                        }
                    }
                    else if (key == DrawlineConfigNames.LineBrushKey)
                    {
                        item.LineBrushKey = childNode.Value;
                    }
                    else if (key == DrawlineConfigNames.BackgroundBrushKey)
                    {
                        //当key的值为空时设置模式为背景不显示
                        if (string.IsNullOrEmpty(childNode.Value))
                        {
                            // An empty brush key hides the background, and the local flag stops a
                            // later BackgroundVisible "1" from showing it again. If
                            // BackgroundVisible came first, this line still hides it, so either
                            // attribute order ends with the background hidden.
                            item.BackgroundVisible = false;
                            backgroundVisible = false;
                        }
                        else
                        {
                            item.BackgroundBrushKey = childNode.Value;
                        }
                    }
                    else if (key == DrawlineConfigNames.LineOpacity)
                    {
                        double lineOpacity;
                        if (double.TryParse(childNode.Value, out lineOpacity))
                        {
                            item.LineOpacity = lineOpacity;
                        }
                        else
                        {
                            item.LineOpacity = 1;
                        }
                    }
                    else if (key == DrawlineConfigNames.BackgroundVisible)
                    {
                        if (childNode.Value.ToLower() == "0" || !backgroundVisible)
                        {
                            item.BackgroundVisible = false;
                        }
                        else
                        {
                            item.BackgroundVisible = true;
                        }
                    }
                    else if (key == DrawlineConfigNames.BackgroundOpacity)
                    {
                        double backgroundOpacity;
                        if (double.TryParse(childNode.Value, out backgroundOpacity))
                        {
                            item.BackgroundOpacity = backgroundOpacity;
                        }
                        else
                        {
                            item.BackgroundOpacity = 1;
                        }
                    }
                    else if (key == DrawlineConfigNames.DashLineType)
                    {
                        int dashLineType;
                        if (int.TryParse(childNode.Value, out dashLineType))
                        {
                            item.DashLineType = dashLineType;
                        }
                        else
                        {
                            item.DashLineType = 0;
                        }
                    }
                    else if (key == DrawlineConfigNames.IsShowTextMark)
                    {
                        if (childNode.Value.ToLower() == "1")
                        {
                            item.IsShowTextMark = true;
                        }
                        else
                        {
                            item.IsShowTextMark = false;
                        }
                    }
                    else if (key == DrawlineConfigNames.ExtendLine)
                    {
                        extendLine = true;
                        int extendLineInt;
                        if (int.TryParse(childNode.Value, out extendLineInt))
                        {
                            item.ExtendLine = extendLineInt;
                        }
                        else
                        {
                            item.ExtendLine = 0;
                        }
                    }
                    else if (key == DrawlineConfigNames.GraffitiPath)//涂鸦画线添加
                    {
                        (item as GraphicsGraffitiLine).GraffitiPath = Geometry.Parse(childNode.Value).GetFlattenedPathGeometry();
                    }
                    else if (key == DrawlineConfigNames.OriginXUnitWidth)
                    {
                        // For graffiti lines, an unparsable unit width or height discards the
                        // whole line by returning null.
                        GraphicsGraffitiLine temp = item as GraphicsGraffitiLine;
                        double originXUnitWidth;
                        if (double.TryParse(childNode.Value, out originXUnitWidth))
                        {
                            temp.OriginXUnitWidth = originXUnitWidth;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else if (key == DrawlineConfigNames.OriginYUnitHeight)
                    {
                        GraphicsGraffitiLine temp = item as GraphicsGraffitiLine;
                        double originYUnitHeight;
                        if (double.TryParse(childNode.Value, out originYUnitHeight))
                        {
                            temp.OriginYUnitHeight = originYUnitHeight;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else if (key == DrawlineConfigNames.InitOverTurnState)
                    {
                        GraphicsGraffitiLine temp = item as GraphicsGraffitiLine;
                        if (childNode.Value.ToLower() == "1")
                        {
                            temp.InitOverTurnState = true;
                        }
                        else
                        {
                            temp.InitOverTurnState = false;
                        }
                    }
                    else
                    {
                        item.ExtraProperty[key] = childNode.Value;
                    }
                }
                // A line whose XML has no ExtendLine attribute gets 0.
                if (!extendLine)
                {
                    item.ExtendLine = 0;
                }

                item.IsVisible = DrawlineManager.GetInstance().IsVisibleState;

                XmlNodeList lineChildNodeList = lineNode.ChildNodes;
                // Every config is unchecked first, and only the DynamicLineConfig children found
                // below check them again.
                item.LineConfigs.ForEach(x => x.IsChecked = false);
                foreach (var childNode in lineChildNodeList)
                {
                    XmlNode childXmlNode = (XmlNode)childNode;
                    string childTagName = childXmlNode.Name;
                    if (childTagName == DrawlineConfigNames.BasePoint)
                    {
                        XmlAttributeCollection childAttribute = childXmlNode.Attributes;
                        var basePoint = new KeyPointData();
                        foreach (var itemAttribute in childAttribute)
                        {
                            XmlNode childNode2 = itemAttribute as XmlNode;
                            string key = childNode2.Name;
                            string value = childNode2.Value;
                            if (key == DrawlineConfigNames.XTime)
                            {
                                basePoint.RealTime = TryParseExactDateTime(value);
                            }
                            else if (key == DrawlineConfigNames.YData)
                            {
                                double price;
                                if (double.TryParse(value, out price))
                                {
                                    basePoint.Price = price;
                                }
                            }
                            else if (key == DrawlineConfigNames.OpenPrice)
                            {
                                double openPrice;
                                if (double.TryParse(value, out openPrice))
                                {
                                    basePoint.OpenPrice = openPrice;
                                }
                            }
                            else if (key == DrawlineConfigNames.FuQuanState)
                            {
                                basePoint.FuquanState = value;
                            }
                            else
                            {
                                basePoint.ExtraProperty[key] = value;
                            }
                        }
                        item.XmlBasePoint = basePoint;
                    }
                    else if (childTagName == DrawlineConfigNames.KeyPoint)
                    {
                        // A KeyPoint marked IsBasePoint "1" becomes the base point. All other key
                        // points are appended to XmlPointData in document order.
                        bool isBasePoint = false;
                        XmlAttributeCollection keyPointAttribute = childXmlNode.Attributes;
                        var keyPoint = new KeyPointData();
                        foreach (var itemAttribute in keyPointAttribute)
                        {
                            XmlNode PointAttribute = itemAttribute as XmlNode;
                            string key = PointAttribute.Name;
                            string value = PointAttribute.Value;
                            if (key == DrawlineConfigNames.IsBasePoint)
                            {
                                if (value.ToLower() == "1")
                                {
                                    isBasePoint = true;
                                }
                                else
                                {
                                    isBasePoint = false;
                                }
                            }
                            else if (key == DrawlineConfigNames.Distance)
                            {
                                int distance;
                                if (int.TryParse(value, out distance))
                                {
                                    keyPoint.Distance = distance;
                                }
                            }
                            else if (key == DrawlineConfigNames.XTime)
                            {
                                keyPoint.RealTime = TryParseExactDateTime(value);
                            }
                            else if (key == DrawlineConfigNames.YData)
                            {
                                double price;
                                if (double.TryParse(value, out price))
                                {
                                    keyPoint.Price = price;
                                }
                            }
                            else if (key == DrawlineConfigNames.OpenPrice)
                            {
                                double openPrice;
                                if (double.TryParse(value, out openPrice))
                                {
                                    keyPoint.OpenPrice = openPrice;
                                }
                            }
                            else if (key == DrawlineConfigNames.FuQuanState)
                            {
                                keyPoint.FuquanState = value;
                            }
                            else
                            {
                                keyPoint.ExtraProperty[key] = value;
                            }
                        }
                        if (isBasePoint)
                        {
                            item.XmlBasePoint = keyPoint;
                        }
                        else
                        {
                            item.XmlPointData.Add(keyPoint);
                        }
                    }
                    else if (childTagName == DrawlineConfigNames.DynamicLineConfig)
                    {
                        if (item is GraphicsMultiScaleLinesBase)
                        {
                            XmlAttributeCollection scaleLineAttribute = childXmlNode.Attributes;
                            SetMultiLineConfig(item, scaleLineAttribute);
                        }
                    }
                }
                return item;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("读取画线xml节点出错，" + ex.ToString());
                return null;
            }
        }

        private void SetMultiLineConfig(GraphicsBase graphicsMulti, XmlAttributeCollection scaleLineAttributes)
        {
            // Index is read first because it selects the config to fill; an index with no matching
            // config ends the method.
            if (scaleLineAttributes == null)
                return;
            //注：Index节点由于类情况而定，所以第一步但是读取，如果后期增加更多的特殊节点，请先读取特殊节点
            XmlNode index = scaleLineAttributes.GetNamedItem(DrawlineConfigNames.DynamicLineIndex);
            int tempIndex;
            if (index != null && Int32.TryParse(index.Value, out tempIndex))
            {
                LinePropertyConfig lineConfig = graphicsMulti.GetLineConfig(tempIndex);
                if (lineConfig == null)
                    return;
                bool nodeValueIsInvalid = false;
                foreach (var scaleLineAttributeItem in scaleLineAttributes)
                {
                    XmlNode scaleLineAttribute = scaleLineAttributeItem as XmlNode;
                    string key = scaleLineAttribute.Name;
                    string nodeValue = scaleLineAttribute.Value;
                    if (key == DrawlineConfigNames.DynamicLineScale)
                    {
                        double scale;
                        if (double.TryParse(nodeValue, out scale))
                        {
                            lineConfig.Scale = scale;
                        }
                    }
                    else if (key == DrawlineConfigNames.DynamicLineIndex)
                    {
                        //若为index，则已设置，不需要再次设置
                        continue;
                    }
                    else if (key == DrawlineConfigNames.DynamicLineIsChecked)
                    {
                        if (nodeValue.ToLower() == "1")
                        {
                            lineConfig.IsChecked = true;
                        }
                        else
                        {
                            lineConfig.IsChecked = false;
                        }
                    }
                    else if (key == DrawlineConfigNames.DynamicLineBackgroundBrushKey)
                    {
                        // Opacity depends on attribute order. A non-empty brush key sets the flag
                        // so that a following opacity is applied; an opacity read before any brush
                        // key, or after an empty one, gives 0. SetDrawlineNodeValue writes the
                        // brush key before the opacity.
                        if (string.IsNullOrEmpty(nodeValue))
                        {
                            lineConfig.Opacity = 0;
                        }
                        else
                        {
                            nodeValueIsInvalid = true;
                            lineConfig.Brushkey = nodeValue;
                        }
                    }
                    else if (key == DrawlineConfigNames.DynamicLineBackgroundOpacity)
                    {
                        if (nodeValueIsInvalid)
                        {
                            double backgroundOpacity;
                            if (double.TryParse(nodeValue, out backgroundOpacity))
                            {
                                lineConfig.Opacity = backgroundOpacity;
                            }
                        }
                        else
                        {
                            lineConfig.Opacity = 0;
                        }
                    }
                    else
                    {
                        lineConfig.ExtraProperty[key] = nodeValue;
                    }
                }
            }
        }

        /// <summary>
        /// Reads "yyyyMMdd", "yyyyMMddHHmm" and "yyyyMMddHHmmss". Length 8 gives midnight, length
        /// 12 gives seconds 0, and length 14 or more uses the first 14 characters. Lengths 9 to 11
        /// and 13 fail in Substring and return default(DateTime), as do shorter strings and invalid
        /// digits.
        /// </summary>
        private DateTime TryParseExactDateTime(string time)
        {
            try
            {
                if (time.Length == 8)
                {
                    string year = time.Substring(0, 4);
                    string month = time.Substring(4, 2);
                    string day = time.Substring(6, 2);
                    return new DateTime(Convert.ToInt16(year), Convert.ToInt16(month), Convert.ToInt16(day));
                }
                else if (time.Length > 8 && time.Length < 13)
                {
                    string year = time.Substring(0, 4);
                    string month = time.Substring(4, 2);
                    string day = time.Substring(6, 2);
                    string hour = time.Substring(8, 2);
                    string minute = time.Substring(10, 2);
                    return new DateTime(Convert.ToInt16(year), Convert.ToInt16(month), Convert.ToInt16(day), Convert.ToInt16(hour), Convert.ToInt16(minute), 0);
                }
                else if (time.Length > 12)
                {
                    string year = time.Substring(0, 4);
                    string month = time.Substring(4, 2);
                    string day = time.Substring(6, 2);
                    string hour = time.Substring(8, 2);
                    string minute = time.Substring(10, 2);
                    string second = time.Substring(12, 2);
                    return new DateTime(Convert.ToInt16(year), Convert.ToInt16(month), Convert.ToInt16(day), Convert.ToInt16(hour), Convert.ToInt16(minute), Convert.ToInt16(second));
                }
                else
                {
                    return default(DateTime);
                }
            }
            catch
            {
                return default(DateTime);
            }
        }
        #endregion

        /// <summary>
        /// Builds a fresh document and overwrites fileName. Only lines whose IsCrossPeriodLine
        /// matches the flag are written. Lines with no XmlPointData are skipped and disappear from
        /// the file.
        /// </summary>
        private void SaveGraphicsToXmlFile(List<GraphicsBase> graphicsList, string fileName, bool isCrossPeriodLine,
            bool updateKeyPoint, Dictionary<GraphicsBase, string> newLines, Dictionary<GraphicsBase, string> modifiedLines, bool enableCloudSync)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", ""));

            XmlElement rootNode = xmlDoc.CreateElement(_drawlineDataRoot);
            xmlDoc.AppendChild(rootNode);

            foreach (GraphicsBase graphic in graphicsList)
            {
                if (graphic != null)
                {
                    if (isCrossPeriodLine && !graphic.IsCrossPeriodLine)
                        continue;
                    else if (!isCrossPeriodLine && graphic.IsCrossPeriodLine)
                        continue;

                    // For non-cross lines with updateKeyPoint true, chart points are converted
                    // back to XML points first, so the saved times follow the current drawing.
                    if (!graphic.IsCrossPeriodLine && updateKeyPoint)
                        graphic.KeyPointToXmlPoint();

                    if (graphic.XmlPointData.Count != 0)
                    {
                        XmlElement graphicElement = xmlDoc.CreateElement(DrawlineConfigNames.DrawLine);
                        rootNode.AppendChild(graphicElement);

                        //获取统一修改画线的xml节点
                        bool hasNewLine = false;
                        //画线类型和当前跨周期或不跨周期的类别需匹配
                        if (isCrossPeriodLine && graphic.IsCrossPeriodLine)
                        {
                            hasNewLine = SetDrawlineNodeValue(xmlDoc, graphicElement, graphic, enableCloudSync);
                        }
                        if (!isCrossPeriodLine && !graphic.IsCrossPeriodLine)
                        {
                            hasNewLine = SetDrawlineNodeValue(xmlDoc, graphicElement, graphic, enableCloudSync);
                        }
                        //上传新画线
                        if (hasNewLine && newLines != null)
                        {
                            newLines[graphic] = graphicElement.OuterXml;
                        }
                        else
                        {
                            if (graphic.Modified)
                            {
                                //添加修改的画线到缓存中
                                if (enableCloudSync && modifiedLines != null)
                                {
                                    modifiedLines[graphic] = graphicElement.OuterXml;
                                }
                                graphic.Modified = false;

                            }
                        }
                    }
                }
            }
            xmlDoc.Save(fileName);
        }
        #endregion
    }
}

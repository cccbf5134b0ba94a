/*
 * Keeps a chart's drawn lines in step between local per-security storage and a cloud service.
 * Loading (LoadGraphicsFromFile) reads the old-format, period and cross-period line data and
 * compares each line's cloud ID with cached server metadata. From that it queues uploads of new
 * lines or downloads of newer versions. Saving (SaveDataToXml) rewrites storage and uploads new
 * lines at once, while modified lines and large deletes wait behind a 500 ms debounce timer.
 * Server pushes arrive through AcceptServerPushData and remove or re-download lines on visible
 * charts. Shared state lives in one singleton: metadata cache, line versions, a pool of
 * pre-fetched cloud IDs and per-chart uploading flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Timers;
using System.Text.Json.Nodes;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using Flight.Base;
using Jalsavan.Sdk;
using Weldalio.DataVisualization.Component.DrawLineTool;
using Weldalio.DrawLineTool.Graphics;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.UIControl;
using Weldalio.DrawLineTool.Util;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Util;

namespace Weldalio.DrawLineTool
{
    /// <summary>
    /// Single shared instance obtained through GetInstance, since the constructor is private. Many
    /// methods catch and log exceptions instead of throwing, so a failure shows up in the logs and
    /// leaves state unchanged.
    /// </summary>
    public class DrawlineCloudStorageManager
    {

        /// <summary>
        /// Period value written for every line whose IsCrossPeriodLine is true. It is also the
        /// value matched against push data and metadata to find those lines, whatever the chart's
        /// own period is.
        /// </summary>
        public const string CROSSPERIOD = "69632";
        /// <summary>
        /// Added to every ID pool refill request (see DownloadNewLineIDs). It is also used as the
        /// pause in milliseconds between download slices in DownloadCloudDrawlineAsync.
        /// </summary>
        public const int IDBATCHSIZE = 100;
        /// <summary>
        /// Debounce interval in milliseconds. Each enqueue stops and restarts the timer, so queued
        /// uploads, metadata fetches and deletes run 500 ms after the last enqueue.
        /// </summary>
        public const int TIMEINTERVAL = 500;
        /// <summary>
        /// Pause in milliseconds before each queued delete request and before each batch of a split
        /// new-line upload, spacing requests to the server.
        /// </summary>
        private const int REQUESTDELAYTIME = 300;
        /// <summary>
        /// Attribute text that marks a line without a cloud ID inside its XML.
        /// UploadNewlinesRequestAsync replaces it with the assigned ID before sending.
        /// </summary>
        private static readonly string oldIDStr = "ID=\"-1\"";
        private const string NOTUPLOADLINES = "NotUploadLines";

        /// <summary>
        /// Base file name of the per-security cross-period line file; GetFilePath appends the
        /// indicator key and the .xml extension.
        /// </summary>
        private string CROSSFILENAME = "crossperiod";

        /// <summary>
        /// Lazily created singleton, see GetInstance.
        /// </summary>
        private static DrawlineCloudStorageManager _cloudStorageManager = null;

        /// <summary>
        /// Guards singleton creation and also serializes directory migration in RenameDirectory.
        /// </summary>
        private static readonly object _objLock = new object();

        /// <summary>
        /// Serializes all first-time metadata fetches in CheckDrawLineMetaData, across every
        /// security key rather than per key.
        /// </summary>
        private static readonly AsyncLock _threadAsyncLock = new AsyncLock();

        /// <summary>
        /// Raises DelayUploadTimer_Elapsed on a thread-pool thread. It is created stopped and is
        /// only started when work is queued.
        /// </summary>
        private System.Timers.Timer _delayUploadTimer = null;

        /// <summary>
        /// Random per-instance identifier stamped on upload, modify and delete requests.
        /// AcceptServerPushData compares it with a push's From field and ignores pushes where they
        /// are equal.
        /// </summary>
        private readonly string _deviceID = string.Empty;

        /// <summary>
        /// Maps a cloud line ID to its last known server version. It is loaded from the version
        /// config at start and kept alongside it through SetVersion, SetVersions and RemoveVersion.
        /// </summary>
        private ConcurrentDictionary<long, long> _versionDic = new ConcurrentDictionary<long, long>();

        /// <summary>
        /// Cold Task&lt;Task&gt; objects for batched delete uploads. They are not started until
        /// DelayUploadTimer_Elapsed dequeues them, and it runs them one at a time in FIFO order.
        /// </summary>
        private ConcurrentQueue<Task> _deleteTasks = new ConcurrentQueue<Task>();

        /// <summary>
        /// Server metadata cache keyed by Market_Code. Each list holds one entry per period and
        /// page group with that group's line IDs and versions. A null value means the key was
        /// requested but no line list is held.
        /// </summary>
        private ConcurrentDictionary<string, List<MetaDataResponseData>> _allLinesMateDataDic = new ConcurrentDictionary<string, List<MetaDataResponseData>>();

        /// <summary>
        /// Maps Market_Code to whether the last metadata fetch finished with code 0 or 10001. It is
        /// a plain Dictionary, so every access locks on the dictionary itself.
        /// </summary>
        private Dictionary<string, bool> _allMateDataRequestDic = new Dictionary<string, bool>();

        /// <summary>
        /// Pool of pre-fetched cloud IDs handed to new lines. Every access locks on the stack
        /// itself, including SaveGraphicsToXmlFile where DrawLineCommon.SetDrawlineNodeValue
        /// receives it.
        /// </summary>
        private Stack<long> _newIDs = new Stack<long>();

        /// <summary>
        /// Pending modify requests, one per market and code at most, because UploadModifiedLines
        /// merges into an existing entry; drained by the timer.
        /// </summary>
        private ConcurrentBag<ModifiedLinesRequest> _toBeUploadModifyLines = new ConcurrentBag<ModifiedLinesRequest>();

        /// <summary>
        /// Market_Code keys whose metadata is re-fetched when the timer fires. AcceptServerPushData
        /// checks Contains before adding to limit repeats.
        /// </summary>
        private ConcurrentBag<string> _toBeDownloadMetaData = new ConcurrentBag<string>();

        private string _notUploadLinesFile;

        /// <summary>
        /// Returns the live cache itself. Changes made through it affect what LoadGraphicsFromFile
        /// compares against.
        /// </summary>
        public ConcurrentDictionary<string, List<MetaDataResponseData>> AllLinesMateDataDic
        {
            get
            {
                return _allLinesMateDataDic;
            }
        }

        /// <summary>
        /// Flags keyed by Market_Code_Period_Page and by Market_Code_CROSSPERIOD_IndicatorKey.
        /// While either flag for a chart is true, LoadGraphicsFromFile and SaveDataToXml turn cloud
        /// sync off, so they do not overlap an upload or batched delete still running.
        /// </summary>
        public ConcurrentDictionary<string, bool> UploadingStateDic = new ConcurrentDictionary<string, bool>();

        public string NotUploadLinesFile
        {
            get
            {
                return _notUploadLinesFile;
            }
        }

        /// <summary>
        /// Starts the ID pool refill without awaiting it, so the constructor returns before any IDs
        /// arrive. For an empty pool the first request asks for (100 - 0 + 100) * 2 = 400 IDs. The
        /// timer is configured here but not started.
        /// </summary>
        private DrawlineCloudStorageManager()
        {
            DownloadNewLineIDs(IDBATCHSIZE);
            _deviceID = Guid.NewGuid().ToString();
            // Versions load on the thread pool. _versionDic is concurrent, so lookups made during
            // loading simply miss entries not yet read.
            Task.Run(() => { LoadDrawLineVersion(); });
            _delayUploadTimer = new System.Timers.Timer(TIMEINTERVAL);
            _delayUploadTimer.Elapsed += DelayUploadTimer_Elapsed;            
            // Server pushes reach AcceptServerPushData through this subscription; nothing in this
            // class unsubscribes.
            AppService.ConsoleEvent.DrawLinePushEvent += DrawLineShareHelper_DrawLineCloudDataPushEvent;
        }

        private void DrawLineShareHelper_DrawLineCloudDataPushEvent(string drawlineData)
        {
            AcceptServerPushData(drawlineData);
        }

        /// <summary>
        /// Double-checked locking. The outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both saw null from creating two instances.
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
        /// Parses a pushed change and ignores it when it is null, marked OldSync, has no lines or
        /// came from this instance's own device ID. Otherwise it applies the change to open charts,
        /// schedules a metadata refresh for the security and flags matching charts. The acceptance
        /// time is taken first, so the reported handling time also covers parsing.
        /// </summary>
        public void AcceptServerPushData(string pushString)
        {
            DateTime acceptTime = DateTime.Now;
            DrawlinePushDataModel pushData = JsonHelper.DeserializeObjectByString<DrawlinePushDataModel>(pushString);
            if (pushData != null && !pushData.OldSync && pushData.Lines != null && pushData.Lines.Count > 0
                && pushData.From != _deviceID)
            {
                LogHelper.Quote.LogWhenInnerUser($"Accept drawline push，data = {pushString}");

                string securityKey = pushData.Market + "_" + pushData.Code;
                string changeID = pushData.ChangeID;

                // HandlePushData is async void, so this call returns at its first await. The
                // metadata refresh below may be scheduled while lines are still downloading.
                HandlePushData(pushData, changeID, acceptTime);
                // Stopping before enqueuing and starting afterwards restarts the 500 ms countdown,
                // so a burst of pushes leads to one flush.
                _delayUploadTimer.Stop();

                // Keys have the form Market_Code, which DelayUploadTimer_Elapsed splits back on
                // the underscore.
                if (!_toBeDownloadMetaData.Contains(securityKey))
                {
                    _toBeDownloadMetaData.Add(securityKey);
                }
                _delayUploadTimer.Start();

                // Every chart showing this security gets MetaDataChanged set, hidden ones
                // included. HandlePushData, by contrast, only touches charts whose canvas is
                // visible.
                foreach (DrawLineChartFunction func in DrawlineManager.GetInstance().DrawLineChartFunctions)
                {              
                    Security security = func.CurrentSecurity;
                    if (!Security.IsNullOrBad(security) && security.Market.ToString() == pushData.Market &&
                        security.Code.ToString() == pushData.Code)
                    {
                        func.MetaDataChanged = true;                        
                    }
                }
            }
        }

        /// <summary>
        /// Drains the three work queues in a fixed order, each item awaited one at a time: pending
        /// modify uploads first, then metadata downloads, then delete batches. The timer is stopped
        /// at entry so it does not fire again while awaits are pending; a later enqueue has to
        /// start it. Exceptions are caught here because nothing awaits this async void handler.
        /// </summary>
        private async void DelayUploadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _delayUploadTimer.Stop();
                while (true)
                {
                    // ConcurrentBag.TryTake returns items in no guaranteed order, so modify
                    // batches for different securities may go out in any order.
                    if (!_toBeUploadModifyLines.TryTake(out ModifiedLinesRequest lines))
                    {
                        break;
                    }

                    await UploadModifiedLinesAsync(lines);
                }

                while (true)
                {
                    if (!_toBeDownloadMetaData.TryTake(out string key))
                    {
                        break;
                    }
                    // A key whose market or code itself contains an underscore splits into more
                    // than two parts and is skipped.
                    string[] strings = key.Split('_');
                    if (strings.Length == 2)
                    {
                        await DownloadDrawLineMetaData(strings[0], strings[1]);
                    }
                }

                while (true)
                {
                    if (!_deleteTasks.TryDequeue(out Task deleteTask))
                    {
                        break;
                    }
                    if (deleteTask != null) 
                    {
                        // Each delete waits 300 ms before it starts, so n queued batches take at
                        // least n times 300 ms.
                        await Task.Delay(REQUESTDELAYTIME);
                        // Start is needed because DeleteChartDrawlines enqueues cold tasks. The
                        // outer task's result is the async delete itself. Awaiting Unwrap waits
                        // for that inner work, not just for the lambda to return, which keeps
                        // delete batches strictly sequential.
                        deleteTask.Start();
                        if (deleteTask is Task<Task> uploadTask)
                        {
                            await uploadTask.Unwrap();
                        }
                    }
                }

                if (_toBeUploadModifyLines.IsEmpty && _toBeDownloadMetaData.IsEmpty && _deleteTasks.IsEmpty)
                {
                    _delayUploadTimer.Stop();
                }
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "DelayUploadTimer_Elapsed.DrawlineCloudStrogeManager", "");
            }
        }

        /// <summary>
        /// Config names take the form Market_Code/fileName; for example market 1, code 600000 and
        /// file P.xml give 1_600000/P.xml.
        /// </summary>
        private string GetConfigName(string market, string code, string fileName)
        {
            return $"{market}_{code}/{fileName}";
        }

        /// <summary>
        /// Returns whatever the config accessor yields, or null when reading throws. SaveDataToXml
        /// replaces a null result with an empty config.
        /// </summary>
        private DrawLineXmlConfig LoadDrawLineConfig(string market, string code, string fileName)
        {
            try
            {
                string configName = GetConfigName(market, code, fileName);
                DrawLineXmlConfig config = AppService.ConfigAccessor.Get<DrawLineXmlConfig>(configName);
                return config;
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "LoadDrawLineConfig", "");
                return null;
            }
        }

        /// <summary>
        /// Write failures are logged and swallowed, so callers cannot tell whether the config was
        /// stored.
        /// </summary>
        private void SaveDrawLineConfig(string market, string code, string fileName, DrawLineXmlConfig config)
        {
            try
            {
                string configName = GetConfigName(market, code, fileName);
                AppService.ConfigAccessor.Set(config, configName);               
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "SaveDrawLineConfig", "");
            }
        }

        /// <summary>
        /// Rebuilds an XML document with a DrawLineData root and one element per DrawLineItem from
        /// a stored config. This lets LoadGraphicsFromXml parse config-stored lines through the
        /// same path as file-stored ones. Attributes whose value is null or empty are left out. A
        /// null config or null line list yields only the declaration and an empty root.
        /// </summary>
        private XmlDocument ConvertToXmlDocument(DrawLineXmlConfig config)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", ""));
            XmlElement root = xmlDoc.CreateElement("DrawLineData");
            xmlDoc.AppendChild(root);

            if (config?.DrawLines == null)
            {
                return xmlDoc;
            }
            foreach (DrawLineItem item in config.DrawLines)
            {
                // Each item becomes one element; its BasePoint, KeyPoint and custom-config
                // children are appended after the attributes.
                XmlElement element = xmlDoc.CreateElement(DrawlineConfigNames.DrawLine);
                root.AppendChild(element);
                if (!string.IsNullOrEmpty(item.ID))
                {
                    element.SetAttribute("ID", item.ID);
                }
                if (!string.IsNullOrEmpty(item.LineType))
                {
                    element.SetAttribute(DrawlineConfigNames.LineType, item.LineType);
                }
                if (!string.IsNullOrEmpty(item.LineName))
                {
                    element.SetAttribute(DrawlineConfigNames.LineName, item.LineName);
                }
                if (!string.IsNullOrEmpty(item.IsCrossPeriod))
                {
                    element.SetAttribute(DrawlineConfigNames.IsCrossPeriodLine, item.IsCrossPeriod);
                }
                if (!string.IsNullOrEmpty(item.SourcePeriodID))
                {
                    element.SetAttribute(DrawlineConfigNames.SourcePeriodID, item.SourcePeriodID);
                }
                if (!string.IsNullOrEmpty(item.PeriodID))
                {
                    element.SetAttribute(DrawlineConfigNames.PeriodID, item.PeriodID);
                }
                if (!string.IsNullOrEmpty(item.Width))
                {
                    element.SetAttribute(DrawlineConfigNames.LineThickness, item.Width);
                }
                if (!string.IsNullOrEmpty(item.IsLocked))
                {
                    element.SetAttribute("IsLocked", item.IsLocked);
                }
                if (!string.IsNullOrEmpty(item.LineColor))
                {
                    element.SetAttribute("LineColor", item.LineColor);
                }
                if (!string.IsNullOrEmpty(item.LineOpacity))
                {
                    element.SetAttribute("LineOpacity", item.LineOpacity);
                }
                if (!string.IsNullOrEmpty(item.DWStyle))
                {
                    element.SetAttribute("DWStyle", item.DWStyle);
                }
                if (!string.IsNullOrEmpty(item.BKShow))
                {
                    element.SetAttribute("BKShow", item.BKShow);
                }
                if (!string.IsNullOrEmpty(item.BKColor))
                {
                    element.SetAttribute("BKColor", item.BKColor);
                }
                if (!string.IsNullOrEmpty(item.BKOpacity))
                {
                    element.SetAttribute("BKOpacity", item.BKOpacity);
                }
                if (!string.IsNullOrEmpty(item.Show))
                {
                    element.SetAttribute("Show", item.Show);
                }
                if (!string.IsNullOrEmpty(item.ExtLine))
                {
                    element.SetAttribute("ExtLine", item.ExtLine);
                }
                if (!string.IsNullOrEmpty(item.ArrowType))
                {
                    element.SetAttribute("ArrowType", item.ArrowType);
                }
                if (!string.IsNullOrEmpty(item.MarkShow))
                {
                    element.SetAttribute("MarkShow", item.MarkShow);
                }
                if (!string.IsNullOrEmpty(item.WordName))
                {
                    element.SetAttribute("WordName", item.WordName);
                }
                if (!string.IsNullOrEmpty(item.WordClr))
                {
                    element.SetAttribute("WordClr", item.WordClr);
                }
                if (!string.IsNullOrEmpty(item.WordSize))
                {
                    element.SetAttribute("WordSize", item.WordSize);
                }
                if (!string.IsNullOrEmpty(item.TextContent))
                {
                    element.SetAttribute("TextContent", item.TextContent);
                }
                if (!string.IsNullOrEmpty(item.IsBold))
                {
                    element.SetAttribute("IsBold", item.IsBold);
                }
                if (!string.IsNullOrEmpty(item.IsUnderline))
                {
                    element.SetAttribute("IsUnderline", item.IsUnderline);
                }
                if (!string.IsNullOrEmpty(item.BorderShow))
                {
                    element.SetAttribute("BorderShow", item.BorderShow);
                }
                if (!string.IsNullOrEmpty(item.TextMaxLength))
                {
                    element.SetAttribute("TextMaxLength", item.TextMaxLength);
                }
                if (!string.IsNullOrEmpty(item.GraffitiPath))
                {
                    element.SetAttribute("GraffitiPath", item.GraffitiPath);
                }
                if (!string.IsNullOrEmpty(item.XUintW))
                {
                    element.SetAttribute("XUintW", item.XUintW);
                }
                if (!string.IsNullOrEmpty(item.YUnitH))
                {
                    element.SetAttribute("YUnitH", item.YUnitH);
                }
                if (!string.IsNullOrEmpty(item.IsFlip))
                {
                    element.SetAttribute("IsFlip", item.IsFlip);
                }
                if (!string.IsNullOrEmpty(item.IsPercentMode))
                {
                    element.SetAttribute("IsPercentMode", item.IsPercentMode);
                }
                // BasePoint carries only XTime and OpenPrice; its other PointData fields are not
                // written.
                if (item.BasePoint != null)
                {
                    XmlElement basePoint = xmlDoc.CreateElement("BasePoint");
                    element.AppendChild(basePoint);
                    if (!string.IsNullOrEmpty(item.BasePoint.XTime))
                    {
                        basePoint.SetAttribute("XTime", item.BasePoint.XTime);
                    }
                    if (!string.IsNullOrEmpty(item.BasePoint.OpenPrice))
                    {
                        basePoint.SetAttribute("OpenPrice", item.BasePoint.OpenPrice);
                    }
                }
                // Key points keep their list order as sibling KeyPoint elements, which
                // ConvertFromXmlDocument reads back in document order.
                if (item.KeyPoints != null)
                {
                    foreach (PointData keyData in item.KeyPoints)
                    {
                        XmlElement keyPoint = xmlDoc.CreateElement("KeyPoint");
                        element.AppendChild(keyPoint);
                        if (!string.IsNullOrEmpty(keyData.XTime))
                        {
                            keyPoint.SetAttribute("XTime", keyData.XTime);
                        }
                        if (!string.IsNullOrEmpty(keyData.OpenPrice))
                        {
                            keyPoint.SetAttribute("OpenPrice", keyData.OpenPrice);
                        }
                        if (!string.IsNullOrEmpty(keyData.Distance))
                        {
                            keyPoint.SetAttribute("Distance", keyData.Distance);
                        }
                        if (!string.IsNullOrEmpty(keyData.YDataType))
                        {
                            keyPoint.SetAttribute("YDataType", keyData.YDataType);
                        }
                        if (!string.IsNullOrEmpty(keyData.YData))
                        {
                            keyPoint.SetAttribute("YData", keyData.YData);
                        }
                        if (!string.IsNullOrEmpty(keyData.IsBasePt))
                        {
                            keyPoint.SetAttribute("IsBasePt", keyData.IsBasePt);
                        }
                    }
                }
                // Custom configs are written with element and attribute names taken from
                // DrawlineConfigNames.
                if (item.CustomConfigs != null)
                {
                    foreach (CustomConfig customConfig in item.CustomConfigs)
                    {
                        XmlElement dynamicConfig = xmlDoc.CreateElement(DrawlineConfigNames.DynamicLineConfig);
                        element.AppendChild(dynamicConfig);
                        if (!string.IsNullOrEmpty(customConfig.Index))
                        {
                            dynamicConfig.SetAttribute(DrawlineConfigNames.DynamicLineIndex, customConfig.Index);
                        }
                        if (!string.IsNullOrEmpty(customConfig.Scale))
                        {
                            dynamicConfig.SetAttribute(DrawlineConfigNames.DynamicLineScale, customConfig.Scale);
                        }
                        if (!string.IsNullOrEmpty(customConfig.BKColor))
                        {
                            dynamicConfig.SetAttribute(DrawlineConfigNames.DynamicLineBackgroundBrushKey, customConfig.BKColor);
                        }
                        if (!string.IsNullOrEmpty(customConfig.IsChecked))
                        {
                            dynamicConfig.SetAttribute(DrawlineConfigNames.DynamicLineIsChecked, customConfig.IsChecked);
                        }
                        if (!string.IsNullOrEmpty(customConfig.BKOpacity))
                        {
                            dynamicConfig.SetAttribute(DrawlineConfigNames.DynamicLineBackgroundOpacity, customConfig.BKOpacity);
                        }
                    }                
                }
            }
            return xmlDoc;        
        }

        /// <summary>
        /// Turns a DrawLineData document back into a config, the reverse of ConvertToXmlDocument.
        /// GetAttribute returns an empty string for an absent attribute, so a round trip turns null
        /// fields into empty ones. The result always has a non-null DrawLines list, which is empty
        /// when the document has no nodes or no line nodes are found.
        /// </summary>
        private DrawLineXmlConfig ConvertFromXmlDocument(XmlDocument xmlDoc)
        {
            DrawLineXmlConfig config = new DrawLineXmlConfig();
            config.DrawLines = new List<DrawLineItem>();
            if (!xmlDoc.HasChildNodes)
            {
                return config;
            }

            // Line nodes are located by DrawLineCommon.LoadGraphicsFromXml, the same lookup
            // LoadGraphicsFromXml in this class uses.
            XmlNodeList xmlNodeList = DrawLineCommon.LoadGraphicsFromXml(xmlDoc);
            if (xmlNodeList == null)
            {
                return config;
            }

            foreach (XmlNode node in xmlNodeList)
            {
                DrawLineItem item = new DrawLineItem();
                XmlElement element = node as XmlElement;
                // Non-element nodes are skipped and produce no item.
                if (element != null)
                {
                    item.ID = element.GetAttribute("ID");
                    item.LineType = element.GetAttribute(DrawlineConfigNames.LineType);
                    item.LineName = element.GetAttribute(DrawlineConfigNames.LineName);
                    item.IsCrossPeriod = element.GetAttribute(DrawlineConfigNames.IsCrossPeriodLine);
                    item.SourcePeriodID = element.GetAttribute(DrawlineConfigNames.SourcePeriodID);
                    item.PeriodID = element.GetAttribute(DrawlineConfigNames.PeriodID);
                    item.Width = element.GetAttribute(DrawlineConfigNames.LineThickness);
                    item.IsLocked = element.GetAttribute("IsLocked");
                    item.LineColor = element.GetAttribute("LineColor");
                    item.LineOpacity = element.GetAttribute("LineOpacity");
                    item.DWStyle = element.GetAttribute("DWStyle");
                    item.BKShow = element.GetAttribute("BKShow");
                    item.BKColor = element.GetAttribute("BKColor");
                    item.BKOpacity = element.GetAttribute("BKOpacity");
                    item.Show = element.GetAttribute("Show");
                    item.ExtLine = element.GetAttribute("ExtLine");
                    item.ArrowType = element.GetAttribute("ArrowType");
                    item.MarkShow = element.GetAttribute("MarkShow");
                    item.WordName = element.GetAttribute("WordName");
                    item.WordClr = element.GetAttribute("WordClr");
                    item.WordSize = element.GetAttribute("WordSize");
                    item.TextContent = element.GetAttribute("TextContent");
                    item.IsBold = element.GetAttribute("IsBold");
                    item.IsUnderline = element.GetAttribute("IsUnderline");
                    item.BorderShow = element.GetAttribute("BorderShow");
                    item.TextMaxLength = element.GetAttribute("TextMaxLength");
                    item.GraffitiPath = element.GetAttribute("GraffitiPath");
                    item.XUintW = element.GetAttribute("XUintW");
                    item.YUnitH = element.GetAttribute("YUnitH");
                    item.IsFlip = element.GetAttribute("IsFlip");
                    item.IsPercentMode = element.GetAttribute("IsPercentMode");

                    XmlElement basePointNode = node.SelectSingleNode("BasePoint") as XmlElement;
                    if (basePointNode != null)
                    {
                        item.BasePoint = new PointData()
                        {
                            XTime = basePointNode.GetAttribute("XTime"),
                            OpenPrice = basePointNode.GetAttribute("OpenPrice"),
                        };
                    }

                    // SelectNodes returns an empty list when nothing matches, so KeyPoints ends up
                    // as an empty list rather than null for lines without key points.
                    XmlNodeList keyPoints = node.SelectNodes("KeyPoint");
                    if (keyPoints != null)
                    {
                        item.KeyPoints = new List<PointData>();
                        foreach (XmlNode keyNode in keyPoints)
                        {
                            XmlElement xmlElement = keyNode as XmlElement;
                            if (xmlElement != null)
                            {
                                item.KeyPoints.Add(new PointData()
                                {
                                    XTime = xmlElement.GetAttribute("XTime"),
                                    OpenPrice = xmlElement.GetAttribute("OpenPrice"),
                                    Distance = xmlElement.GetAttribute("Distance"),
                                    YDataType = xmlElement.GetAttribute("YDataType"),
                                    YData = xmlElement.GetAttribute("YData"),
                                    IsBasePt = xmlElement.GetAttribute("IsBasePt"),
                                });
                            }                           
                        }
                    }

                    // Reads child elements named CustomConfig with literal attribute names.
                    XmlNodeList customConfigs = node.SelectNodes("CustomConfig");
                    if (customConfigs != null)
                    {
                        item.CustomConfigs = new List<CustomConfig>();
                        foreach (XmlNode customNode in customConfigs)
                        {
                            XmlElement xmlElement = customNode as XmlElement;
                            if (xmlElement != null)
                            {
                                item.CustomConfigs.Add(new CustomConfig()
                                {
                                    Index = xmlElement.GetAttribute("Index"),
                                    Scale = xmlElement.GetAttribute("Scale"),
                                    BKColor = xmlElement.GetAttribute("BKColor"),
                                    IsChecked = xmlElement.GetAttribute("IsChecked"),
                                    BKOpacity = xmlElement.GetAttribute("BKOpacity"),
                                });
                            }
                        }
                    }

                    config.DrawLines.Add(item);
                }
            }

            return config;
        }

        /// <summary>
        /// Applies a push to every visible chart showing the pushed security. A push line is
        /// removed from pushData.Lines once a chart handles it, so later charts of the same
        /// security do not reprocess it, and the loop stops once the list is empty. Clear pushes
        /// remove matching line IDs locally. Other pushes gather matching IDs for download, and
        /// Delete pushes also remove lines of other groups. Being async void, the caller does not
        /// wait, and failures end in the catch.
        /// </summary>
        private async void HandlePushData(DrawlinePushDataModel pushData, string changeID, DateTime acceptTime)
        {
            try
            {
                bool handled = false;
                foreach (DrawLineChartFunction func in DrawlineManager.GetInstance().DrawLineChartFunctions)
                {
                    if (!func.CurrentCanvas.IsVisible)
                    {
                        continue;
                    }

                    if (pushData.Lines.Count == 0)
                    {
                        break;
                    }

                    string market = func.CurrentSecurity.Market.ToString();
                    string code = func.CurrentSecurity.Code.ToString();

                    if (pushData.Market == market && pushData.Code == code)
                    {
                        // The operation record is cleared for every matching chart, even when none
                        // of its lines end up changed.
                        func.OperationRecord.Clear();
                        handled = true;
                        // This chart's period and page identify its line group; they are compared
                        // with each PushLineData's Period and Page.
                        string period = func.GetPeriodID(true);
                        string page = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);

                        if (pushData.Option == (int)LineChangeType.Clear)
                        {
                            bool refreshGraphics = false;
                            for (int i = 0; i < pushData.Lines.Count; i++)
                            {
                                PushLineData lineData = pushData.Lines[i];
                                bool canRemove = false;
                                // A cross-period line matches when its page equals this chart's
                                // page. It also matches when both pages are one of 109C8 and
                                // C09C8, which are treated as a single group here.
                                if (lineData.Period == CROSSPERIOD)
                                {
                                    if (lineData.Page == "109C8" || lineData.Page == "C09C8")
                                    {
                                        if (page == "109C8" || page == "C09C8")
                                        {
                                            canRemove = true;
                                        }                                       
                                    }
                                    if (lineData.Page == page)
                                    {
                                        canRemove = true;
                                    }
                                }
                                else if (lineData.Period == period && lineData.Page == page)
                                {
                                    canRemove = true;
                                }

                                if (canRemove)
                                {
                                    refreshGraphics = true;
                                    foreach (long id in lineData.IDs)
                                    {
                                        GraphicsBase graphicsBase = func.GraphicsList.Find(x => x.CloudID == id);
                                        if (graphicsBase != null)
                                        {
                                            func.GraphicsList.Remove(graphicsBase);
                                        }
                                        _versionDic.TryRemove(id, out _);
                                        RemoveVersion(id);
                                    }
                                    // Removing the current element and stepping i back keeps the
                                    // index on the next unvisited line. For example, with three
                                    // lines, removing index 0 makes i -1; the loop then raises it
                                    // to 0, and the former index 1 is processed next.
                                    pushData.Lines.Remove(lineData);
                                    i--;
                                }
                            }

                            // The redraw and save must run on the UI thread, and Invoke blocks
                            // this continuation until they finish. SaveDataToXml runs with cloud
                            // sync off so the removal is not uploaded back to the server.
                            if (refreshGraphics)
                            {
                                func.DrawLineHistoryXml.Clear();
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar(func);
                                    func.RefreshDrawing();
                                    SaveDataToXml(func, true, false, false);
                                    func.OperationRecord.Clear();
                                });                                
                            }
                        }
                        else
                        {
                            // For non-Clear pushes, lines of this chart's group are gathered for
                            // download. For Delete pushes, lines of other groups are also removed
                            // from this chart when it holds their cloud IDs.
                            bool handleDelete = false;
                            List<long> downloadLines = new List<long>();
                            for (int i = 0; i < pushData.Lines.Count; i++)
                            {
                                // handleDelete is reset for each line so the redraw below runs
                                // only for lines that actually removed graphics.
                                bool findPeriod = false;
                                handleDelete = false;
                                PushLineData lineData = pushData.Lines[i];
                                if (lineData.Period == CROSSPERIOD)
                                {
                                    if (lineData.Page == "109C8" || lineData.Page == "C09C8")
                                    {
                                        if (page == "109C8" || page == "C09C8")
                                        {
                                            findPeriod = true;
                                        }
                                    }
                                    else if (lineData.Page == page)
                                    {
                                        findPeriod = true;
                                    }                                    
                                }
                                else if (lineData.Period == period && lineData.Page == page)
                                {
                                    findPeriod = true;
                                }
                                else if (pushData.Option == (int)LineChangeType.Delete)
                                {
                                    // Lines outside this chart's group are acted on only for
                                    // Delete pushes. Such a line stays in the push list for later
                                    // charts unless this chart held one of its IDs.
                                    foreach (long id in lineData.IDs)
                                    {
                                        GraphicsBase graphicsBase = func.GraphicsList.Find(x => x.CloudID == id);
                                        if (graphicsBase != null)
                                        {
                                            handleDelete = true;
                                            _versionDic.TryRemove(id, out _);
                                            RemoveVersion(id);
                                            func.GraphicsList.Remove(graphicsBase);
                                        }
                                    }
                                    if (handleDelete)
                                    {
                                        pushData.Lines.Remove(lineData);
                                        i--;
                                    }                                                                     
                                }

                                if (findPeriod)
                                {
                                    // Matched IDs are collected here and fetched in a single
                                    // DownloadLinesFromCloud call after the loop.
                                    downloadLines.AddRange(lineData.IDs);
                                    pushData.Lines.Remove(lineData);
                                    i--;
                                }
                                else if (handleDelete)
                                {
                                    // Each line that removed graphics triggers its own synchronous
                                    // redraw and save on the UI thread.
                                    func.DrawLineHistoryXml.Clear();
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar(func);
                                        func.RefreshDrawing();
                                        SaveDataToXml(func, true, false, false);
                                    });
                                }
                            }
                            // Awaited per chart, so charts of the same security are handled one
                            // after another. An empty list returns immediately.
                            await DownloadLinesFromCloud(market, code, period, page, downloadLines);
                        }             
                    }
                }

                // Handling time is reported only when at least one visible chart showed the pushed
                // security, and the report is not awaited. For example, finishing 250 ms after
                // acceptance reports a time of 250.
                if (handled)
                {
                    long time = Convert.ToInt64((DateTime.Now - acceptTime).TotalMilliseconds);
                    _ = ReportSyncHandleTimeAsync(changeID, time);
                }
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "HandlePushData.DrawlineCloudStorageManager", "");
            }
        }

        /// <summary>
        /// Seeds _versionDic from both version sections of the config. TryAdd keeps the first
        /// value, so when an ID appears in both sections the GlobalVersions entry wins. Entries
        /// whose key or value does not parse as a long are ignored.
        /// </summary>
        private void LoadDrawLineVersion()
        {
            string configName = null;
            DrawLineVersionConfig versionConfig = AppService.ConfigAccessor.Get<DrawLineVersionConfig>(configName);
            if (versionConfig != null)
            {
                if (versionConfig.GlobalVersions != null)
                {
                    foreach (KeyValuePair<string, string> kv in versionConfig.GlobalVersions)
                    {
                        long id;
                        long version;
                        if (long.TryParse(kv.Key, out id) && long.TryParse(kv.Value, out version))
                        {
                            _versionDic.TryAdd(id, version);
                        }
                    }
                }

                if (versionConfig.VersionSection != null)
                {
                    foreach (KeyValuePair<string, string> kv in versionConfig.VersionSection)
                    {
                        long id;
                        long version;
                        if (long.TryParse(kv.Key, out id) && long.TryParse(kv.Value, out version))
                        {
                            _versionDic.TryAdd(id, version);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops an ID from both persisted version sections and saves only when something was
        /// removed. Nothing is stored when the accessor returns no version config.
        /// </summary>
        private void RemoveVersion(long id)
        {
            string configName = null;
            DrawLineVersionConfig versionConfig = AppService.ConfigAccessor.Get<DrawLineVersionConfig>(configName);
            if (versionConfig == null)
            {
                return;
            }
            bool needSave = false;
            if (versionConfig.GlobalVersions != null && versionConfig.GlobalVersions.ContainsKey(id.ToString()))
            {
                versionConfig.GlobalVersions.Remove(id.ToString());
                needSave = true;
            }

            if (versionConfig.VersionSection != null && versionConfig.VersionSection.ContainsKey(id.ToString()))
            {
                versionConfig.VersionSection.Remove(id.ToString());
                needSave = true;
            }
            if (needSave)
            {
                AppService.ConfigAccessor.Set<DrawLineVersionConfig>(versionConfig, configName: null);
            }
        }

        /// <summary>
        /// Persists one version into GlobalVersions only. When the accessor returns no config
        /// object this returns without creating one, so the version then exists only in memory.
        /// </summary>
        private void SetVersion(long id, long version)
        {
            string configName = null;
            DrawLineVersionConfig versionConfig = AppService.ConfigAccessor.Get<DrawLineVersionConfig>(configName);
            if (versionConfig == null)
            {
                return;
            }

            if (versionConfig.GlobalVersions == null)
            {
                versionConfig.GlobalVersions = new Dictionary<string, string>();
            }
            versionConfig.GlobalVersions[id.ToString()] = version.ToString();
            AppService.ConfigAccessor.Set<DrawLineVersionConfig>(versionConfig, configName);
        }

        /// <summary>
        /// Batch form of SetVersion: writes every entry and saves once, so a whole download costs a
        /// single config write.
        /// </summary>
        private void SetVersions(Dictionary<long, long> versionDict)
        {
            if (versionDict == null || versionDict.Count == 0)
            {
                return;
            }
            string configName = null;
            DrawLineVersionConfig versionConfig = AppService.ConfigAccessor.Get<DrawLineVersionConfig>(configName);
            if (versionConfig == null)
            {
                return;
            }

            if (versionConfig.GlobalVersions == null)
            {
                versionConfig.GlobalVersions = new Dictionary<string, string>();
            }
            foreach (KeyValuePair<long, long> kv in versionDict)
            {
                versionConfig.GlobalVersions[kv.Key.ToString()] = kv.Value.ToString();
            }
            AppService.ConfigAccessor.Set<DrawLineVersionConfig>(versionConfig, configName);
        }

        /// <summary>
        /// A line counts as not uploaded only when its ID is present with value "1"; a missing
        /// config or section gives false.
        /// </summary>
        private bool GetNotUploadLineStatus(long cloudId)
        {
            string configName = null;
            DrawLineNotUploadConfig notUploadConfig = AppService.ConfigAccessor.Get<DrawLineNotUploadConfig>(configName);
            if (notUploadConfig == null || notUploadConfig.NotUploadLines == null)
            {
                return false;
            }
            return notUploadConfig.NotUploadLines.ContainsKey(cloudId.ToString()) && notUploadConfig.NotUploadLines[cloudId.ToString()] == "1";
        }

        /// <summary>
        /// Sets the marker to "1" or removes the entry, and saves only when that changes something,
        /// so repeated calls with the same state write nothing. Marked lines are re-queued for
        /// upload by LoadGraphicsFromXml on the next load.
        /// </summary>
        private void SetNotUploadLineStatus(long cloudId, bool isNotUploaded)
        {
            string configName = null;
            DrawLineNotUploadConfig notUploadConfig = AppService.ConfigAccessor.Get<DrawLineNotUploadConfig>(configName);
            if (notUploadConfig == null)
            {
                return;
            }

            if (notUploadConfig.NotUploadLines == null)
            {
                notUploadConfig.NotUploadLines = new Dictionary<string, string>();
            }
            bool needSave = false;
            if (isNotUploaded)
            {
                if (!notUploadConfig.NotUploadLines.ContainsKey(cloudId.ToString()))
                {
                    notUploadConfig.NotUploadLines[cloudId.ToString()] = "1";
                    needSave = true;
                }
            }
            else
            {
                if (notUploadConfig.NotUploadLines.ContainsKey(cloudId.ToString()))
                {
                    notUploadConfig.NotUploadLines.Remove(cloudId.ToString());
                    needSave = true;
                }
            }

            if (needSave)
            {
                AppService.ConfigAccessor.Set<DrawLineNotUploadConfig>(notUploadConfig, configName);
            }
        }

        /// <summary>
        /// Sends the push's change ID and the local handling time in milliseconds to the service.
        /// The response is only logged through GetResponseJsonData.
        /// </summary>
        private async Task ReportSyncHandleTimeAsync(string changeID, long time)
        {
            try
            {
                LogHelper.Quote.LogWhenInnerUser($"Report sync handle time, changedID = {changeID}, time = {time}!");
                ReportSyncModel syncModel = new ReportSyncModel()
                {
                    ChangedID = changeID,
                    ClinetCost = time,
                };

                string jsonString = JsonHelper.SerializeObjectByModel(syncModel);
                string url = HttpManager.GetReplaceUrl(UrlType.BIGDISPATCHER);
                var response = await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpMethod.Post, url, "application/json", jsonString);
                DrawlineUtil.GetResponseJsonData(response, "Report sync handle time Successed!", "Report sync handle time error");
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "Get drawline cloud id error", "");
            }
        }

        /// <summary>
        /// Asks the service for count fresh cloud IDs, inserting count into the URL template, and
        /// reads the response data as a JSON array of longs. A count of zero or less, a missing
        /// response or any exception yields an empty list, which DownloadNewLineIDs treats as
        /// failure.
        /// </summary>
        private async Task<List<long>> GetCloudIDAsync(int count)
        {
            if (count > 0)
            {
                try
                {
                    LogHelper.Quote.LogWhenInnerUser($"Get drawline cloud id, count = {count}!");
                    string url = string.Format(HttpManager.GetReplaceUrl(UrlType.GETCLOUDID), count);
                    JsonNode response = DrawlineUtil.GetResponseJsonData(await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpMethod.Get, url, "application/x-www-form-urlencoded", string.Empty), "Get drawline cloud id success!", "Get drawline cloud id error");
                    if (response != null)
                    {
                        JsonArray jsonArray = response.AsArray();
                        if (jsonArray != null)
                        {
                            List<long> ids = new List<long>();
                            foreach (JsonNode item in jsonArray)
                            {
                                ids.Add(item.GetValue<long>());
                            }
                            return ids;
                        }
                    }
                }
                catch (Exception exception)
                {
                    APMLogger.AddQuoteExceptionAndLocal(exception, "GetCloudIDAsync", "");
                }
            }
            
            return new List<long>();
        }

        /// <summary>
        /// Fetches per-security metadata and records both the data and whether the request
        /// succeeded. Code 0 stores the list. Code 10001 stores null yet counts as success, which
        /// later makes LoadGraphicsFromXml drop unflagged local lines that have cloud IDs. Any
        /// other code, an empty response or an exception counts as failure. The key is always left
        /// present in both dictionaries, so CheckDrawLineMetaData does not fetch it again; later
        /// refreshes come from the timer and the delete paths.
        /// </summary>
        private async Task DownloadDrawLineMetaData(string market, string code)
        {
            string key = market + "_" + code;
            try
            {
                LogHelper.Quote.LogWhenInnerUser($"Get drawline cloud meta data, market={market}, code = {code}!");
                string url = string.Format(HttpManager.GetReplaceUrl(UrlType.GETMETADATA), market, code);

                // ConfigureAwait(false) lets the rest run on a pool thread; nothing after it
                // touches UI objects.
                var response = await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpMethod.Get, url, "application/x-www-form-urlencoded", string.Empty).ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    CloudMetaDataResponse responseData = JsonHelper.DeserializeObjectByString<CloudMetaDataResponse>(response);
                    if (responseData != null)
                    {
                        if (responseData.Code == 0)
                        {
                            lock (_allMateDataRequestDic)
                            {
                                _allMateDataRequestDic[key] = true;
                            }
                            _allLinesMateDataDic[key] = responseData.Data;
                            LogHelper.Quote.LogWhenInnerUser($"Get drawline cloud meta data success!");
                        }
                        else if(responseData.Code == 10001)
                        {
                            _allLinesMateDataDic[key] = null;
                            lock (_allMateDataRequestDic)
                            {
                                _allMateDataRequestDic[key] = true;
                            }
                        }
                        else
                        {
                            lock (_allMateDataRequestDic)
                            {
                                _allMateDataRequestDic[key] = false;
                            }
                            LogHelper.Quote.LogError($"Get drawline cloud meta data error! Code = {responseData.Code}");
                        }
                    }
                }

                // These placeholders make ContainsKey true even after a failed request, which is
                // what keeps CheckDrawLineMetaData from fetching again.
                if (!_allLinesMateDataDic.ContainsKey(key))
                {
                    _allLinesMateDataDic[key] = null;
                }
                lock (_allMateDataRequestDic)
                {
                    if (!_allMateDataRequestDic.ContainsKey(key))
                    {
                        _allMateDataRequestDic[key] = false;
                    }
                }
            }
            catch (Exception exception)
            {
                if (!_allLinesMateDataDic.ContainsKey(key))
                {
                    _allLinesMateDataDic[key] = null;
                }
                lock (_allMateDataRequestDic)
                {
                    _allMateDataRequestDic[key] = false;
                }
                APMLogger.AddQuoteExceptionAndLocal(exception, "DownloadDrawLineMetaData", "");
            }
        }

        /// <summary>
        /// Sends a new-line batch tagged with this device ID and returns the service's
        /// ID-to-version map. An empty batch or an exception yields an empty map, which
        /// UploadNewlinesRequestAsync treats as failure.
        /// </summary>
        private async Task<Dictionary<long, string>> UploadNewLinesToCloudAsync(UploadNewLineRequest upload)
        {
            try
            {
                if (upload.LineList.Count == 0)
                {
                    return new Dictionary<long, string>();
                }
                upload.DeviceID = _deviceID;
                return await DrawlineUtil.GetResponseDrawlineData(JsonHelper.SerializeObjectByModel(upload), OperationType.New);
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "UploadNewLinesToCloudAsync", "");
            }
            return new Dictionary<long, string>();
        }

        /// <summary>
        /// Sends a modify batch tagged with this device ID. Returns the ID-to-version map, or an
        /// empty map when the batch is empty or the request throws.
        /// </summary>
        private async Task<Dictionary<long, string>> UploadModifiedLinesToCloudAsync(ModifiedLinesRequest lines)
        {
            if (lines.LineList.Count > 0)
            {
                try
                {
                    lines.DeviceID = _deviceID;
                    var idList = DrawlineUtil.GetResponseDrawlineData(JsonHelper.SerializeObjectByModel(lines), OperationType.Modify);
                    return await idList;
                }
                catch (Exception exception)
                {
                    APMLogger.AddQuoteExceptionAndLocal(exception, "UploadModifiedLinesToCloudAsync", "");
                }
            }
            return new Dictionary<long, string>();
        }

        /// <summary>
        /// Downloads line XML for the given IDs in slices of DrawlineDownloadBatchSize and joins
        /// the line lists. For example, 250 IDs with a batch size of 100 give ceil(2.5) = 3
        /// requests of 100, 100 and 50. Code, market and code in the result come from the last
        /// slice that returned data; slices without a usable reply add nothing. An exception keeps
        /// whatever was gathered so far.
        /// </summary>
        private async Task<DownloadLinesResponse> DownloadCloudDrawlineAsync(string market, string hqCode, List<long> downloadIDs)
        {
            DownloadLinesResponse downloadLines = new DownloadLinesResponse();
            try
            {
                int skip = 0;
                int take = DrawlineManager.GetInstance().DrawlineDownloadBatchSize;
                int count = (int)Math.Ceiling(downloadIDs.Count / (double)take);
                for (int i = 0; i < count; i++)
                {
                    List<long> groups = downloadIDs.Skip(skip).Take(take).ToList();
                    skip += take;

                    string jsonString = JsonHelper.SerializeObjectByModel(new DrawlineDownloadRequestModel()
                    {
                        Market = market,
                        Code = hqCode,
                        LineList = groups
                    });
                    LogHelper.Quote.LogWhenInnerUser($"Download cloud drawline xml, data = {jsonString}");
                    if (!string.IsNullOrEmpty(jsonString))
                    {
                        string url = HttpManager.GetReplaceUrl(UrlType.DOWNLOADLINES);
                        var response = await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpMethod.Post, url, "application/json", jsonString);
                        if (!string.IsNullOrEmpty(response))
                        {
                            LogHelper.Quote.LogWhenInnerUser($"Download cloud drawline xml success!");
                            DownloadLinesResponse xmlLines = JsonHelper.DeserializeObjectByString<DownloadLinesResponse>(response);
                            if (xmlLines != null && xmlLines.Data != null && xmlLines.Data.LineList != null)
                            {
                                downloadLines.Code = xmlLines.Code;
                                downloadLines.Data.Market = xmlLines.Data.Market;
                                downloadLines.Data.Code = xmlLines.Data.Code;
                                downloadLines.Data.LineList.AddRange(xmlLines.Data.LineList);
                            }
                        }
                    }
                    // Waits IDBATCHSIZE, that is 100 ms, after every slice including the last.
                    await Task.Delay(IDBATCHSIZE);
                }
                return downloadLines;
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "DownloadCloudDrawlineAsync.DrawlineCloudStrogeManager", $"drawline error ,market={market},code = {hqCode}, exception: {exception}");
            }
            return downloadLines;
        }

        /// <summary>
        /// Returns true for an empty batch, since nothing needs deleting, and otherwise only when
        /// the response data is a JSON true. Exceptions, including a response value that cannot be
        /// read as a bool, give false. A false result makes UploadDeleteLinesAsync skip its
        /// metadata updates.
        /// </summary>
        private async Task<bool> UploadDeleteLinesRequest(DeletelinesReuqest deleteDrawline)
        {
            try
            {
                if (deleteDrawline.Lines.Count == 0)
                {
                    return true;
                }

                deleteDrawline.DeviceID = _deviceID;
                string jsonString = JsonHelper.SerializeObjectByModel(deleteDrawline);
                if (string.IsNullOrEmpty(jsonString))
                {
                    return true;
                }

                foreach (DeleteRequestData item in deleteDrawline.Lines)
                {
                    LogHelper.Quote.LogWhenInnerUser($"Upload Delete Drawlines, Period = {item.Period}, Page = {item.Page},Count = {item.IDs.Count}!");
                }
                var response = DrawlineUtil.GetResponseJsonData(await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpMethod.Delete, HttpManager.GetReplaceUrl(UrlType.DELETELINES), "application/json", jsonString).ConfigureAwait(false),
                    "Upload Delete Drawlines Successed!", "Delete cloud drawline error");
               
                return response != null && (bool)response;
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "UploadDeleteLinesRequest", "");
                return false;
            }
        }

        /// <summary>
        /// Writes the version strings from an upload response into the cached metadata entries with
        /// those IDs, so later loads compare against the new versions. Nothing happens when the
        /// security has no cached list.
        /// </summary>
        private void UpdateDrawlineMetaData(string market, string code, Dictionary<long, string> lineVerisonDic)
        {
            string key = market + "_" + code;
            List<MetaDataResponseData> responseData;
            if (_allLinesMateDataDic.TryGetValue(key, out responseData) && responseData != null)
            {               
                foreach (MetaDataResponseData metaData in responseData)
                {
                    foreach (MetaDataLineModel line in metaData.LineList)
                    {
                        if (lineVerisonDic.ContainsKey(line.ID))
                        {
                            line.Version = lineVerisonDic[line.ID];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Folds the result of a new-line upload into local state. A line whose cloud ID came back
        /// with a version that parses as a long loses its not-uploaded mark. It also gets its
        /// version recorded in memory and config and is added to the period or cross-period
        /// metadata group. A line missing from the response gets CloudID -1, the value used
        /// throughout for a line without a cloud ID.
        /// </summary>
        private void InsertNewLineInToMetaData(string market, string code, string period, string page, Dictionary<GraphicsBase, string> uploadLines, Dictionary<long, string> lineVerisonDic)
        {
            string key = market + "_" + code;

            List<MetaDataLineModel> lineMetaDatas = new List<MetaDataLineModel>();
            List<MetaDataLineModel> corsslineMetaDatas = new List<MetaDataLineModel>();
            foreach (KeyValuePair<GraphicsBase, string> kv in uploadLines)
            {
                MetaDataLineModel data = new MetaDataLineModel();
                if (lineVerisonDic.ContainsKey(kv.Key.CloudID))
                {
                    data.ID = kv.Key.CloudID;
                    long version;
                    if (long.TryParse(lineVerisonDic[kv.Key.CloudID], out version))
                    {
                        SetNotUploadLineStatus(kv.Key.CloudID, false);
                        // TryAdd leaves an existing in-memory version untouched, while SetVersion
                        // below overwrites the persisted one.
                        _versionDic.TryAdd(kv.Key.CloudID, version);
                        SetVersion(kv.Key.CloudID, version);
                        data.Version = lineVerisonDic[kv.Key.CloudID];
                        if (kv.Key.IsCrossPeriodLine)
                        {
                            corsslineMetaDatas.Add(data);
                        }
                        else
                        {
                            lineMetaDatas.Add(data);
                        }
                    }
                }
                else
                {
                    kv.Key.CloudID = -1;
                }
            }

            // When the security already has a cache entry, even a null one, merging goes through
            // AddMetaData, which also handles a null list. Otherwise new per-group lists are
            // created, but only for non-empty groups.
            if (_allLinesMateDataDic.ContainsKey(key))
            {
                AddMetaData(key, period, page, lineMetaDatas);
                AddMetaData(key, CROSSPERIOD, page, corsslineMetaDatas);              
            }
            else
            {
                if (lineMetaDatas.Count > 0)
                {
                    MetaDataResponseData metaData = new MetaDataResponseData();
                    metaData.Period = period;
                    metaData.Page = page;
                    metaData.LineList = new List<MetaDataLineModel>();
                    metaData.LineList.AddRange(lineMetaDatas);
                    _allLinesMateDataDic.TryAdd(key, new List<MetaDataResponseData>() { metaData });
                }
                if (corsslineMetaDatas.Count > 0)
                {
                    MetaDataResponseData metaData = new MetaDataResponseData();
                    metaData.Period = CROSSPERIOD;
                    metaData.Page = page;
                    metaData.LineList = new List<MetaDataLineModel>();
                    metaData.LineList.AddRange(corsslineMetaDatas);
                    // TryAdd leaves the key alone if it already exists, so when the first block
                    // has added the list this cross-period entry is merged in through AddMetaData.
                    if (!_allLinesMateDataDic.TryAdd(key, new List<MetaDataResponseData>() { metaData }))
                    {
                        AddMetaData(key, CROSSPERIOD, page, corsslineMetaDatas);
                    }
                }             
            }
        }

        /// <summary>
        /// Removes deleted IDs from the cached metadata groups and drops groups that become empty.
        /// It returns false as soon as a group or an ID is missing, leaving earlier removals in
        /// place. It also returns false when the security has no non-empty cached list. On false,
        /// the caller refetches metadata from the server.
        /// </summary>
        private bool DeleteDrawlineMetaData(string market, string code, DeletelinesReuqest deleteLines)
        {
            string key = market + "_" + code;
            List<MetaDataResponseData> responseData;
            if (_allLinesMateDataDic.TryGetValue(key, out responseData) && responseData != null && responseData.Count > 0)
            {              
                foreach (DeleteRequestData item in deleteLines.Lines)
                {
                    MetaDataResponseData metaData = responseData.Find(x => x.Page == item.Page && x.Period == item.Period);
                    if (metaData != null)
                    {
                        foreach (long id in item.IDs)
                        {
                            MetaDataLineModel data = metaData.LineList.Find(x => x.ID == id);
                            if (data != null)
                            {
                                metaData.LineList.Remove(data);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        if (metaData.LineList.Count == 0)
                        {
                            responseData.Remove(metaData);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends line entries to the cache group matching period and page, creating the group, or
        /// the whole list when it is null. An empty input changes nothing. The key must already be
        /// in the dictionary because the indexer read throws for a missing key; both callers in
        /// InsertNewLineInToMetaData only call it when the key exists.
        /// </summary>
        private void AddMetaData(string key, string period, string page, List<MetaDataLineModel> metaLineList)
        {
            if (metaLineList.Count > 0)
            {
                if (_allLinesMateDataDic != null && _allLinesMateDataDic[key] != null)
                {
                    MetaDataResponseData metaData = _allLinesMateDataDic[key].Find(x => x.Period == period && x.Page == page);
                    if (metaData != null)
                    {
                        metaData.LineList.AddRange(metaLineList);
                    }
                    else
                    {
                        MetaDataResponseData response = new MetaDataResponseData();
                        response.Page = page;
                        response.Period = period;
                        response.LineList = new List<MetaDataLineModel>();
                        response.LineList.AddRange(metaLineList);
                        _allLinesMateDataDic[key].Add(response);
                    }
                }
                else
                {
                    _allLinesMateDataDic[key] = new List<MetaDataResponseData>();
                    MetaDataResponseData metaData = new MetaDataResponseData();
                    metaData.Page = page;
                    metaData.Period = period;
                    metaData.LineList = new List<MetaDataLineModel>();
                    metaData.LineList.AddRange(metaLineList);
                    _allLinesMateDataDic[key].Add(metaData);
                }
             }
        }

        /// <summary>
        /// Tops up the ID pool when it holds no more than count IDs. The request size is count
        /// minus the pool size plus IDBATCHSIZE, doubled when under 1000. For example, count 10
        /// with 5 pooled asks for (10 - 5 + 100) * 2 = 210, while count 950 with an empty pool asks
        /// for 1050 undoubled. Returns true when the pool already had enough or new IDs arrived,
        /// and false when the request gave none.
        /// </summary>
        private async Task<bool> DownloadNewLineIDs(int count)
        {
            if (_newIDs.Count <= count)
            {
                int requestCount = count - _newIDs.Count + IDBATCHSIZE;

                if (requestCount < 1000)
                {
                    requestCount *= 2;
                }
                List<long> ids = await GetCloudIDAsync(requestCount);

                if (ids != null && ids.Count > 0)
                {
                    foreach (long id in ids)
                    {
                        lock (_newIDs)
                        {
                            _newIDs.Push(id);
                        }
                    }                    
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Turns each line node of one document into a graphic and decides what happens to it in
        /// the cloud. Without cloud sync every parsed line is simply added. With sync, lines
        /// without a cloud ID are queued for upload, and lines found in the metadata are struck
        /// from the download list when the local version is current. Lines absent from metadata are
        /// re-uploaded if flagged as not uploaded; otherwise they are dropped and
        /// findNeedDeleteLines is set so the caller rewrites storage without them.
        /// </summary>
        internal void LoadGraphicsFromXml(DrawLineChartFunction func, XmlDocument xmlDoc, bool requiredCloudSync,
            List<GraphicsBase> allGraphics, Dictionary<GraphicsBase, string> needUploadLines, List<long> needDownloadLines, string key, List<MetaDataLineModel> lineMetaDatas, ref bool findNeedDeleteLines)
        {
            if (!xmlDoc.HasChildNodes)
            {
                return;
            }

            XmlNodeList xmlNodeList = DrawLineCommon.LoadGraphicsFromXml(xmlDoc);
            if (xmlNodeList == null)
            {
                return;
            };

            // Candle times are computed once per document and shared by every node, so all lines
            // are positioned against the same data.
            List<DateTime> dtList = func.GetAllCandleDateTimes(out double interval, out DateTime endTime, out int lastCandleIndex);

            foreach (XmlNode node in xmlNodeList)
            {
                if (!(node is XmlNode xmlNode))
                {
                    continue;
                }

                var graphicItem = DrawLineCommon.GetDrawLineFromXml(func, xmlNode, dtList, interval, endTime, lastCandleIndex);
                if (graphicItem != null)
                {
                    if (requiredCloudSync)
                    {
                        // A line with CloudID -1 is still added to the chart below; the upload
                        // assigns its ID later.
                        if (graphicItem.CloudID == -1 && needUploadLines != null)
                        {
                            needUploadLines.Add(graphicItem, xmlNode.OuterXml);
                        }
                        else
                        {
                            if (lineMetaDatas != null && lineMetaDatas.Count > 0)
                            {
                                MetaDataLineModel dataMode = lineMetaDatas.Find(x => x.ID == graphicItem.CloudID);
                                if (dataMode != null)
                                {
                                    //更新回填的ID对应的最新版本
                                    long version;
                                    // Removal from needDownloadLines happens only when the
                                    // download list is non-empty and the metadata version parses.
                                    if (needDownloadLines != null && needDownloadLines.Count > 0 && long.TryParse(dataMode.Version, out version))
                                    {
                                        if (_versionDic.ContainsKey(graphicItem.CloudID))
                                        {
                                            // For example, a metadata version of 7 with a local
                                            // version of 7 or 8 skips the download. Metadata 9
                                            // over local 7 leaves the ID in the list so the newer
                                            // copy is fetched.
                                            if (version <= _versionDic[graphicItem.CloudID])
                                            {
                                                needDownloadLines.Remove(graphicItem.CloudID);
                                            }
                                        }
                                        else
                                        {
                                            // With no local version, the local copy is accepted as
                                            // current and the server version is persisted to
                                            // config only; _versionDic is not updated here.
                                            needDownloadLines.Remove(graphicItem.CloudID);
                                            if (long.TryParse(dataMode.Version, out version))
                                            {                                               
                                                SetVersion(dataMode.ID, version);
                                            }                                              
                                        }
                                    }
                                }
                                else
                                {
                                    //需要首先判断是否是新的图形，如果元数据请求成功并且没有找到对应的图形，则进行删除
                                    if (GetNotUploadLineStatus(graphicItem.CloudID))
                                    {
                                        if (needUploadLines != null)
                                        {
                                            needUploadLines.Add(graphicItem, xmlNode.OuterXml);
                                            SetNotUploadLineStatus(graphicItem.CloudID, false);
                                        }
                                    }
                                    else
                                    {
                                        // continue skips the Add calls below, so the line vanishes
                                        // from the chart and from allGraphics.
                                        findNeedDeleteLines = true;
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                // There is no metadata at all for this group. A line flagged as
                                // not uploaded is re-sent; otherwise it is dropped only when the
                                // last metadata request for the security succeeded, so a failed or
                                // missing fetch keeps local lines.
                                if (GetNotUploadLineStatus(graphicItem.CloudID))
                                {
                                    if (needUploadLines != null)
                                    {
                                        needUploadLines.Add(graphicItem, xmlNode.OuterXml);
                                        SetNotUploadLineStatus(graphicItem.CloudID, false);
                                    }
                                }
                                else
                                {
                                    bool result;
                                    bool requested;
                                    lock (_allMateDataRequestDic)
                                    {
                                        requested = _allMateDataRequestDic.TryGetValue(key, out result);
                                    }
                                    if (requested && result)
                                    {
                                        findNeedDeleteLines = true;
                                        continue;
                                    }
                                }                             
                            }
                        }                        
                    }
                    allGraphics.Add(graphicItem);
                    func.GraphicsList.Add(graphicItem);
                    // Only lines with a cloud ID get a history entry, keyed by that ID.
                    if (graphicItem.CloudID != -1)
                    {
                        func.AddDrawLineXmlToStack(graphicItem.CloudID, xmlNode.OuterXml);
                    }
                }
            }
        }

        /// <summary>
        /// Serializes the part of graphicsList that belongs in one file: cross-period lines when
        /// isCrossPeriodLine is true, the rest otherwise, skipping nulls and lines without point
        /// data. The result is stored through the config accessor under a name derived from
        /// fileName; the document is not written to fileName here. It also reports new and modified
        /// lines to the sync dictionaries and, with recordOperate, to the chart's history and
        /// operation record. func may be null for plain rewrites.
        /// </summary>
        private void SaveGraphicsToXmlFile(DrawLineChartFunction func, List<GraphicsBase> graphicsList, string fileName, 
            bool isCrossPeriodLine, Dictionary<GraphicsBase, string> newLines, Dictionary<GraphicsBase, string> modifiedLines, bool enableCloudSync, bool recordOperate)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", ""));
            XmlElement root = xmlDoc.CreateElement("DrawLineData");
            xmlDoc.AppendChild(root);
            HashSet<long> newCollect = new HashSet<long>();
            HashSet<long> modifiedCollect = new HashSet<long>();
            foreach (GraphicsBase graphicsBase in graphicsList)
            {
                if (graphicsBase == null)
                {
                    continue;
                }

                // && binds tighter than ||, so this skips a line whose cross-period flag differs
                // from the file's kind.
                if (isCrossPeriodLine && !graphicsBase.IsCrossPeriodLine || !isCrossPeriodLine && graphicsBase.IsCrossPeriodLine)
                {
                    continue;
                }

                if (graphicsBase.XmlPointData.Count == 0)
                {
                    continue;
                }
                XmlElement element = xmlDoc.CreateElement(DrawlineConfigNames.DrawLine);
                root.AppendChild(element);

                bool result = false;
                // After the filter above exactly one of these two conditions holds, so
                // SetDrawlineNodeValue runs once per remaining line. It runs under the pool lock
                // because it receives _newIDs.
                if (isCrossPeriodLine && graphicsBase.IsCrossPeriodLine)
                {
                    lock (_newIDs)
                    {
                        result = DrawLineCommon.SetDrawlineNodeValue(xmlDoc, element, graphicsBase, _newIDs);
                    }
                }
                if (!isCrossPeriodLine && !graphicsBase.IsCrossPeriodLine)
                {
                    lock (_newIDs)
                    {
                        result = DrawLineCommon.SetDrawlineNodeValue(xmlDoc, element, graphicsBase, _newIDs);
                    }
                }

                // A true result from SetDrawlineNodeValue is handled as a newly created line: it
                // is pushed to the history stack and collected for a New operation.
                if (result && recordOperate && func != null)
                {
                    func.AddDrawLineXmlToStack(graphicsBase.CloudID, element.OuterXml);
                    newCollect.Add(graphicsBase.CloudID);
                }

                // A new line goes to newLines. Otherwise a Modified line goes to modifiedLines and
                // its flag is cleared even when cloud sync is off, so a later save no longer
                // reports it as modified.
                if (enableCloudSync && result && newLines != null)
                {
                    newLines[graphicsBase] = element.OuterXml;
                }
                else if (graphicsBase.Modified)
                {
                    if(enableCloudSync && modifiedLines != null)
                    {
                        modifiedLines[graphicsBase] = element.OuterXml;
                    }
                    graphicsBase.Modified = false;
                    if (recordOperate && func != null)
                    {
                        func.UpdateDrawLineHistoryXml(graphicsBase.CloudID, element.OuterXml);
                        modifiedCollect.Add(graphicsBase.CloudID);
                    }
                }
            }

            // Only one operation is recorded per call, and New wins, so a save that both creates
            // and modifies lines records only the creation.
            if (newCollect.Count > 0 && func != null)
            {
                func.AddDrawlineOperation(newCollect, OperationType.New);
            }
            else if (modifiedCollect.Count > 0 && func != null)
            {
                func.AddDrawlineOperation(modifiedCollect, OperationType.Modify);
            }
            try
            {
                // The config is written only when a config name can be derived from the path and
                // market and code can be parsed from it. Otherwise the document built above is
                // discarded.
                string configName = DrawLineCommon.GetConfigNameFromPath(fileName);
                if (!string.IsNullOrEmpty(configName))
                {                 
                    DrawLineXmlConfig config = ConvertFromXmlDocument(xmlDoc);
                    
                    string market = string.Empty;
                    string code = string.Empty;
                    string name = Path.GetFileName(fileName);
                    if (DrawLineCommon.GetMarketCodeFromPath(fileName, out market, out code))
                    {
                        SaveDrawLineConfig(market, code, name, config);
                    }
                }
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "SaveGraphicsToXmlFile_ConfigService", "");
            }
        }

        /// <summary>
        /// Moves a security's folder from the name security.ToString() to Market_Code. If both
        /// folders exist, the old one is deleted with its contents and the new one kept. Without an
        /// old folder, the new one is created only when needCreateNewFolder is set. The new path is
        /// returned either way, whether or not it exists.
        /// </summary>
        private string RenameDirectory(Security security, bool needCreateNewFolder)
        {
            lock (_objLock)
            {
                string oldPath = DrawLineCommon.DrawLineFolder + "\\" + security.ToString();
                string newPath = DrawLineCommon.DrawLineFolder + "\\" + security.Market.ToString() + "_" + 
                    security.Code.ToString();
                if (Directory.Exists(oldPath))
                {
                    if (!Directory.Exists(newPath))
                    {
                        Directory.Move(oldPath, newPath);
                    }
                    else
                    {
                        Directory.Delete(oldPath, true);
                    }
                }
                else if (needCreateNewFolder)
                {
                    if (!Directory.Exists(newPath))
                    {
                        Directory.CreateDirectory(newPath);
                    }
                }

                return newPath;
            }
        }

        /// <summary>
        /// Derives a chart's three paths: the period file from GetPeriodID(false), an older-format
        /// file from the kline period for candle charts or a fixed name otherwise, and the
        /// cross-period file. Each name gets _IndicatorKey when a key is set, then .xml. For
        /// example, period id P and key K in folder F give F\P_K.xml and F\crossperiod_K.xml.
        /// </summary>
        private void GetFilePath(DrawLineChartFunction func, bool needCreateNewFolder, out string oldFullPath, out string fullPath, out string crossPeriodfullPath)
        {
            string path = RenameDirectory(func.CurrentSecurity, needCreateNewFolder);
            string fileName = func.GetPeriodID(false);
            string oldFileName = func.IsCandle() ? func.DataProvider.CandleDataCollection.KlinePeriod.GetRealId().ToString() + "_C09C8" : "8192_109c8";
            string corssFileName = CROSSFILENAME;

            if (!string.IsNullOrEmpty(func.IndicatorKey))
            {
                fileName = fileName + "_" + func.IndicatorKey + ".xml";
                oldFileName = oldFileName + "_" + func.IndicatorKey + ".xml";
                corssFileName = corssFileName + "_" + func.IndicatorKey + ".xml";
            }
            else
            {
                fileName += ".xml";
                oldFileName += ".xml";
                corssFileName += ".xml";
            }
            fullPath = path + "\\" + fileName;
            oldFullPath = path + "\\" + oldFileName;
            crossPeriodfullPath = path + "\\" + corssFileName;
        }

        /// <summary>
        /// Fetches the given line IDs and, on service code 0, applies them on the UI thread. Invoke
        /// runs synchronously, so the task completes only after the chart is updated. Non-zero
        /// codes are only logged.
        /// </summary>
        private async Task DownloadLinesFromCloud(string market, string code, string period, string page, 
            List<long> downloadLines)
        {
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
                        LogHelper.Quote.LogWarn($"Download drawline data error! Code = {drawlineDownload.Code}");
                    }
                }
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "DownloadLinesFromCloud", "");
            }
        }

        /// <summary>
        /// Applies downloaded lines to the first visible chart whose market, code, period and page
        /// match, then stops. Each line replaces any graphic with the same cloud ID, takes the
        /// server ID, resets its history stack to the downloaded XML and records its version. The
        /// chart is then redrawn and saved with sync off and updateOtherChartFunction set, which
        /// publishes DrawlineUpdated. All new versions are persisted in one write.
        /// </summary>
        private void InsertDownloadLinesToChartFunction(string period, string page, DownloadLineResponseData downloadLines)
        {       
            if (downloadLines.LineList.Count == 0)
            {
                return;
            }
            if (string.IsNullOrEmpty(page))
            {
                return;
            }
            Dictionary<long, long> downloadVersions = new Dictionary<long, long>();
            foreach (DrawLineChartFunction func in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                if (!func.CurrentCanvas.IsVisible)
                {
                    continue;
                }

                string market = func.CurrentSecurity.Market.ToString();
                string code = func.CurrentSecurity.Code.ToString();
                string perodId = func.GetPeriodID(true);
                string pageStr = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);

                if (downloadLines.Market == market &&
                        downloadLines.Code == code && pageStr == page && period == perodId)
                {
                    DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar(func);
                    List<DateTime> dtList = func.GetAllCandleDateTimes(out double interval, out DateTime endTime, out int lastCandleIndex);

                    // One XmlDocument is reused: LoadXml replaces its content for each line, and
                    // FirstChild is taken as the line element.
                    XmlDocument xmlDoc = new XmlDocument();
                    foreach (DownloadLineModel item in downloadLines.LineList)
                    {
                        xmlDoc.LoadXml(item.LineXmlData);
                        if (xmlDoc.HasChildNodes && xmlDoc.FirstChild != null)
                        {
                            GraphicsBase graphicsItem = DrawLineCommon.GetDrawLineFromXml(func, xmlDoc.FirstChild,
                                dtList, interval, endTime, lastCandleIndex);
                            if (graphicsItem != null)
                            {
                                GraphicsBase old = func.GraphicsList.Find(x => x.CloudID == item.ID);
                                if (old != null)
                                {
                                    func.GraphicsList.Remove(old);                         
                                }
                                graphicsItem.CloudID = item.ID;
                                func.GraphicsList.Add(graphicsItem);

                                if (func.DrawLineHistoryXml.ContainsKey(item.ID))
                                {
                                    func.DrawLineHistoryXml[item.ID].Clear();
                                    func.DrawLineHistoryXml[item.ID].Push(item.LineXmlData);
                                }
                                else
                                {
                                    func.AddDrawLineXmlToStack(item.ID, item.LineXmlData);
                                }

                                long version;
                                if (long.TryParse(item.Version, out version))
                                {
                                    _versionDic[item.ID] = version;
                                    downloadVersions[item.ID] = version;
                                }
                            }
                        }
                    }
                    func.OperationRecord.Clear();
                    func.RefreshDrawing();
                    SaveDataToXml(func, true, false, false);
                    break;
                }
            }

            if (downloadVersions.Count > 0)
            {
                SetVersions(downloadVersions);
            }
        }

        /// <summary>
        /// Uploads new lines once the ID pool holds enough IDs; if the pool cannot be topped up,
        /// nothing is sent. Up to DrawlineRequestBatchSize lines go in one request and more are
        /// split. For example, a batch size of 50 and 120 lines give 3 requests of 50, 50 and 20,
        /// each after a 300 ms pause. Success means at least one request succeeded. With needSave,
        /// success deletes the old-format file and rewrites period and cross-period data on the UI
        /// thread from graphics that now carry their assigned IDs.
        /// </summary>
        private async Task UploadNewLines(List<GraphicsBase> graphicsList, string oldFullPath, string fullPath, string crossPeriodfullPath,
            string market, string code, string period, string page, Dictionary<GraphicsBase, string> uploadLines, bool needSave)
        {
            if (uploadLines.Count == 0 || string.IsNullOrEmpty(page))
            {
                return;
            }

            if (!await DownloadNewLineIDs(uploadLines.Count))
            {
                return;
            }

            bool uploadSuccess = false;

            // Count < size + 1 is the same as count <= size.
            if (uploadLines.Count < DrawlineManager.GetInstance().DrawlineRequestBatchSize + 1)
            {
                uploadSuccess = await UploadNewlinesRequestAsync(market, code, period, page, uploadLines);
            }
            else
            {
                int skip = 0;
                int take = DrawlineManager.GetInstance().DrawlineRequestBatchSize;
                int count = (int)Math.Ceiling(uploadLines.Count / (double)take);
                for (int i = 0; i < count; i++)
                {
                    Dictionary<GraphicsBase, string> groups = uploadLines.Skip(skip).Take(take).ToDictionary(x => x.Key, x => x.Value);
                    skip += take;

                    await Task.Delay(REQUESTDELAYTIME);

                    if (await UploadNewlinesRequestAsync(market, code, period, page, groups))
                    {
                        uploadSuccess = true;
                    }
                }
            }

            if (uploadSuccess && needSave)
            {
                if (File.Exists(oldFullPath))
                {
                    File.Delete(oldFullPath);
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    SaveGraphicsToXmlFile(null, graphicsList, fullPath, false, null, null, false, false);
                    SaveGraphicsToXmlFile(null, graphicsList, crossPeriodfullPath, true, null, null, false, false);
                });
            }
        }

        /// <summary>
        /// Takes one ID from the pool under its lock; returns false with id -1 when the pool is
        /// empty.
        /// </summary>
        private bool TryPopNewID(out long id)
        {
            lock (_newIDs)
            {
                if (_newIDs.Count > 0)
                {
                    id = _newIDs.Pop();
                    return true;
                }
                id = -1;
                return false;
            }
        }

        /// <summary>
        /// Builds and sends one new-line request. Lines with CloudID -1 take an ID from the pool;
        /// when the pool is empty they are left out of this request and keep -1. Cross-period lines
        /// are sent under CROSSPERIOD and the others under the chart's period. An empty or failed
        /// response flags every line of the batch as not uploaded under its current CloudID, so the
        /// next load re-queues it. Success merges the returned versions into local state.
        /// </summary>
        private async Task<bool> UploadNewlinesRequestAsync(string market, string code, string period, string page, Dictionary<GraphicsBase, string> uploadLines)
        {
            UploadNewLineRequest lineRequest = new UploadNewLineRequest();
            lineRequest.Market = market;
            lineRequest.Code = code;
            lineRequest.LineList = new List<UploadLineMode>();
            foreach (KeyValuePair<GraphicsBase, string> kv in uploadLines)
            {
                UploadLineMode mode = new UploadLineMode();
                if (kv.Key.CloudID == -1)
                {
                    if (TryPopNewID(out long newId))
                    {                     
                        kv.Key.CloudID = newId;
                    }
                    else
                    {
                        continue;
                    }
                }
                mode.ID = kv.Key.CloudID;
                if (kv.Key.IsCrossPeriodLine)
                {
                    mode.Period = CROSSPERIOD;
                }
                else
                {
                    mode.Period = period;
                }
                mode.Page = page;
                // LineType carries the graphic's ID property, an int, not its CloudID.
                mode.LineType = kv.Key.ID;
                mode.Source = 1;

                //防止本地ID被其他机器上传服务端时覆盖
                if (kv.Value.Contains(oldIDStr) && mode.ID != -1)
                {
                    // For example, with assigned ID 5012 the text ID="-1" becomes ID="5012".
                    string newId = "ID=\"" + mode.ID.ToString() + "\"";
                    mode.LineXmlData = kv.Value.Replace(oldIDStr, newId);
                }
                else
                {
                    mode.LineXmlData = kv.Value;
                }
                lineRequest.LineList.Add(mode);
            }

            Dictionary<long, string> idLists = await UploadNewLinesToCloudAsync(lineRequest);
            if (idLists == null || idLists.Count == 0)
            {               
                foreach (KeyValuePair<GraphicsBase, string> kv in uploadLines)
                {
                    SetNotUploadLineStatus(kv.Key.CloudID, true);
                }
                return false;
            }
            InsertNewLineInToMetaData(market, code, period, page, uploadLines, idLists);
            return true;
        }

        /// <summary>
        /// Queues a modify batch for the timer instead of sending it now. If a pending batch for
        /// the same market and code exists, each incoming line replaces the entry with the same ID,
        /// so only the newest XML per line is sent; otherwise the batch is added. Stop and Start
        /// around the merge restart the 500 ms countdown.
        /// </summary>
        private void UploadModifiedLines(string market, string code, string period, string page, Dictionary<GraphicsBase, string> modifiedLines)
        {
            if (modifiedLines.Count == 0 || string.IsNullOrEmpty(page))
            {
                return;
            }
            ModifiedLinesRequest lineRequest = GetModifiedUploadData(market, code, period, page, modifiedLines);
            if (lineRequest.LineList.Count == 0)
            {
                return;
            }
            _delayUploadTimer.Stop();
            bool finded = false;
            foreach (ModifiedLinesRequest item in _toBeUploadModifyLines)
            {
                if (item.Market == lineRequest.Market && item.Code == lineRequest.Code)
                {
                    finded = true;

                    foreach (ModifiedRequestData line in lineRequest.LineList)
                    {
                        ModifiedRequestData old = item.LineList.Find(x => x.ID == line.ID); ;
                        if (old != null)
                        {
                            item.LineList.Remove(old);
                        }
                        item.LineList.Add(line);
                    }
                }
            }

            if (!finded)
            {
                _toBeUploadModifyLines.Add(lineRequest);
            }
            _delayUploadTimer.Start();
        }

        /// <summary>
        /// Sends one queued modify batch, stores each returned version in memory and config, then
        /// patches the cached metadata. A returned version that does not parse is logged, and that
        /// line's stored version stays as it was.
        /// </summary>
        private async Task UploadModifiedLinesAsync(ModifiedLinesRequest lines)
        {
            try
            {
                Dictionary<long, string> idList = await UploadModifiedLinesToCloudAsync(lines);
                if (idList.Count > 0)
                {
                    foreach (KeyValuePair<long, string> kv in idList)
                    {
                        long temp;
                        if (long.TryParse(idList[kv.Key], out temp))
                        {
                            _versionDic[kv.Key] = temp;
                            SetVersion(kv.Key, temp);
                        }
                        else
                        {
                            LogHelper.Quote.LogError($"Modified line ID And version miss match, ID={kv.Key}!");
                        }
                    }
                    UpdateDrawlineMetaData(lines.Market, lines.Code, idList);
                }
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "UploadModifiedLinesAsync", "");
            }
        }

        /// <summary>
        /// Lines with CloudID -1 are skipped here; they still need an upload as new lines.
        /// </summary>
        private ModifiedLinesRequest GetModifiedUploadData(string market, string code, string period, string page, Dictionary<GraphicsBase, string> modifiedLines)
        {
            ModifiedLinesRequest lineRequest = new ModifiedLinesRequest();
            lineRequest.Market = market;
            lineRequest.Code = code;
            lineRequest.LineList = new List<ModifiedRequestData>();
            foreach (KeyValuePair<GraphicsBase, string> kv in modifiedLines)
            {
                string linePeriod = period;
                if (kv.Key.IsCrossPeriodLine)
                {
                    linePeriod = CROSSPERIOD;
                }
                if (kv.Key.CloudID != -1)
                {
                    ModifiedRequestData data = GetModifiedOneData(kv.Key.CloudID, linePeriod, page, kv.Key.ID, kv.Value);
                    if (data != null)
                    {
                        lineRequest.LineList.Add(data);
                    }
                    else
                    {
                        kv.Key.Modified = true;
                    }
                }
            }
            return lineRequest;
        }

        /// <summary>
        /// Sends the last known version with the change, or "-1" when none is known locally,
        /// together with the line's ID, group and XML.
        /// </summary>
        public ModifiedRequestData GetModifiedOneData(long id, string period, string page, int lineType, string xml)
        {
            ModifiedRequestData data = new ModifiedRequestData();
            data.ID = id;
            data.Period = period;
            data.Page = page;
            data.LineType = lineType;
            if (_versionDic.ContainsKey(id))
            {
                data.Version = _versionDic[id].ToString();
            }
            else
            {
                data.Version = "-1";
            }                
            data.LineXmlData = xml;
            return data;
        }

        /// <summary>
        /// Runs one delete batch. On success, a small delete patches the cached metadata directly
        /// and refetches it only when the patch fails, while the last batch of a large delete
        /// always refetches. On the last batch the uploading flags are cleared whether or not the
        /// request succeeded, so later loads and saves resume cloud sync.
        /// </summary>
        private async Task UploadDeleteLinesAsync(DeletelinesReuqest deleteLines, string securityKey, string securityCrossKey,
            bool largeData, bool lastBatch)
        {
            if (await UploadDeleteLinesRequest(deleteLines).ConfigureAwait(false))
            {
                if (!largeData)
                {
                    if (!DeleteDrawlineMetaData(deleteLines.Market, deleteLines.Code, deleteLines))
                    {
                        await DownloadDrawLineMetaData(deleteLines.Market, deleteLines.Code).ConfigureAwait(false);
                    }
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

        /// <summary>
        /// Fetches metadata for a security only when the cache has no key for it. The check repeats
        /// inside the async lock, so callers queued behind a fetch for the same key do not fetch
        /// again. DownloadDrawLineMetaData always leaves the key present, so this fetches at most
        /// once per key for as long as the key stays in the cache.
        /// </summary>
        internal async Task CheckDrawLineMetaData(string market, string code)
        {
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
        /// Reloads a chart's lines from storage and reconciles them with the cloud. It clears the
        /// chart's lists, then reads the old-format data, the period data and the cross-period
        /// data. For each it prefers the config store over the disk file when a config name can be
        /// derived, and it collects lines to upload and IDs to download. Uploads and downloads then
        /// run in the background, and downloads are skipped whenever anything needs uploading.
        /// </summary>
        internal void LoadGraphicsFromFile(DrawLineChartFunction func, bool requiredCloudSync)
        {
            try
            {
                if (func.CurrentSecurity == null || func.DataProvider == null)
                {
                    return;
                }

                DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar(func);
                func.GraphicsList.Clear();
                func.OperationRecord.Clear();
                func.DrawLineHistoryXml.Clear();
                GetFilePath(func, false, out string oldFullPath, out string fullPath, out string crossPeriodfullPath);

                Dictionary<GraphicsBase, string> needUploadLines = new Dictionary<GraphicsBase, string>();
                List<long> needDownloadLines = new List<long>();
                
                List<GraphicsBase> allGraphics = new List<GraphicsBase>();
                List<MetaDataLineModel> lineMetaDatas = new List<MetaDataLineModel>();
                string page = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                string market = func.CurrentSecurity.Market.ToString();
                string code = func.CurrentSecurity.Code.ToString();
                string period = func.GetPeriodID(true);
                bool findNeedDeleteLines = false;
                // The two keys differ in their last part: page for the period key, IndicatorKey
                // for the cross key. They must match the keys built in SaveDataToXml and passed to
                // DeleteChartDrawlines for the flags to line up.
                string securityKey = market + "_" + code + "_" + period + "_" + page;
                string securityCrossKey = market + "_" + code + "_" + CROSSPERIOD + "_" + func.IndicatorKey;

                // Sync is turned off for charts with no page, or while either uploading flag for
                // this chart is set.
                if (string.IsNullOrEmpty(page) || (UploadingStateDic.ContainsKey(securityKey) && UploadingStateDic[securityKey] ||
                    UploadingStateDic.ContainsKey(securityCrossKey) && UploadingStateDic[securityCrossKey]))
                {
                    requiredCloudSync = false;
                }

                string key = market + "_" + code;
                // Metadata for the chart's own period and page seeds both the download list and
                // the comparison list before any file is read. LoadGraphicsFromXml then strikes
                // IDs that are already current.
                if (requiredCloudSync && _allLinesMateDataDic.ContainsKey(key) && _allLinesMateDataDic[key] != null)
                {
                    MetaDataResponseData responseData = _allLinesMateDataDic[key].Find(x => x.Period == period && x.Page == page); ;

                    if (responseData != null && responseData.LineList.Count > 0)
                    {
                        foreach (MetaDataLineModel data in responseData.LineList)
                        {
                            needDownloadLines.Add(data.ID);
                            lineMetaDatas.Add(data);
                        }
                    }
                }

                // An empty config name means the disk file at that path is read instead of the
                // config store.
                string oldConfigName = DrawLineCommon.GetConfigNameFromPath(oldFullPath);
                string configName = DrawLineCommon.GetConfigNameFromPath(fullPath);

                // When a config name exists, the disk file is not read even if the config holds no
                // lines, because the file branch is an else-if.
                if (!string.IsNullOrEmpty(oldConfigName))
                {
                    DrawLineXmlConfig xmlConfig = AppService.ConfigAccessor.Get<DrawLineXmlConfig>(oldConfigName);
                    if (xmlConfig != null && xmlConfig.DrawLines != null && xmlConfig.DrawLines.Count > 0)
                    {
                        XmlDocument xmlDoc2 = ConvertToXmlDocument(xmlConfig);
                        LoadGraphicsFromXml(func, xmlDoc2, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, key, lineMetaDatas,
                            ref findNeedDeleteLines);
                    }
                }
                else if (File.Exists(oldFullPath))
                {
                    XmlDocument xmlDoc2 = new XmlDocument();
                    xmlDoc2.Load(oldFullPath);
                    LoadGraphicsFromXml(func, xmlDoc2, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, key, lineMetaDatas,
                        ref findNeedDeleteLines);
                }

                if (!string.IsNullOrEmpty(configName))
                {
                    DrawLineXmlConfig xmlConfig = AppService.ConfigAccessor.Get<DrawLineXmlConfig>(configName);
                    if (xmlConfig != null && xmlConfig.DrawLines != null && xmlConfig.DrawLines.Count > 0)
                    {
                        XmlDocument xmlDoc = ConvertToXmlDocument(xmlConfig);
                        LoadGraphicsFromXml(func, xmlDoc, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, key, lineMetaDatas,
                            ref findNeedDeleteLines);
                    }
                }
                else if (File.Exists(fullPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(fullPath);
                    LoadGraphicsFromXml(func, xmlDoc, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, key, lineMetaDatas,
                        ref findNeedDeleteLines);
                }

                // Lines dropped as deleted on the server are removed from storage by rewriting the
                // period data from allGraphics, which holds only kept lines. The flag is then
                // reset, so the cross-period rewrite below depends only on lines dropped from that
                // data.
                if (findNeedDeleteLines)
                {
                    if (File.Exists(oldFullPath))
                    {
                        File.Delete(oldFullPath);
                    }                  
                    SaveGraphicsToXmlFile(null, allGraphics, fullPath, false, null, null, false, false);
                    findNeedDeleteLines = false;
                }
                
                // Cross-period metadata is added only after the period data is read, so those
                // lines were checked against period metadata alone. A deputy chart takes the
                // cross-period group of its own page; other charts take the groups for either page
                // 109C8 or C09C8.
                if (requiredCloudSync && _allLinesMateDataDic.ContainsKey(key) && _allLinesMateDataDic[key] != null)
                {
                    if (func.IsDeputyChart)
                    {
                        MetaDataResponseData responseData = _allLinesMateDataDic[key].Find(x => x.Period == CROSSPERIOD && x.Page == page);

                        if (responseData != null && responseData.LineList.Count > 0)
                        {
                            foreach (MetaDataLineModel data in responseData.LineList)
                            {
                                needDownloadLines.Add(data.ID);
                                lineMetaDatas.Add(data);
                            }
                        }
                    }
                    else
                    {
                        List<MetaDataResponseData> responseDatas = _allLinesMateDataDic[key].FindAll(x => x.Period == CROSSPERIOD && (x.Page == "109C8" || x.Page == "C09C8"));
                        if (responseDatas != null)
                        {
                            foreach (MetaDataResponseData responseData in responseDatas)
                            {
                                if (responseData.LineList.Count > 0)
                                {
                                    foreach (MetaDataLineModel data in responseData.LineList)
                                    {
                                        needDownloadLines.Add(data.ID);
                                        lineMetaDatas.Add(data);
                                    }
                                }
                            }
                        }
                    }
                }

                string oldCrossConfigName = DrawLineCommon.GetConfigNameFromPath(crossPeriodfullPath);
                if (!string.IsNullOrEmpty(oldCrossConfigName))
                {
                    DrawLineXmlConfig xmlConfig = AppService.ConfigAccessor.Get<DrawLineXmlConfig>(oldCrossConfigName);
                    if (xmlConfig != null && xmlConfig.DrawLines != null && xmlConfig.DrawLines.Count > 0)
                    {
                        XmlDocument xmlDoc = ConvertToXmlDocument(xmlConfig);
                        LoadGraphicsFromXml(func, xmlDoc, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, key, 
                            lineMetaDatas, ref findNeedDeleteLines);
                    }
                }
                else if (File.Exists(crossPeriodfullPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(crossPeriodfullPath);
                    LoadGraphicsFromXml(func, xmlDoc, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, key,
                        lineMetaDatas, ref findNeedDeleteLines);
                }

                if (findNeedDeleteLines)
                {
                    SaveGraphicsToXmlFile(null, allGraphics, crossPeriodfullPath, true, null, null, false, false);
                }

                // Runs whether or not sync is required, after all three sources are loaded.
                func.SetCrossPeriodLineVisible();

                if (!requiredCloudSync)
                {
                    return;
                }

                // Both flags are raised before the task starts, so a load or save in the meantime
                // skips sync, and they are lowered when the upload returns.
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

                // Downloads start only when nothing is queued for upload.
                if (needDownloadLines.Count > 0 && needUploadLines.Count == 0)
                {
                    Task.Run(() =>
                    {
                        _ = DownloadLinesFromCloud(market, code, period, page, needDownloadLines);
                    });
                }
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "LoadGraphicsFromFile", "");
            }
        }

        /// <summary>
        /// Writes a chart's current lines to its period and cross-period storage, then optionally
        /// broadcasts the change and syncs it. After both writes, disk files that exist are
        /// converted and written over the matching config entries, and the old-format file is
        /// deleted. With sync on, new lines upload in the background without a follow-up save, and
        /// modified lines are queued for the timer. Sync is turned off under the same page and
        /// uploading-flag rule as in LoadGraphicsFromFile.
        /// </summary>
        internal void SaveDataToXml(DrawLineChartFunction func, bool updateOtherChartFunction, bool requiredCloudSync, bool recordOperate)
        {
            try
            {
                GetFilePath(func, true, out string oldFullPath, out string fullPath, out string crossPeriodfullPath);
                string market = func.CurrentSecurity.Market.ToString();
                string code = func.CurrentSecurity.Code.ToString();
                string period = func.GetPeriodID(true);
                string page = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                List<GraphicsBase> allGraphics = new List<GraphicsBase>();
                // Copying by index builds a separate list, so later changes to func.GraphicsList
                // do not affect the background upload below.
                for (int i = 0; i < func.GraphicsList.Count; i++)
                {
                    allGraphics.Add(func.GraphicsList[i]);
                }

                string securityKey = market + "_" + code + "_" + period + "_" + page;
                string securityCrossKey = market + "_" + code + "_" + CROSSPERIOD + "_" + func.IndicatorKey;

                if (string.IsNullOrEmpty(page) || (UploadingStateDic.ContainsKey(securityKey) && UploadingStateDic[securityKey] ||
                    UploadingStateDic.ContainsKey(securityCrossKey) && UploadingStateDic[securityCrossKey]))
                {
                    requiredCloudSync = false;
                }

                Dictionary<GraphicsBase, string> newLines = new Dictionary<GraphicsBase, string>();
                Dictionary<GraphicsBase, string> modifiedLines = new Dictionary<GraphicsBase, string>();
                // Both calls share newLines and modifiedLines, so one upload covers period and
                // cross-period lines together.
                SaveGraphicsToXmlFile(func, allGraphics, fullPath, false, newLines, modifiedLines, requiredCloudSync, recordOperate);
                SaveGraphicsToXmlFile(func, allGraphics, crossPeriodfullPath, true, newLines, modifiedLines, requiredCloudSync, recordOperate);


                try
                {
                    string configName = DrawLineCommon.GetConfigNameFromPath(fullPath);
                    if (!string.IsNullOrEmpty(configName))
                    {
                        DrawLineXmlConfig config = LoadDrawLineConfig(market, code, Path.GetFileName(fullPath));
                        if (config == null)
                        {
                            config = new DrawLineXmlConfig();
                        }
                        // A disk file, when present, replaces the config loaded above before it is
                        // stored again.
                        if (File.Exists(fullPath))
                        {
                            XmlDocument xmlDoc = new XmlDocument();
                            xmlDoc.Load(fullPath);
                            config = ConvertFromXmlDocument(xmlDoc);
                            SaveDrawLineConfig(market, code, Path.GetFileName(fullPath), config);
                        }
                    }

                    if (!string.IsNullOrEmpty(DrawLineCommon.GetConfigNameFromPath(crossPeriodfullPath)))
                    {
                        if (File.Exists(crossPeriodfullPath))
                        {
                            XmlDocument xmlDoc = new XmlDocument();
                            xmlDoc.Load(crossPeriodfullPath);
                            DrawLineXmlConfig config = ConvertFromXmlDocument(xmlDoc);
                            SaveDrawLineConfig(market, code, Path.GetFileName(crossPeriodfullPath), config);
                        }
                    }
                }
                catch (Exception exception)
                {
                    APMLogger.AddQuoteExceptionAndLocal(exception, "SaveDataToXml_ConfigService", "");
                }
                  
                if (File.Exists(oldFullPath))
                {
                    File.Delete(oldFullPath);
                }

                // Other charts receive DrawlineUpdated with this chart's hash code as the source.
                if (updateOtherChartFunction)
                {
                    DistributedEventBus.Instance.Publish(new DrawlineUpdated()
                    {
                        SrcChartHashcode = func.GetHashCode()
                    });
                }

                if (requiredCloudSync)
                {
                    // needSave is false here, so a successful upload does not rewrite storage.
                    Task.Run(() =>
                    {
                        UploadNewLines(allGraphics, oldFullPath, fullPath, crossPeriodfullPath, market, code, period, page, newLines, false);
                    });

                    UploadModifiedLines(market, code, period, page, modifiedLines);
                }
            }

            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "SaveDataToXml", "");
            }
        }

        /// <summary>
        /// Removes the given lines from their charts and builds one delete request per call for a
        /// single security. The first chart sets market and code, and charts of any other security
        /// are skipped entirely, including their local removal. Lines with a cloud ID are grouped
        /// into cross-period and period delete entries and dropped from any pending modify batch.
        /// Large deletions split into batches save only on the last batch and queue their requests
        /// for the timer; otherwise the request starts at once.
        /// </summary>
        public void DeleteChartDrawlines(Dictionary<DrawLineChartFunction, List<GraphicsBase>> removeGraphics, 
             string securityKey, string securityCrossKey, bool updateOtherChartFunction, bool largeData, bool lastBatch)
        {
            DeletelinesReuqest deleteLines = new DeletelinesReuqest();
            deleteLines.Lines = new List<DeleteRequestData>();
            foreach (KeyValuePair<DrawLineChartFunction, List<GraphicsBase>> kv in removeGraphics)
            {
                string market = kv.Key.CurrentSecurity.Market.ToString();
                string code = kv.Key.CurrentSecurity.Code.ToString();
                string period = kv.Key.GetPeriodID(true);
                string page = IndicatorKeyHelper.GetInditorID(kv.Key.IsCandle(), kv.Key.IndicatorKey);

                if (string.IsNullOrEmpty(deleteLines.Market) || string.IsNullOrEmpty(deleteLines.Code))
                {
                    deleteLines.Market = market;
                    deleteLines.Code = code;
                }

                if (deleteLines.Market == market && deleteLines.Code == code)
                {
                    List<long> ids = new List<long>();
                    List<long> crossperiodids = new List<long>();
                    foreach (var line in kv.Value)
                    {
                        // Local removal happens for every line, including those with CloudID -1,
                        // which never reach the server.
                        kv.Key.GraphicsList.Remove(line);
                        
                        // The pending modify batch for this security is looked up so that a queued
                        // change to a deleted line is taken out before it is uploaded.
                        ModifiedLinesRequest modifiedLines = null;
                        foreach (ModifiedLinesRequest item in _toBeUploadModifyLines)
                        {
                            if (item.Market == market && item.Code == code)
                            {
                                modifiedLines = item;
                                break;
                            }
                        }

                        if (line.CloudID != -1)
                        {
                            if (line.IsCrossPeriodLine)
                            {
                                crossperiodids.Add(line.CloudID);
                            }
                            else
                            {
                                ids.Add(line.CloudID);
                            }
                            if (modifiedLines != null && modifiedLines.LineList.Count > 0)
                            {
                                ModifiedRequestData data = modifiedLines.LineList.Find(x => x.ID == line.CloudID);
                                if (data != null)
                                {
                                    modifiedLines.LineList.Remove(data);
                                }
                            }
                        }                            
                    }

                    // With an empty page no delete entries are built, so the lines are removed
                    // only locally.
                    if (!string.IsNullOrEmpty(page))
                    {
                        if (crossperiodids.Count > 0)
                        {
                            deleteLines.Lines.Add(new DeleteRequestData()
                            {
                                Period = CROSSPERIOD,
                                Page = page,
                                IDs = crossperiodids,
                            });
                        }
                        if (ids.Count > 0)
                        {
                            deleteLines.Lines.Add(new DeleteRequestData()
                            {
                                Period = period,
                                Page = page,
                                IDs = ids,
                            });
                        }                       
                    }
                    // SaveDataToXml runs with sync off; the server side is handled by the delete
                    // request below.
                    if (!largeData || lastBatch)
                    {
                        kv.Key.RefreshDrawing();
                        SaveDataToXml(kv.Key, updateOtherChartFunction, false, false);
                    }
                   
                }
            }

            // With nothing to send, the uploading flags are released here, since no delete batch
            // will clear them later.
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
                // A cold Task<Task> is queued so the timer handler starts and awaits the batches
                // one by one with 300 ms gaps.
                _delayUploadTimer.Stop();
                Task task = new Task<Task>(() => UploadDeleteLinesAsync(deleteLines, securityKey, securityCrossKey, largeData, lastBatch));
                _deleteTasks.Enqueue(task);
                _delayUploadTimer.Start();
            }
            else
            {
                // Small deletes are sent at once on the thread pool, without waiting for the
                // timer.
                Task.Run(() =>
                {
                    UploadDeleteLinesAsync(deleteLines, securityKey, securityCrossKey, largeData, lastBatch);
                });
            }        
        }
   }
}

/*
 * Keeps the app's stock-alert state in one lazily created instance. It holds local alert
 * conditions read from a JSON file, cloud conditions and push records fetched through
 * CloudWarnController, and the merged lists the UI shows. Local conditions are evaluated against
 * quotes: a one-off real-time snapshot, then push subscriptions for securities with open alerts,
 * feed each WarnData's CalculatePushData. DataRefresh and RefreshWarnMsgData rebuild the merged
 * condition and message lists from cached cloud replies plus local entries, and events and handler
 * properties pass counts, bell icons and list changes to the UI. Start-up runs in order: the
 * constructor loads saved results, StartWatchAsync loads local conditions, and InitialCookie
 * configures the cloud protocol before the cloud lists are loaded on the UI dispatcher.
 */
using Domain.Shared.Const;
using Weldalio.Api.Quotes;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk.Warn;
using ImageType = Weldalio.Context.Misc.ImageType;
using WarnType = Weldalio.Sdk.Warn.WarnCondType;

namespace Weldalio.Sdk.StockWarn
{
    /// <summary>
    /// Only one instance can exist: the constructor is private and Instance creates the object on
    /// first use. Most members reach shared state through Instance.
    /// </summary>
    public class WarnController
    {
        /// <summary>
        /// Guards the first creation in Instance, so two threads that reach it at the same moment
        /// cannot build two controllers.
        /// </summary>
        private static readonly object _lockObject = new object();
        internal delegate void WarnMsgListUIRefreshHandler();
        /// <summary>
        /// Static, unlike the other events, so subscribers attach to the class itself.
        /// RefreshWarnMsgListUI raises it after the message data has been refreshed.
        /// </summary>
        internal static event WarnMsgListUIRefreshHandler OnWarnMsgListUIRefresh;

        internal delegate void WarnMsgListCountRefreshHandler(List<int> counts);
        /// <summary>
        /// Receives three counts in this order: all merged messages, unread ones, read ones, as
        /// built by RefreshWarnMsgListCount.
        /// </summary>
        internal event WarnMsgListCountRefreshHandler OnWarnMsgListCountRefresh;
        internal delegate void ReFreshAllTypeWarnListCountHandler(List<int> counts);
        /// <summary>
        /// Receives three counts in this order: all merged conditions, enabled ones, disabled ones.
        /// </summary>
        internal event ReFreshAllTypeWarnListCountHandler ReFreshAllTypeWarnListCount;
        internal delegate void RemoveWarnSecurityItemUIHandler(StockWarnSecurityListItem warnSecurityListItem);
        internal event RemoveWarnSecurityItemUIHandler RemoveWarnSecurityItemUIEvent;
        internal delegate void ReStartDataFeedHandler();
        internal event ReStartDataFeedHandler UIReStartDataFeed;
        internal delegate void ChangeIntoModifyModeHandler(StockWarnListData data);

        /// <summary>
        /// Cached count of disabled entries in CloudWarnAddDataList. Only DataRefresh and
        /// ChangeWarnStatus recalculate it, and ReFreshAllTypeWarnListCountMethod reports it as it
        /// stands.
        /// </summary>
        private int _disableWarnListCount;

        /// <summary>
        /// Enabled counterpart of _disableWarnListCount; both are always recalculated together.
        /// </summary>
        private int _enableWarnListCount;

        /// <summary>
        /// Set while the stored alerts could not be read back, so that a save does not replace the
        /// file with the empty list.
        /// </summary>
        private bool _warnLoadFailed;

        /// <summary>
        /// Guards _pushJobs. SubscribeRealTimeQuote replaces that list and
        /// ClearRealTimeQuotePushJobs stops and empties it, possibly from different threads.
        /// </summary>
        private readonly object _jobLock = new();

        /// <summary>
        /// One field set is used for the snapshot request, for the push subscription and for
        /// wrapping each push, so the rows handed to CalculatePushData carry these fields.
        /// </summary>
        private readonly QuoteField[] _listFields =
        {
            QuoteFields.security_name,
            QuoteFields.prev_close,
            QuoteFields.pre_settlement,
            QuoteFields.latest,
            QuoteFields.rise_percentage,
            QuoteFields.high,
            QuoteFields.low,
            QuoteFields.BLOCK_ACCER
        };

        /// <summary>
        /// Scratch list for HandlerFlashTick. It is cleared at the start of every tick, so each
        /// security is flashed at most once per tick.
        /// </summary>
        private readonly List<Security> _listFlashingSecurity = new ();

        /// <summary>
        /// Last successful push-record reply. A null reply from the cloud keeps the previous value,
        /// so local messages are still merged onto something.
        /// </summary>
        private List<StockWarnMessageSecurityListData> _cloudMessageData = new ();

        private List<StockWarnListData> _cloudWarnAddDataList = new ();

        /// <summary>
        /// Last successful cloud condition reply. DataRefresh reuses it when the cloud returns
        /// null.
        /// </summary>
        private List<WarnSecurityListData> _cloudWarnData = new ();

        private List<StockWarnMessageData> _cloudWarnResultDataList = new ();

        private Security curSecurity = Security.BadSecurity;

        private string id = string.Empty;

        /// <summary>
        /// Subscriptions currently delivering quote pushes. They are read and replaced only under
        /// _jobLock.
        /// </summary>
        private List<DataPushJob> _pushJobs = new ();

        public WarnController.StockWarnAddWarnShowHandler AddWarnShow { get; set; }

        internal List<WarnData> AddWarnDataList { get; set; } = new ();

        public List<Security> CloudWarnAddSecurities { get; private set; } = new ();

        /// <summary>
        /// 判断是否需要从界面发起刷新
        /// </summary>
        public bool IsNeedRefresh { get; set; } = true;

        internal AlertResultTriggerHandler AlertFlashingTriggered { get; set; }

        internal ChangeIntoModifyModeHandler ChangeIntoModifyMode { get; set; }

        public StockWarnChangeTabHandler ChangeOuterLayerTab { get; set; }

        internal List<StockWarnListData> CloudWarnAddDataList
        {
            get
            {
                return _cloudWarnAddDataList;
            }

            set
            {
                _cloudWarnAddDataList = value;
                // Assigning the list rebuilds the distinct security list. Adding to or removing
                // from the list in place does not, so both RemoveWarnData overloads also edit
                // CloudWarnAddSecurities directly.
                CloudWarnAddSecurities = value.Select(i => i.Security).Distinct().ToList();
            }
        }

        internal List<StockWarnMessageData> CloudWarnResultDataList
        {
            get
            {
                return _cloudWarnResultDataList;
            }

            set
            {
                _cloudWarnResultDataList = value;
                // Only assignment recomputes the unread-security list. Changing IsRead on an item
                // later leaves CloudWarnResultIsNotReadSecurities unchanged until the next
                // assignment.
                CloudWarnResultIsNotReadSecurities = _cloudWarnResultDataList.Where(i => !i.IsRead).Select(i => i.Security).Distinct().ToList();
            }
        }

        public List<Security> CloudWarnResultIsNotReadSecurities { get; private set; } = new ();

        public Security CurSecurity
        {
            get
            {
                return curSecurity;
            }

            set
            {
                // Bad securities are ignored, so CurSecurity keeps its last good value.
                // CurSecurityChanged fires for every good assignment, including a repeat of the
                // current value.
                if (Security.IsGood(value))
                {
                    curSecurity = value;
                    CurSecurityChanged?.Invoke(value);
                }
            }
        }

        public StockWarnSecurityChangedHandler CurSecurityChanged { get; set; }

        public int WeldalioWarnPushFrequency { get; set; }

        public WeldalioWarnPushSettingDto WeldalioWarnPushSettingDto { get; set; }

        public string Id
        {
            get
            {
                return id;
            }

            set
            {
                // Assigning the same id again changes nothing and raises no IdChanged.
                if (id == value)
                {
                    return;
                }

                id = value;
                IdChanged?.Invoke(value);
            }
        }

        public StockWarnIdChangedHandler IdChanged { get; set; }

        private static WarnController _current;

        public bool IsAuctionWarn { get; set; }

        public static WarnController Instance
        {
            get
            {
                // Double-checked locking. The outer test skips the lock once the instance exists.
                // The inner test stops a thread that waited on the lock from building a second
                // instance.
                if (_current == null)
                {
                    lock (_lockObject)
                    {
                        if (_current == null)
                        {
                            _current = new WarnController();
                        }
                    }
                }

                return _current;
            }
        }

        public bool IsWarnWindowOpend { get; set; }

        /// <summary>
        /// Bit mask in the form TransferWarnMode returns. The default 3 sets bits 1 and 2, which
        /// TransferWarnModeString writes as "0,1,1,1,alert,0" for an open status.
        /// </summary>
        public int LastWarnMode { get; set; } = 3;

        public long ResultCount { get; set; }

        public Security Security { get; set; }

        /// <summary>
        /// Server time captured once, when the single instance is built.
        /// </summary>
        public DateTime StartTime { get; private set; }

        /// <summary>
        /// Quote rows per security. The GetDefaultValue, GetLimit and
        /// GetPriceOrRisePencentLabelValue helpers read it for the Security property, not for
        /// CurSecurity.
        /// </summary>
        public Dictionary<Security, Dictionary<Field, object>> SecurityDataPool { get; internal set; } = new ();

        public Security UpdatingSecurity { get; set; } = Security.BadSecurity;

        /// <summary>
        /// Merged message groups: cloud push records, plus today's local results added by the
        /// WarnMessage overload of DataConvert. RefreshWarnMsgData rebuilds it.
        /// </summary>
        internal List<StockWarnMessageSecurityListData> WarnMsgList { get; set; } = new ();

        /// <summary>
        /// Local triggered results loaded from the result file. The WarnMessage overload of
        /// DataConvert removes entries that are not from today.
        /// </summary>
        internal List<WarnMessage> WarnResultDataList { get; set; } = new ();

        /// <summary>
        /// 交易预警列表使用
        /// </summary>
        public List<Security> SecurityList
        {
            get; set;
        } = new ();

        /// <summary>
        /// Merged condition groups, one per security. Each group holds cloud entries and, after
        /// DataConvert, local entries; DataRefresh rebuilds the list.
        /// </summary>
        internal List<WarnSecurityListData> WarnSecurityList { get; set; } =
            new ();

        /// <summary>
        /// 列表用来存放本地预警数据
        /// </summary>
        internal Dictionary<Security, List<WarnData>> WarnSecurityListToWarnResultDataList { get; set; } = new ();

        /// <summary>
        /// Raises Elapsed every 800 ms once ReFreshTitleBarAlert starts it for a red bell. Each
        /// tick runs HandlerFlashTick.
        /// </summary>
        public Timer WarnFlashingTimer { get; private set; }

        public AlertResultTriggerHandler WarnTriggered { get; set; }

        public int WarnListSortIndex { get; set; }

        public int WarnMessageSortIndex { get; set; }

        /// <summary>
        /// Runs on the first access to Instance. Saved results are read synchronously here, so
        /// LastWarnMode is set before any status change writes a mode string with it.
        /// </summary>
        private WarnController()
        {
            DeserializeResultJson();
            // A market change and the data center coming online both re-run the quote snapshot and
            // the resubscription for securities with open local alerts.
            DataService.MarketChanged += async (sender, e) => { await FetchRealTimeQuoteData(); };
            NewProtocol.DataCenter.Onlined += async () => { await FetchRealTimeQuoteData(); };
            // The auction flag is read once, here. QuotePush uses it to drop pushes between 9:15
            // and 9:29.
            IsAuctionWarn = ExtraWarnManger.instance.get_key_value("is_jihejingjia_warn") == "true";
            WarnFlashingTimer = new Timer(800);
            WarnFlashingTimer.Elapsed += HandlerFlashTick;
            StartTime = DataCenter.Current.ServerTimeV2;

            // Follows the app-wide focused security. The CurSecurity setter drops bad securities.
            Helpers.FocusSecurityChanged += delegate(Security code)
            {
                CurSecurity = code;
            };
        }

        /// <summary>
        /// Loads local conditions from disk, resolves them to securities and starts quotes for
        /// them. The await does not resume on the caller's context.
        /// </summary>
        public async Task StartWatchAsync()
        {
            await DeserializeWarnDataList().ConfigureAwait(false);
        }

        /// <summary>
        /// Only configures the cloud protocol; NotifyAfterInitialCookie then loads the cloud lists
        /// on the UI dispatcher.
        /// </summary>
        public void InitialCookie(string cookie)
        {
            InitCloudWarnProtocol(cookie);
        }

        /// <summary>
        /// Chooses the bell by precedence: an unread result for the security gives RED_BELL.
        /// Otherwise an enabled entry in the merged list gives GOLD_BELL. Otherwise the local alert
        /// list decides.
        /// </summary>
        public Weldalio.Context.Misc.ImageType GetBellType(Security sec)
        {
            if (Instance.CloudWarnResultDataList.Any(item => !item.IsRead && item.Security == sec))
            {
                return Weldalio.Context.Misc.ImageType.RED_BELL;
            }

            if (Instance.CloudWarnAddDataList.Where(data =>
                data.Security == sec).ToList().Any(item => item.WarnStatus))
            {
                return Weldalio.Context.Misc.ImageType.GOLD_BELL;
            }

            // Local alerts for this security, read from AddWarnDataList rather than from the
            // merged list.
            List<WarnData> logs = Instance.AddWarnDataList.Where((Func<WarnData, bool>)delegate(WarnData data)
                {
                    return data.Security == sec;
                })
                .ToList();
            // isAllClose stays true only when the security has no local entries: the first entry
            // that is not open clears it. So no entries give GRAY_BELL, and entries that are all
            // closed give NO_ALAR.
            bool isAllClose = true;
            foreach (var log in logs)
            {
                if (log.WarnStatus == WarnStatus.Open)
                {
                    return Weldalio.Context.Misc.ImageType.GOLD_BELL;
                }

                isAllClose = false;
            }

            if (isAllClose)
            {
                return Weldalio.Context.Misc.ImageType.GRAY_BELL;
            }

            return Weldalio.Context.Misc.ImageType.NO_ALAR;
        }

        /// <summary>
        /// A null security means any security. An unread result gives 2 even when enabled
        /// conditions exist; 1 needs an enabled entry in WarnSecurityList; anything else gives 0.
        /// </summary>
        public int GetInitShowTabType(Security security = null)
        {
            if (Instance.CloudWarnResultDataList.Any(item => !item.IsRead && (security == null || item.Security == security)))
            {
                return 2;
            }

            if (Instance.WarnSecurityList.SelectMany(i => i.StockWarnSingleDataList).Any(i => i.WarnStatus && (security == null || i.Security == security)))
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// 1 when any merged condition for any security is enabled, otherwise 0.
        /// </summary>
        public int GetWarnListShowType()
        {
            if (Instance.WarnSecurityList.SelectMany(i => i.StockWarnSingleDataList).Any(i => i.WarnStatus))
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// 1 when any merged message is unread, otherwise 0.
        /// </summary>
        public int GetWarnMessageShowType()
        {
            return Instance.CloudWarnResultDataList.Any(item => !item.IsRead) ? 1 : 0;
        }

        /// <summary>
        /// When the security has no group the chain yields null, and null == true is false, so the
        /// answer is false rather than an exception.
        /// </summary>
        public bool IsHasAbleWarn(Security code)
        {
            List<StockWarnListData> targetStockWarnListData =
                WarnSecurityList.FirstOrDefault(it => it.Security.Equals(code))?.StockWarnSingleDataList.ToList();

            return targetStockWarnListData?.Any(it => it.WarnStatus) == true;
        }

        /// <summary>
        /// Builds text for every bit set in warnMode, in the key order of
        /// WarnConstants.WarnModeMap. Each key must be fully contained in warnMode to count.
        /// </summary>
        internal static string GetTriggerModeText(int warnMode)
        {
            StringBuilder modeSb = new StringBuilder();
            foreach (int modeKey in WarnConstants.WarnModeMap.Keys)
            {
                if ((warnMode & modeKey) == modeKey)
                {
                    string text = Helpers.TryFindAppStringResource(WarnConstants.WarnModeMap[modeKey]);
                    modeSb.Append("+" + text);
                }
            }

            // A length above 1 means at least one key matched, since every match appends "+" and
            // its text. Removing index 0 drops the leading "+". Example: matches A and B give
            // "+A+B", then "A+B"; no match gives "--".
            if (modeSb.Length > 1)
            {
                modeSb.Remove(0, 1);
            }
            else
            {
                modeSb.Append("--");
            }

            return modeSb.ToString();
        }

        /// <summary>
        /// Switches the main widget to the quotation page, then runs the keyboard command that
        /// carries the new security against the main window.
        /// </summary>
        internal static void GoToQuotationPage(Security sec)
        {
            KeyboardElfResultCastArgs cmdArgs2 = new KeyboardElfResultCastArgs
            {
                new_security = sec
            };
            ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
            ((RoutedCommand)ConsoleCommands.keyboard_elf_result_cast.command).Execute(cmdArgs2, Application.Current.MainWindow);
        }

        /// <summary>
        /// True only for a non-empty string made entirely of ASCII letters. Digits, spaces or
        /// non-Latin letters give false.
        /// </summary>
        internal static bool StringIsAllEnch(string input)
        {
            Regex rx = new Regex(@"^[A-Za-z]+$");
            return rx.IsMatch(input);
        }

        internal static Tuple<int, WarnStatus> TransferWarnMode(string strMode)
        {
            int mode = 0;
            WarnStatus status = WarnStatus.Close;
            var modeArray = strMode.Split(',');
            // Only mode strings with at least six comma-separated slots are parsed; shorter input
            // yields mode 0 and a closed status. Slot 0 maps to bit 8, slot 1 to bit 1, slot 2 to
            // bit 2, slot 5 to bit 4, slot 3 is the open flag, and slot 4 is not read.
            if (modeArray.Length >= 6)
            {
                mode += (modeArray[0] == "1" ? 8 : 0);
                mode += (modeArray[1] == "1" ? 1 : 0);
                mode += (modeArray[2] == "1" ? 2 : 0);
                mode += (modeArray[5] == "1" ? 4 : 0);
                status = modeArray[3] == "1" ? WarnStatus.Open : WarnStatus.Close;
            }
            return new Tuple<int, WarnStatus>(mode, status);
        }

        /// <summary>
        /// bool.GetHashCode returns 1 for true and 0 for false, so each slot is "1" or "0".
        /// Example: mode 5 with status true gives "0,1,0,1,alert,1", which TransferWarnMode reads
        /// back as mode 5 and Open. Slot 4 always holds the literal alert.
        /// </summary>
        internal static string TransferWarnModeString(int mode, bool status = true)
        {
            return ((mode & 8) == 8).GetHashCode()
                + "," + ((mode & 1) == 1).GetHashCode()
                + "," + ((mode & 2) == 2).GetHashCode()
                + "," + status.GetHashCode().ToString()
                + ",alert,"
                + ((mode & 4) == 4).GetHashCode();
        }

        /// <summary>
        /// Find returns null when the security is absent, so it is added only once. The quote fetch
        /// is started without being awaited, so the method returns before the snapshot and
        /// resubscription finish.
        /// </summary>
        internal void AddSeccurityListItem(Security secur)
        {
            Security security = Instance.SecurityList.Find((Security item) => item == secur);
            if (security == null || Security.IsNullOrBad(security))
            {
                Instance.SecurityList.Add(secur);
            }

            FetchRealTimeQuoteData();
        }

        public void ChangeTab(int v)
        {
            ChangeOuterLayerTab?.Invoke(v);
        }

        /// <summary>
        /// Updates the shown entry first, then either the cloud record or the local WarnData,
        /// recounts and notifies. A cloud entry is changed through CloudWarnController and its
        /// local WarnData is left alone.
        /// </summary>
        internal async Task ChangeWarnStatus(StockWarnListData data, bool status)
        {
            data.WarnStatus = status;
            if (data.IsCloudWarn)
            {
                await CloudWarnController.Instance.ChangeCloudStockWarnStatus(data.DataItemDto.Id, status);
            }
            else
            {
                data.WarnData.WarnStatus = status ? WarnStatus.Open : WarnStatus.Close;
                // The stored mode string takes its bits from LastWarnMode, not from the entry's
                // own WarnMode, and puts the new status in slot 3.
                data.WarnData.Mode = TransferWarnModeString(Instance.LastWarnMode, status);
                // Remembered so that the next successful DataRefresh sends a bell update for this
                // security and then resets it.
                UpdatingSecurity = data.WarnData.Security;
            }

            // The enabled and disabled counts are recalculated here from the merged list.
            _enableWarnListCount = CloudWarnAddDataList.Count(i => i.WarnStatus);
            _disableWarnListCount = CloudWarnAddDataList.Count(i => !i.WarnStatus);
            ReFreshAllTypeWarnListCount?.Invoke(new List<int>
            {
                CloudWarnAddDataList.Count,
                _enableWarnListCount,
                _disableWarnListCount
            });
            // Tells WarnTriggered listeners which security changed. The NO_ALAR value is not the
            // computed bell for that security.
            Instance.WarnTriggered?.Invoke(new AlertEventArgs(data.Security, ImageType.NO_ALAR));
        }

        /// <summary>
        /// mode 0 clears every alert, 1 the enabled ones, any other value the disabled ones. Local
        /// alerts are removed at once and cloud alerts are deleted in one batch.
        /// </summary>
        internal async Task ClearAllStockWarn(int mode)
        {
            try
            {
                var delListIds = RemoveLocalWarnAndGetCloudWarnIdList(mode);
                if (delListIds.Count > 0)
                {
                    // If DeleteBatch throws, the per-security notifications below are skipped and
                    // the error is only logged and reported. The local lists have already been
                    // changed by then.
                    await CloudWarnController.Instance.DeleteBatch(delListIds.Select(p => p.cloudStockWarnId).ToList());
                    // 触发更新标的是否有预警状态的铃铛icon颜色
                    delListIds.ForEach(p => { Instance.WarnTriggered?.Invoke(new AlertEventArgs(p.security, ImageType.NO_ALAR)); });
                }
            }
            catch (Exception ex)
            {
                Logger.Error("一键清空异常:" + ex.Message + "，" + ex.StackTrace, true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(WarnController),
                    Business = nameof(ClearAllStockWarn),
                    Message = "一键清空"
                }, ex);
            }
        }

        /// <summary>
        /// 移除本地预警数据集合，返回云预警数据主键 id 和标的集合
        /// </summary>
        /// <param name="mode">状态</param>
        /// <returns>云预警数据主键 id 和标的集合</returns>
        private List<(string cloudStockWarnId, Security security)> RemoveLocalWarnAndGetCloudWarnIdList(int mode)
        {
            // The ToList copy matters: RemoveWarnData removes items from CloudWarnAddDataList
            // while this loop runs. Example: mode 2 keeps entries whose WarnStatus is false.
            var delListIds = CloudWarnAddDataList
                    .Where(i => mode == 0 ? true : i.WarnStatus == (mode == 1))
                    .ToList();

            List<(string cloudStockWarnId, Security security)> cloudStockWarnIdList = new();
            foreach (StockWarnListData stockWarnData in delListIds)
            {
                Instance.RemoveWarnData(stockWarnData);

                // Cloud entries are only collected here for the caller's batch delete. Local
                // entries also leave the local lists and the quote subscriptions at once, through
                // RemoveLocalWarn.
                if (stockWarnData.IsCloudWarn)
                {
                    cloudStockWarnIdList.Add((stockWarnData.DataItemDto.Id, stockWarnData.Security));
                    continue;
                }

                RemoveLocalWarn(stockWarnData.WarnData);
            }

            return cloudStockWarnIdList;
        }

        /// <summary>
        /// Stops every active push job and forgets it under the same lock that
        /// SubscribeRealTimeQuote uses to install new jobs. Null jobs are skipped.
        /// </summary>
        internal void ClearRealTimeQuotePushJobs()
        {
            lock (_jobLock)
            {
                foreach (var job in _pushJobs)
                {
                    job?.Stop();
                }

                _pushJobs.Clear();
            }
        }

        /// <summary>
        /// Wraps each local WarnData as a list item, groups the items by security, and merges the
        /// groups into WarnSecurityList. It works on a copy of the input.
        /// </summary>
        internal void DataConvert(List<WarnData> warnDatas)
        {
            List<WarnData> list = warnDatas.ToList();
            Dictionary<Security, List<StockWarnListData>> warnSecurityList = new Dictionary<Security, List<StockWarnListData>>();
            foreach (WarnData item in list)
            {
                StockWarnListData StockWarnListData =
                    new StockWarnListData
                    {
                        IsCloudWarn = false,
                        Security = item.Security,
                        Name = item.CodeName,
                        WarnType = item.warnType,
                        IndexText = GetIndexText(item),
                        TriggerModeText = GetTriggerModeText(item.WarnMode),
                        WarnStatus = item.WarnStatus == WarnStatus.Open,
                        WarnData = item
                    };
                // Groups the items by security, so several local alerts on one security end up in
                // one list.
                if (warnSecurityList.ContainsKey(StockWarnListData.Security))
                {
                    warnSecurityList[StockWarnListData.Security].Add(StockWarnListData);
                }
                else
                {
                    warnSecurityList.Add(StockWarnListData.Security, new List<StockWarnListData>() { StockWarnListData });
                }
            }

            foreach (var key in warnSecurityList.Keys)
            {
                // A group for the same security that is already in WarnSecurityList gets the local
                // items appended in place. Otherwise a new group holding only local items is
                // added.
                var localItem = WarnSecurityList.Where(i => i.Security == warnSecurityList[key].FirstOrDefault().Security);
                if (localItem.Any())
                {
                    localItem.FirstOrDefault().StockWarnSingleDataList.AddRange(warnSecurityList[key]);
                }
                else
                {
                    WarnSecurityList.Add(new WarnSecurityListData
                    {
                        Security = warnSecurityList[key].FirstOrDefault().Security,
                        Name = warnSecurityList[key].FirstOrDefault().Name,
                        StockWarnSingleDataList = warnSecurityList[key]
                    });
                }
            }
        }

        /// <summary>
        /// Rebuilds the merged condition list: the cloud conditions first, then the local
        /// conditions merged in, then counts and bell updates. Errors are logged and reported, not
        /// thrown.
        /// </summary>
        internal async Task DataRefresh()
        {
            try
            {
                /// 请求云预警条件列表
                List<WarnSecurityListData> warnConditionSecurity = await CloudWarnController.Instance.GetWarnConditionListData(null);
                // A null reply keeps the previous cloud list, so local entries are still merged
                // and shown.
                if (warnConditionSecurity != null)
                {
                    _cloudWarnData = warnConditionSecurity;
                }

                // Starts from a copy of the last cloud result, so the merge below does not add
                // items to the cached list itself. The inner per-security lists are still shared,
                // so local items left there by the last merge are taken out first.
                WarnSecurityList = _cloudWarnData.ToList();
                WarnSecurityList.ForEach(i => i.StockWarnSingleDataList.RemoveAll(d => !d.IsCloudWarn));

                /// 本地数据合并到云预警
                if (Instance.AddWarnDataList.Count > 0)
                {
                    DataConvert(Instance.AddWarnDataList);
                }

                /// 列表用来存放云预警和本地预警数据
                CloudWarnAddDataList = WarnSecurityList.SelectMany(i => i.StockWarnSingleDataList).ToList();
                _enableWarnListCount = CloudWarnAddDataList.Count(i => i.WarnStatus);
                _disableWarnListCount = CloudWarnAddDataList.Count(i => !i.WarnStatus);

                /// 刷新界面预警设置Tab统计数量
                ReFreshAllTypeWarnListCount?.Invoke(new List<int>
                {
                    CloudWarnAddDataList.Count,
                    _enableWarnListCount,
                    _disableWarnListCount
                });
            }
            catch (Exception ex)
            {
                Logger.Error("预警列表加载出现错误", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(WarnController),
                    Business = nameof(DataRefresh),
                    Message = "请求云数据并合并本地数据"
                }, ex);
                // On failure the method returns before any bell notification, and UpdatingSecurity
                // keeps its value for the next successful refresh.
                return;
            }

            /// 根据列表数据重新计算各标的icon
            if (Instance.WarnTriggered != null)
            {
                Instance.WarnTriggered.Invoke(new AlertEventArgs(UpdatingSecurity,
                    ImageType.NO_ALAR));
                Instance.ReFreshTitleBarAlert();
                UpdatingSecurity = Security.BadSecurity;
            }
        }

        /// <summary>
        /// The snapshot is awaited first, so each open local alert is evaluated once on current
        /// data. The subscription then replaces any earlier push jobs.
        /// </summary>
        internal async Task FetchRealTimeQuoteData()
        {
            await RequestRealTimeQuoteDataAsync();
            SubscribeRealTimeQuote();
        }

        /// <summary>
        /// Gives the default input for a cloud condition id. A string in the map is returned as it
        /// is. A QuoteField is looked up in the pool row for Security and formatted with the id.
        /// Every other case gives "0.00".
        /// </summary>
        internal string GetDefaultValue(int id)
        {
            string defaultValue = "0.00";
            if (Security == null || !SecurityDataPool.ContainsKey(Security))
            {
                return defaultValue;
            }

            Dictionary<Field, object> sourceData = SecurityDataPool[Security];
            if (WarnConstants.CloudWarnCondTypeMap.ContainsKey(id))
            {
                if (WarnConstants.CloudWarnCondTypeMap[id] is string)
                {
                    return WarnConstants.CloudWarnCondTypeMap[id] as string;
                }

                // A QuoteField entry whose value is missing from the pool row falls through to
                // "0.00".
                if (WarnConstants.CloudWarnCondTypeMap[id] is QuoteField &&
                    sourceData.TryGetValue(WarnConstants.CloudWarnCondTypeMap[id] as QuoteField, out var fieldValue))
                {
                    return FieldDataFormat(fieldValue, WarnConstants.CloudWarnCondTypeMap[id] as QuoteField, WarnType.None, id);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Local-condition counterpart of the id overload. It uses LocalWarnCondTypeMap and passes
        /// the type to FieldDataFormat, so GJSZ and GJXD defaults get one tick added or subtracted.
        /// </summary>
        internal string GetDefaultValue(WarnType type)
        {
            string defaultValue = "0.00";
            if (Security == null || !SecurityDataPool.ContainsKey(Security))
            {
                return defaultValue;
            }

            Dictionary<Field, object> sourceData = SecurityDataPool[Security];
            if (WarnConstants.LocalWarnCondTypeMap.ContainsKey(type))
            {
                if (WarnConstants.LocalWarnCondTypeMap[type] is string)
                {
                    return WarnConstants.LocalWarnCondTypeMap[type] as string;
                }

                if (WarnConstants.LocalWarnCondTypeMap[type] is QuoteField &&
                    sourceData.TryGetValue(WarnConstants.LocalWarnCondTypeMap[type] as QuoteField, out var fieldValue))
                {
                    return FieldDataFormat(fieldValue,
                        WarnConstants.LocalWarnCondTypeMap[type] as QuoteField, type);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// GJSZ or id 1 selects the upper limit and GJXD or id 2 the lower limit; the type is
        /// checked alongside the id. The result is null when Security is null or bad, has no pool
        /// row, neither case applies, or the limit field is absent.
        /// </summary>
        internal string GetLimitLabelValue(WarnType type = WarnType.None, int id = 0)
        {
            string labelText = string.Empty;
            if (Security.IsNullOrBad(Security) || !SecurityDataPool.ContainsKey(Security))
            {
                return null;
            }

            Dictionary<Field, object> sourceData = SecurityDataPool[Security];
            QuoteField quote;
            if (type == WarnType.GJSZ || id == 1)
            {
                quote = QuoteFields.upperlim;
                labelText = "涨停价：";
            }
            else if (type == WarnType.GJXD || id == 2)
            {
                quote = QuoteFields.lowerlim;
                labelText = "跌停价：";
            }
            else
            {
                return null;
            }

            if (sourceData.TryGetValue(quote, out var fieldValue))
            {
                string a = FieldDataFormat(fieldValue, quote);
                // A limit of zero, or any Hong Kong market, shows "--" in place of the formatted
                // price.
                if (fieldValue.ValueAsDouble() == 0 || Security.Market.IsOneOfHongkong())
                {
                    a = "--";
                }

                return labelText + a;
            }

            return null;
        }

        /// <summary>
        /// Same selection as GetLimitLabelValue, but returns only the formatted limit, without the
        /// label and without the "--" rule for zero or Hong Kong.
        /// </summary>
        internal string GetLimitValue(WarnType type = WarnType.None, int id = 0)
        {
            if (Security == null || !SecurityDataPool.ContainsKey(Security))
            {
                return null;
            }

            Dictionary<Field, object> sourceData = SecurityDataPool[Security];
            QuoteField quote;
            if (type == WarnType.GJSZ || id == 1)
            {
                quote = QuoteFields.upperlim;
            }
            else if (type == WarnType.GJXD || id == 2)
            {
                quote = QuoteFields.lowerlim;
            }
            else
            {
                return null;
            }

            if (!sourceData.TryGetValue(quote, out var fieldValue))
            {
                return null;
            }

            return FieldDataFormat(fieldValue, quote);
        }

        /// <summary>
        /// Builds the hint shown next to a user's input. For GJSZ and GJXD it gives the distance
        /// from the latest price in percent. For RZF and RDF it gives the price implied by a
        /// percentage of the previous close. Any other type or id gives null.
        /// </summary>
        internal string GetPriceOrRisePencentLabelValue(WarnType type = WarnType.None, int id = 0, double inputValue = 0)
        {
            if (Security.IsNullOrBad(Security) || !SecurityDataPool.ContainsKey(Security))
            {
                return null;
            }

            Dictionary<Field, object> sourceData = SecurityDataPool[Security];
            // NaN marks a price that is missing or bad; the IsBad checks below pick the "--" text
            // for it.
            double curPrice = double.NaN;
            double prevClosePrice = double.NaN;
            if (sourceData.TryGetValue(QuoteFields.latest, out var millPriceObj) && !millPriceObj.IsBad())
            {
                curPrice = millPriceObj.ValueAsDouble();
            }

            if (sourceData.TryGetValue(QuoteFields.prev_close, out var closePriceObj) && !closePriceObj.IsBad())
            {
                prevClosePrice = closePriceObj.ValueAsDouble();
            }

            if (type == WarnType.GJSZ || id == 1)
            {
                // Example: latest 10, input 11 gives (11 − 10) / 10 = 0.1, shown as "10.00" plus
                // the percent text. An input below the latest price gives "--".
                if (curPrice.IsBad() || inputValue < curPrice)
                {
                    return WarnConstants.GetWarnTypeTipText(WarnType.GJSZ) + "--" + WarnConstants.StrPresent;
                }

                double riseChange = (inputValue - curPrice) / curPrice;
                return WarnConstants.GetWarnTypeTipText(WarnType.GJSZ) + (riseChange * 100).ToString("F2") + WarnConstants.StrPresent;
            }

            if (type == WarnType.GJXD || id == 2)
            {
                // Example: latest 10, input 9 gives (10 − 9) / 10 = 0.1, shown as "10.00". An
                // input above the latest price gives "--".
                if (curPrice.IsBad() || inputValue > curPrice)
                {
                    return WarnConstants.GetWarnTypeTipText(WarnType.GJXD) + "--" + WarnConstants.StrPresent;
                }

                double dropChange = (curPrice - inputValue) / curPrice;
                return WarnConstants.GetWarnTypeTipText(WarnType.GJXD) + (dropChange * 100).ToString("F2") + WarnConstants.StrPresent;
            }

            if (type == WarnType.RZF || id == 3)
            {
                if (prevClosePrice.IsBad())
                {
                    return WarnConstants.GetWarnTypeTipText(WarnType.RZF) + "--";
                }

                // Example: previous close 10 and input 5 give 10 × 1.05 = 10.50.
                double riseValue = prevClosePrice * (1 + inputValue / 100);
                return WarnConstants.GetWarnTypeTipText(WarnType.RZF) + riseValue.ToString("F2");
            }

            if (type == WarnType.RDF || id == 4)
            {
                if (prevClosePrice.IsBad())
                {
                    return WarnConstants.GetWarnTypeTipText(WarnType.RDF) + "--";
                }

                // Example: previous close 10 and input 5 give 10 × 0.95 = 9.50.
                double dropValue = prevClosePrice * (1 - inputValue / 100);
                return WarnConstants.GetWarnTypeTipText(WarnType.RDF) + dropValue.ToString("F2");
            }

            return null;
        }

        internal int GetResultIsNotReadCount()
        {
            return CloudWarnResultDataList.Count(i => !i.IsRead);
        }

        // 播放自定义音频用
        internal void PlayAlarm()
        {
            // Plays alert.wav from res/AlerSound under the application base directory. Load reads
            // the file synchronously before Play, a failure is logged and reported instead of
            // thrown, and the player is disposed in every case.
            string BaseDir = AppDomain.CurrentDomain.BaseDirectory;
            SoundPlayer player = new ();
            try
            {
                player.SoundLocation = BaseDir + "res/AlerSound/alert.wav";
                player.Load();
                player.Play();
            }
            catch (Exception e)
            {
                Logger.Warning("预警警铃播放失败" + e.StackTrace, true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(WarnController),
                    Business = nameof(PlayAlarm),
                    Message = "播放警报音频"
                }, e);
            }
            finally
            {
                player.Dispose();
            }
        }

        /// <summary>
        /// Reports the cached counts without recalculating them, then refreshes the title-bar bell.
        /// </summary>
        internal void ReFreshAllTypeWarnListCountMethod()
        {
            ReFreshAllTypeWarnListCount?.Invoke(new List<int>
            {
                CloudWarnAddDataList.Count,
                _enableWarnListCount,
                _disableWarnListCount
            });
            ReFreshTitleBarAlert();
        }

        /// <summary>
        /// Unread results always give RED_BELL. Otherwise GOLD_BELL when any merged condition is
        /// enabled and GRAY_BELL when none is.
        /// </summary>
        internal void ReFreshTitleBarAlert()
        {
            ImageType targetType;
            if (Instance.WarnSecurityList.SelectMany(i => i.StockWarnSingleDataList).Any(i => i.WarnStatus))
            {
                targetType = Instance.CloudWarnResultDataList.Any(i => !i.IsRead) ? ImageType.RED_BELL : ImageType.GOLD_BELL;
            }
            else
            {
                targetType = Instance.CloudWarnResultDataList.Any(i => !i.IsRead) ? ImageType.RED_BELL : ImageType.GRAY_BELL;
            }

            // The event carries BadSecurity, not a particular security, together with the chosen
            // bell.
            Instance.WarnTriggered?.Invoke(new AlertEventArgs(Security.BadSecurity, targetType));
            // The flash timer is only started here, and not started again when it is already
            // running.
            if (targetType == ImageType.RED_BELL && !Instance.WarnFlashingTimer.Enabled)
            {
                Instance.WarnFlashingTimer.Start();
            }
        }

        /// <summary>
        /// Rebuilds the merged message list: cloud push records, today's local results, then read
        /// flags carried over from the previous list. Errors are logged and reported, not thrown.
        /// </summary>
        internal async Task RefreshWarnMsgData()
        {
            try
            {
                /// 请求云预警推送历史
                List<StockWarnMessageSecurityListData> warnMessageSecurity = await CloudWarnController.Instance.GetPushRecords();
                if (warnMessageSecurity != null)
                {
                    _cloudMessageData = warnMessageSecurity;
                }

                // Copy of the cached list, so adding local groups does not grow _cloudMessageData.
                // The group objects inside are still the cached ones.
                WarnMsgList = _cloudMessageData.ToList();

                /// 本地数据合并到云预警
                if (Instance.WarnResultDataList.Count > 0)
                {
                    // Calls the WarnMessage overload, which also removes results that are not from
                    // today from WarnResultDataList.
                    DataConvert(Instance.WarnResultDataList);
                }

                /// 不是第一次监听事件且不是清空操作以后,对已读/未读做显示上的兼容性处理
                if (CloudWarnResultDataList.Count > 0)
                {
                    // Must run before the assignment below. It copies IsRead from the previous
                    // merged list onto the fresh items, and the assignment then replaces that
                    // list.
                    UpdateCloudWarnMsgReadStatus();
                }

                /// 列表用来存放云预警和本地预警结果数据
                CloudWarnResultDataList = WarnMsgList.SelectMany(i => i.StockWarnMessageDataList).ToList();
            }
            catch (Exception ex)
            {
                Logger.Error("预警消息列表加载出现错误", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(WarnController),
                    Business = nameof(RefreshWarnMsgData),
                    Message = "重新请求云数据并进行一系列处理来进行数据刷新"
                }, ex);
                return;
            }

            // After a successful refresh, any unread message sends a red bell with no particular
            // security. The title-bar bell is recomputed either way.
            if (CloudWarnResultDataList.Any(i => !i.IsRead) && (Instance.WarnTriggered != null))
            {
                Instance.WarnTriggered.Invoke(new AlertEventArgs(Security.BadSecurity, ImageType.RED_BELL));
            }

            Instance.ReFreshTitleBarAlert();
        }

        /// <summary>
        /// The UI event goes through RefreshWithoutLagging rather than being raised directly, after
        /// the data refresh has finished.
        /// </summary>
        internal async Task RefreshWarnMsgList()
        {
            await RefreshWarnMsgData();
            RefreshWithoutLagging.ExecuteCurrent(RefreshWarnMsgListUI, 1000, false);
        }

        /// <summary>
        /// Counts in the order total, unread, read, so total always equals unread plus read.
        /// </summary>
        internal void RefreshWarnMsgListCount()
        {
            OnWarnMsgListCountRefresh?.Invoke(new List<int>
            {
                CloudWarnResultDataList.Count,
                CloudWarnResultDataList.Count(i => !i.IsRead),
                CloudWarnResultDataList.Count(i => i.IsRead)
            });
        }

        /// <summary>
        /// Removes one local alert. It also drops the security from SecurityList when no other
        /// local alert uses it, and then stops or redoes the quote subscriptions. An empty
        /// AddWarnDataList makes it return at once.
        /// </summary>
        internal void RemoveLocalWarn(WarnData warnData)
        {
            if (Instance.AddWarnDataList.Count <= 0)
            {
                return;
            }

            Instance.AddWarnDataList.Remove(warnData);
            Security code = warnData.Security;
            // Looks for another local alert on the same security after the removal. Finding none
            // lets the security leave SecurityList.
            WarnData relatedCodeData = Instance.AddWarnDataList.Find(
                (Predicate<WarnData>)delegate(WarnData item)
                {
                    return item.Security == code;
                }
            );
            Security security = Instance.SecurityList.Find((Security item) => item == code);
            if (!Security.IsNullOrBad(security) && Instance.WarnSecurityListToWarnResultDataList.ContainsKey(security))
            {
                Instance.WarnSecurityListToWarnResultDataList[security].Remove(warnData);
            }

            if (relatedCodeData == null && !Security.IsNullOrBad(security))
            {
                Instance.SecurityList.Remove(security);
            }

            // With no securities left, the push jobs are stopped. Otherwise the snapshot and
            // subscription are redone, without awaiting, for the remaining securities.
            if (Instance.SecurityList.Count == 0)
            {
                Instance.ClearRealTimeQuotePushJobs();
            }

            if (Instance.SecurityList.Count > 0)
            {
                Instance.FetchRealTimeQuoteData();
            }

            UpdatingSecurity = warnData.Security;
            Instance.WarnTriggered?.Invoke(new AlertEventArgs(code, ImageType.NO_ALAR));
        }

        internal void RemoveSecurityListItemUI(StockWarnSecurityListItem warnSecurityListItem)
        {
            RemoveWarnSecurityItemUIEvent?.Invoke(warnSecurityListItem);
        }

        /// <summary>
        /// Removes a whole security group from the merged lists and CloudWarnAddSecurities. It does
        /// not touch AddWarnDataList or any cloud record.
        /// </summary>
        internal void RemoveWarnData(WarnSecurityListData stockWarnSecurityListData)
        {
            bool isDeleted = false;
            if (WarnSecurityList.Contains(stockWarnSecurityListData))
            {
                WarnSecurityList.Remove(stockWarnSecurityListData);
                isDeleted = true;
            }

            // When the group was in WarnSecurityList it is already gone, so each entry only leaves
            // the merged list. Otherwise each entry goes through the single-entry overload, which
            // looks the group up by security.
            stockWarnSecurityListData.StockWarnSingleDataList.ForEach(stockWarnListData =>
            {
                if (!isDeleted)
                {
                    RemoveWarnData(stockWarnListData);
                }

                CloudWarnAddDataList.Remove(stockWarnListData);
            });

            if (Instance.CloudWarnAddSecurities.Contains(stockWarnSecurityListData.Security))
            {
                CloudWarnAddSecurities.Remove(stockWarnSecurityListData.Security);
            }
        }

        internal void RemoveWarnData(StockWarnListData stockWarnListData)
        {
            var tempList = WarnSecurityList.Where(i => i.Security == stockWarnListData.Security).ToList();
            if (tempList.Any())
            {
                // With more than one entry, only this entry leaves the group. With one entry, the
                // whole group is removed rather than left empty, and its security leaves
                // CloudWarnAddSecurities.
                if (tempList.FirstOrDefault().StockWarnSingleDataList.Count > 1)
                {
                    tempList.FirstOrDefault().StockWarnSingleDataList.Remove(stockWarnListData);
                }
                else
                {
                    WarnSecurityList.Remove(tempList.FirstOrDefault());
                    if (Instance.CloudWarnAddSecurities.Contains(tempList.FirstOrDefault()?.Security))
                    {
                        CloudWarnAddSecurities.Remove(tempList.FirstOrDefault().Security);
                    }
                }
            }

            CloudWarnAddDataList.Remove(stockWarnListData);
        }

        /// <summary>
        /// Refreshes the conditions, then tells the UI. The UI event fires even when DataRefresh
        /// failed, because DataRefresh catches its own errors.
        /// </summary>
        internal async Task ReStartDataFeed()
        {
            await DataRefresh();
            UIReStartDataFeed?.Invoke();
        }

        /// <summary>
        /// Writes every local alert. The flag stays set when DeserializeWarnDataList threw before
        /// its background read finished, and AddWarnDataList is empty at that point.
        /// </summary>
        internal void SerializeWarnDataJson()
        {
            if (_warnLoadFailed)
            {
                return;
            }

            string warnJsonString = JsonSerializer.Serialize(new WarnJson(Instance.AddWarnDataList));
            WarnManager.Instance.WriteJson(warnJsonString, WarnManager.WarnFileType.AlertList);
        }

        /// <summary>
        /// Unlike the alert list, results are written without any load check.
        /// </summary>
        internal void SerializeWarnResultJson()
        {
            string resultJsonString = JsonSerializer.Serialize(new ResultJson(Instance.WarnResultDataList));
            WarnManager.Instance.WriteJson(resultJsonString, WarnManager.WarnFileType.AlertResultList);
        }

        /// <summary>
        /// Feeds the snapshot rows to the local alerts. Only securities that are in SecurityList
        /// and have a non-null row in the reply are evaluated.
        /// </summary>
        private void CalculateWarnData(RealtimeReplyDataWithCache reply)
        {
            List<WarnData> relatedList = null;
            IEnumerable<Security> secs = SecurityList.Where((Security sec) =>
                reply.Data.ContainsKey(sec) && reply.Data[sec] != null);
            if (secs != null && secs.Any())
            {
                relatedList = AddWarnDataList.Where((WarnData item) =>
                            secs.Contains(item.Security)).ToList(); 
            }

            if (relatedList != null && relatedList.Any())
            {
                foreach (WarnData item in relatedList)
                {
                    Dictionary<Field, object> row = reply.Data[item.Security];
                    item.CalculatePushData(row);
                }
            }
        }

        /// <summary>
        /// Turns local results into message items, drops those not from today, groups them by
        /// security into WarnMsgList, then sets each group's latest time and sorts its entries.
        /// </summary>
        private void DataConvert(List<WarnMessage> warnMsgList)
        {
            Dictionary<Security, List<StockWarnMessageData>> warnSecurityList = new ();
            // The loop walks a copy because entries from other days are removed from warnMsgList,
            // the caller's list, during the loop.
            List<WarnMessage> list = warnMsgList.ToList();
            foreach (WarnMessage item in list)
            {
                StockWarnMessageData StockWarnMsgData =
                    new StockWarnMessageData
                    {
                        IsCloudWarn = false,
                        Security = new Security(Market.Parse(item.Stockmarket), item.StockCode),
                        MarketCode = item.Stockmarket,
                        Code = item.StockCode,
                        Name = item.StockName,
                        TouchTime = item.StrTime,
                        TouchText = item.Comment,
                        ResultType = item.ResultType
                    };
                // An entry whose time does not parse is skipped but stays in warnMsgList.
                if (DateTime.TryParse(StockWarnMsgData.TouchTime, out DateTime localPushTime))
                {
                    // Only the date part is compared with today, so any time earlier today keeps
                    // the entry.
                    if (new DateTime(localPushTime.Year, localPushTime.Month, localPushTime.Day) != DateTime.Today)
                    {
                        warnMsgList.Remove(item);
                        continue;
                    }

                    // Time strings shorter than 19 characters are rewritten in the 19-character
                    // yyyy/MM/dd HH:mm:ss form, so a time without seconds gains ":00".
                    if (DateTime.TryParse(StockWarnMsgData.TouchTime, out DateTime targetPushTime) && StockWarnMsgData.TouchTime?.Length < 19)
                    {
                        StockWarnMsgData.TouchTime = targetPushTime.ToString(@"yyyy\/MM\/dd HH:mm:ss");
                    }

                    if (!warnSecurityList.ContainsKey(StockWarnMsgData.Security))
                    {
                        warnSecurityList[StockWarnMsgData.Security] = new List<StockWarnMessageData>() { StockWarnMsgData };
                    }
                    else
                    {
                        warnSecurityList[StockWarnMsgData.Security].Add(StockWarnMsgData);
                    }
                }
            }

            foreach (var key in warnSecurityList.Keys)
            {
                var localItem = WarnMsgList.Where(i => i.Security == warnSecurityList[key].FirstOrDefault().Security);
                if (localItem.Any())
                {
                    localItem.FirstOrDefault().StockWarnMessageDataList.AddRange(warnSecurityList[key]);
                }
                else
                {
                    WarnMsgList.Add(new StockWarnMessageSecurityListData
                    {
                        Security = warnSecurityList[key].FirstOrDefault().Security,
                        Name = warnSecurityList[key].FirstOrDefault().Name,
                        DataDto = new WarnPushRecordDataDto(),
                        StockWarnMessageDataList = warnSecurityList[key]
                    });
                }
            }

            // For every group, including cloud-only groups, TouchTime becomes the greatest entry
            // time and entries are sorted newest first. Both steps compare the time strings as
            // text, so the order follows time only where the strings share one format.
            WarnMsgList.ForEach(i =>
            {
                i.TouchTime = i.StockWarnMessageDataList.Max(t => t.TouchTime);
                i.StockWarnMessageDataList = i.StockWarnMessageDataList.OrderByDescending(j => j.TouchTime).ToList();
            });
        }

        /// <summary>
        /// Loads the saved copy of the merged message list on a worker thread. Empty content, a
        /// parse error or a null result leaves CloudWarnResultDataList unchanged.
        /// </summary>
        private async Task DeserializeCloudWarnResultDataList()
        {
            List<StockWarnMessageData> cloudWarnResultDataList =
                await Task.Run(() =>
                {
                    try
                    {
                        string jsonString = WarnManager.Instance.ReadJson(WarnManager.WarnFileType.CloudWarnResultDataList);
                        if (jsonString.Length > 0)
                        {
                            JsonSerializerOptions options =
                                new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                            return JsonSerializer.Deserialize<List<StockWarnMessageData>>(jsonString, options);
                        }
                    }
                    catch (Exception ex)
                    {
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                            new WidgetStatisticInfo()
                            {
                                WidgetName = nameof(WarnController),
                                Business = nameof(DeserializeCloudWarnResultDataList),
                                Message = "初始化本地股票预警数据"
                            },
                            ex);
                    }

                    return null;
                });

            if (cloudWarnResultDataList != null)
            {
                // Assigned through the property, so the unread-security list is rebuilt as well.
                Instance.CloudWarnResultDataList = cloudWarnResultDataList;
            }
        }

        /// <summary>
        /// Clears WarnResultDataList first, so an empty file or a parse error leaves no results.
        /// LastWarnMode is taken from the file even when its results are from another day.
        /// </summary>
        private void DeserializeResultJson()
        {
            string jsonString = WarnManager.Instance.ReadJson(WarnManager.WarnFileType.AlertResultList);
            WarnResultDataList.Clear();
            if (jsonString.Length <= 0)
            {
                return;
            }

            try
            {
                JsonSerializerOptions options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                };
                ResultJson rj = JsonSerializer.Deserialize<ResultJson>(jsonString, options);
                Tuple<int, WarnStatus> modeStatus = TransferWarnMode(rj.Mode);
                LastWarnMode = modeStatus.Item1;
                // The results are loaded only when Del parses to exactly today's midnight. A value
                // with a time part other than 00:00 counts as another day, and a value that does
                // not parse is reported like any other error.
                if (DateTime.Parse(rj.Del).Equals(DateTime.Today))
                {
                    foreach (ResultJsonData data in rj.Data)
                    {
                        WarnMessage warnMessageData = new WarnMessage(data);
                        WarnResultDataList.Add(warnMessageData);
                    }
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo()
                    {
                        WidgetName = nameof(WarnController),
                        Business = nameof(DeserializeResultJson),
                        Message = "初始化本地股票预警结果数据"
                    },
                    ex);
            }

        }

        /// <summary>
        /// 列表用来存放本地预警数据
        /// </summary>
        private async Task DeserializeWarnDataList()
        {
            // Clears both local lists and loads them again from the alert file. SecurityList and
            // WarnSecurityListToWarnResultDataList are added to, not cleared. Errors are logged
            // and reported.
            try
            {
                WarnSecurityList.Clear();
                AddWarnDataList.Clear();
                // Stays set until the background read completes. If that work throws, the flag
                // remains set and SerializeWarnDataJson leaves the file alone.
                _warnLoadFailed = true;

                (WarnJson warnjson, SearchLikeSecurityReplyData searchLikeSecurityReplyData) = await Task.Run(async () =>
                {
                    HashSet<string> workSecurityCodes = null;

                    /// 解决思路：获取文件路径并获取请求数据  ----->  转换获取的请求数据以及做相关处理   ------->  发送二次请求处理服务器数据拼接
                    string warnDatajson = WarnManager.Instance.ReadJson(WarnManager.WarnFileType.AlertList);
                    if (warnDatajson.Length <= 0)
                    {
                        return default((WarnJson warnjson, SearchLikeSecurityReplyData searchLikeSecurityReplyData));
                    }

                    JsonSerializerOptions options = new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    };
                    WarnJson warnjson = JsonHelper.DeserializeObjectByString<WarnJson>(warnDatajson, options);

                    if (warnjson == null)
                    {
                        return default((WarnJson warnjson, SearchLikeSecurityReplyData searchLikeSecurityReplyData));
                    }

                    // Codes are collected in a set, so each code is requested only once; empty
                    // codes are skipped.
                    workSecurityCodes = new HashSet<string>(warnjson.Data.Count + 2);
                    foreach (JsonData data in warnjson.Data)
                    {
                        if (data.DataInfo.StockCode.Length > 0)
                        {
                            workSecurityCodes.Add(data.DataInfo.StockCode);
                        }
                    }

                    if (warnjson == null || !warnjson.Data.Any())
                    {
                        return default((WarnJson warnjson, SearchLikeSecurityReplyData searchLikeSecurityReplyData));
                    }

                    // One fuzzy lookup for all codes; a code can match securities in more than one
                    // market.
                    var replyData = new SearchLikeSecurityReplyData(await NewProtocol.DataCenter.RequestFuzzySecurityV2(workSecurityCodes));
                    return (warnjson, replyData);
                });
                // Cleared whether the file was empty, parsed to null or fully read, because none
                // of those cases threw.
                _warnLoadFailed = false;

                if (warnjson == null || searchLikeSecurityReplyData == null)
                {
                    return;
                }

                foreach (JsonData data in warnjson.Data)
                {
                    // With several matches for a code, a Shanghai or Shenzhen A-share security is
                    // preferred; otherwise the first match is kept.
                    List<Security> workSecurity = searchLikeSecurityReplyData.securities.FindAll(sun => sun.Code.ToString() == data.DataInfo.StockCode);
                    Security currSecurity = Security.BadSecurity;
                    if (workSecurity != null && workSecurity.Count > 0)
                    {
                        currSecurity = workSecurity[0];
                        if (workSecurity.Count > 1)
                        {
                            Security securities = workSecurity.FirstOrDefault((Func<Security, bool>)delegate (Security code)
                            {
                                return code.Market.IsOneOfShanghaiShenzhenStockA();
                            });
                            if (!Security.IsNullOrBad(securities))
                            {
                                currSecurity = securities;
                            }
                        }
                    }

                    // Entries whose code resolves to no good security are not loaded.
                    if (!Security.IsNullOrBad(currSecurity))
                    {
                        WarnData warndata = new WarnData(data, currSecurity);
                        AddWarnDataList.Add(warndata);
                        // A true result starts a fresh list for the security; otherwise the entry
                        // is appended to the list already stored for it.
                        if (SecurityList.TryAddWithoutDuplicates(currSecurity))
                        {
                            WarnSecurityListToWarnResultDataList[currSecurity] = new List<WarnData> { warndata };
                        }
                        else
                        {
                            WarnSecurityListToWarnResultDataList[currSecurity].Add(warndata);
                        }
                    }
                }

                // Quotes are requested and subscribed only after every entry is loaded, since
                // GetWorkSecuritys reads SecurityList and AddWarnDataList.
                await FetchRealTimeQuoteData();
                Instance.ReFreshTitleBarAlert();
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Error($"DeserializeWarnDataList:{ex.Message}", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo()
                    {
                        WidgetName = nameof(WarnController),
                        Business = nameof(DeserializeWarnDataList),
                        Message = "初始化本地股票预警数据"
                    },
                    ex);
            }
        }

        /// <summary>
        /// Formats a pool value for display or as a default input. Prices use the security's
        /// decimal places, rise_percentage uses two decimals, and any other field gives "0.00".
        /// </summary>
        private string FieldDataFormat(object field_value, QuoteField field, WarnType warnType = WarnType.None, int id = 0)
        {
            if (field.Equals(QuoteFields.latest) || field.Equals(QuoteFields.upperlim) || field.Equals(QuoteFields.lowerlim))
            {
                double dblValue = field_value.ValueAsDouble();
                // A NaN latest price gives "0.00"; a NaN limit price gives "--".
                if (double.IsNaN(dblValue))
                {
                    if (!field.Equals(QuoteFields.upperlim) && !field.Equals(QuoteFields.lowerlim))
                    {
                        return "0.00";
                    }

                    return "--";
                }

                // Price decimals come from the security's profile, or 2 when Security is null or
                // bad.
                uint decimals = Security.IsNullOrBad(Security) ? 2 : collection_profile.GetCodeDecimal(Security);
                if (field.Equals(QuoteFields.latest))
                {
                    // GJSZ and GJXD move the latest price by one tick. Example: latest 12.34 with
                    // 2 decimals gives "12.35" for GJSZ and "12.33" for GJXD. Any other type falls
                    // through to the plain format below.
                    if (warnType != WarnType.None)
                    {
                        switch (warnType)
                        {
                            case WarnType.GJSZ:
                                return (dblValue + Math.Pow(10, -(int)decimals)).ToString("F" + (decimals).ToString());
                            case WarnType.GJXD:
                                return (dblValue - Math.Pow(10, -(int)decimals)).ToString("F" + (decimals).ToString());
                        }
                    }
                    else
                    {
                        // Ids 1 and 2 move the price by one tick like GJSZ and GJXD. Id 0 and any
                        // other id give the plain format.
                        switch (id)
                        {
                            case 1:
                                return (dblValue + Math.Pow(10, -(int)decimals)).ToString("F" + (decimals).ToString());
                            case 2:
                                return (dblValue - Math.Pow(10, -(int)decimals)).ToString("F" + (decimals).ToString());
                            case 0:
                                return (dblValue).ToString("F" + (decimals).ToString());
                        }
                    }
                }

                return dblValue.ToString("F" + (decimals).ToString());
            }

            // Example: rise 2.5 gives "2.51" for RZF; rise −2.5 gives |−2.5 − 0.01| = "2.51" for
            // RDF. A rise on the wrong side of zero, NaN, or any other type gives "1.00".
            if (field.Equals(QuoteFields.rise_percentage))
            {
                double dblValue = field_value.ValueAsDouble();
                string data = "1.00";//大于0

                if (warnType != WarnType.None)
                {
                    switch (warnType)
                    {
                        case WarnType.RZF:
                            data = dblValue > 0 ? (dblValue + 0.01).ToString("F2") : "1.00";
                            break;
                        case WarnType.RDF:
                            data = dblValue < 0 ? Math.Abs(dblValue - 0.01).ToString("F2") : "1.00";
                            break;
                    }
                }
                else
                {
                    switch (id)
                    {
                        case 3:
                            data = dblValue > 0 ? (dblValue + 0.01).ToString("F2") : "1.00";
                            break;
                        case 4:
                            data = dblValue < 0 ? Math.Abs(dblValue - 0.01).ToString("F2") : "1.00";
                            break;
                        case 0:
                            break;
                    }
                }
                return data;
            }
            return "0.00";
        }

        /// <summary>
        /// Joins the condition text, the value and a unit with no separator. GJSZ and GJXD use
        /// StrYuan, ZXGG uses no unit, and every other type uses StrPresent.
        /// </summary>
        private string GetIndexText(WarnData data)
        {
            string condTypeString = WarnConstants.GetWarnTypeResourceString(data.warnType);
            string unit;
            if (data.warnType == WarnType.GJSZ || data.warnType == WarnType.GJXD)
            {
                unit = WarnConstants.StrYuan;
            }
            else if (data.warnType == WarnType.ZXGG)
            {
                unit = string.Empty;
            }
            else
            {
                unit = WarnConstants.StrPresent;
            }

            return string.Join(string.Empty, condTypeString, data.value, unit);
        }

        /// <summary>
        /// Securities with at least one open local alert. Only these are requested and subscribed
        /// for quotes.
        /// </summary>
        private List<Security> GetWorkSecuritys()
        {
            return SecurityList.Where(item => AddWarnDataList.Find((WarnData data) => data.Security == item && data.WarnStatus == WarnStatus.Open) != null).ToList();
        }

        /// <summary>
        /// Evaluates the local alerts for the securities present in a push.
        /// </summary>
        private void HandlePushData(GenericSubscribePushData reply)
        {
            List<WarnData> relatedList = new List<WarnData>();
            IEnumerable<Security> secs = SecurityList.Where((Security sec) => reply.find_data_by_security(sec) != null);
            if (secs != null && secs.Any())
            {
                foreach (Security item in secs)
                {
                    // The per-security map is tried first. AddWarnDataList is scanned only when
                    // none of the matched securities has an entry in the map.
                    if (WarnSecurityListToWarnResultDataList.TryGetValue(item, out List<WarnData> data) == true)
                    {
                        relatedList.AddRange(data);
                    }
                }

                if (relatedList.Count == 0)
                {
                    relatedList = AddWarnDataList.Where(item => secs.Contains(item.Security)).ToList();
                }
            }

            if (relatedList != null && relatedList.Any())
            {
                foreach (WarnData item in relatedList)
                {
                    Dictionary<Field, object> row = reply.find_data_by_security(item.Security);
                    /// 手动赋值最新价，防止和股票详情赋值不一致出现icon不匹配的情况
                    row[QuoteFields.latest] = reply.find_data_by_security_and_field(item.Security, QuoteFields.latest);
                    item.CalculatePushData(row);
                }
            }
        }

        /// <summary>
        /// 定时闪烁（间隔800ms），使用_listFlashingSecurity规避已经闪烁过的标的
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandlerFlashTick(object sender, EventArgs e)
        {
            // Elapsed runs on a thread-pool thread here, because no synchronizing object is set,
            // so AlertFlashingTriggered handlers are called off the UI thread.
            _listFlashingSecurity.Clear();
            foreach (StockWarnMessageData messageData in Instance.CloudWarnResultDataList)
            {
                // Read messages are skipped, and a security already flashed in this tick is
                // skipped too, so each security gets at most one event per tick.
                if (messageData.IsRead || _listFlashingSecurity.Contains(messageData.Security))
                {
                    continue;
                }

                Instance.AlertFlashingTriggered?.Invoke(new AlertEventArgs(
                    messageData.Security,
                    ImageType.RED_BELL));
                _listFlashingSecurity.Add(messageData.Security);
            }
        }

        // 使用新协议库，对协议库中的预警相关接口进行第一次初始化
        private void InitCloudWarnProtocol(string cookie)
        {
            // An empty cookie stops initialisation, so the cloud lists are not loaded.
            if (string.IsNullOrEmpty(cookie))
            {
                Logger.Warning($"云预警协议层第一次初始化失败，cookie为空", true);
                return;
            }

            Dictionary<string, string> dict = new Dictionary<string, string>() { { "WarnCookie", cookie } };
            // The settings file is workspace/appsettings.json under the application base
            // directory. Without it, initialisation stops and the cloud lists are not loaded.
            string workingDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"workspace/appsettings.json");
            if (!File.Exists(workingDirectory))
            {
                Logger.Error("云预警配置文件不存在", true);
                TraceIDControl.Instance.AddTraceID(nameof(InitCloudWarnProtocol), 10000255, "云预警配置文件不存在");
                return;
            }
            ConfigurationManager.Instance.Init(dict, false, workingDirectory);

            string url = ConfigurationManager.Instance.Configuration["Warn:WarnUri"];
            // A configured URI is passed through HttpsManager.ConvertUrl and written back before
            // any cloud request.
            if (!string.IsNullOrEmpty(url))
            {
                /// URL中是http，且HttpClientFactory没有配http的BaseAddress
                ConfigurationManager.Instance.Configuration["Warn:WarnUri"] = HttpsManager.ConvertUrl(url);
            }

            string cookieStr = ConfigurationManager.Instance.Configuration["warnCookie"];
            Logger.Prompt($"云预警协议层第一次初始化后WarnCookie{(string.IsNullOrEmpty(cookieStr) ? "为空" : "已设置")}", true);

            // Loading the cloud lists is scheduled only while the configuration is non-null.
            if (ConfigurationManager.Instance.Configuration != null)
            {
                NotifyAfterInitialCookie();
            }
        }

        /// <summary>
        /// 当请求发送，数据返回后进行的操作
        /// </summary>
        private void NotifyAfterInitialCookie()
        {
            // Queued on the UI dispatcher; the order matters. Loading the saved message list first
            // fills CloudWarnResultDataList, so RefreshWarnMsgData takes its branch that keeps
            // read flags. Conditions follow, and the push setting comes last. Errors are caught
            // here because the queued delegate is an async void lambda.
            Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    await Instance.DeserializeCloudWarnResultDataList();
                    await Instance.RefreshWarnMsgData();
                    await Instance.DataRefresh();
                    await CloudWarnController.Instance.FirstPushSetting();
                }
                catch (Exception ex)
                {
                    Logger.Warning("预警相关数据初始化出错", true);
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                        new WidgetStatisticInfo()
                        {
                            WidgetName = nameof(WarnController),
                            Business = nameof(InitCloudWarnProtocol),
                            Message = "协议层第一次初始化一集列表数据初始化"
                        },
                        ex);
                }
            }));
        }

        private void QuotePush(DataPushJob push_job, DataResponse rsp_v2)
        {
            //股票预警新增！9点15-29之间无数据且盘中显示“--”
            if (IsAuctionWarn)
            {
                // Uses the local clock. From 9:15:00 to 9:29:59 pushes are dropped while
                // IsAuctionWarn is set.
                DateTime dt = DateTime.Now;
                if (dt.Hour == 9 && (dt.Minute >= 15 && dt.Minute <= 29))
                {
                    return;
                }
            }
            // The push is wrapped with the same field list as the subscription before the alerts
            // are evaluated.
            GenericSubscribePushData rsp = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _listFields);
            HandlePushData(rsp);
        }

        private void RefreshWarnMsgListUI()
        {
            OnWarnMsgListUIRefresh?.Invoke();
        }

        private async Task RequestRealTimeQuoteDataAsync()
        {
            // Does nothing when no security has an open local alert.
            List<Security> workSecurity = GetWorkSecuritys();
            if (workSecurity.Count == 0)
            {
                return;
            }

            RealtimeReplyDataWithCache reply =
                new RealtimeReplyDataWithCache(
                    await NewProtocol.DataCenter.RequestRealTimeV2WithCache(
                        workSecurity,
                        _listFields
                ),
                _listFields
            );

            CalculateWarnData(reply);
        }

        private void SubscribeRealTimeQuote()
        {
            // Earlier jobs are stopped first, so only the newest subscription set stays in
            // _pushJobs. With no security to watch, none remain.
            ClearRealTimeQuotePushJobs();
            List<Security> workSecurity = GetWorkSecuritys();
            if (workSecurity.Count == 0)
            {
                return;
            }

            IEnumerable<DataPushJob> jobList = NewProtocol.DataCenter.SubscribeRealtimeV2(workSecurity, _listFields);
            foreach (var job in jobList)
            {
                // Every job reports to QuotePush; the handler is attached before the jobs are
                // stored.
                job.Pushed += QuotePush;
            }

            lock (_jobLock)
            {
                _pushJobs = jobList.ToList();
            }
        }

        /// <summary>
        /// Copies read flags from the previous merged list onto the fresh items. Cloud items match
        /// on TouchId. Local items match on time, security and result type, because they have no
        /// TouchId to compare. Items without a match keep their own flag.
        /// </summary>
        private void UpdateCloudWarnMsgReadStatus()
        {
            foreach (var item in WarnMsgList)
            {
                foreach (var messageData in item.StockWarnMessageDataList)
                {
                    if (messageData.IsCloudWarn)
                    {
                        var targetIsReadData = CloudWarnResultDataList.FirstOrDefault(k => k.IsCloudWarn && k.TouchId == messageData.TouchId);

                        if(targetIsReadData != null)
                        {
                            messageData.IsRead = targetIsReadData.IsRead;
                        }
                    }
                    else
                    {
                        var targetIsReadData = CloudWarnResultDataList.FirstOrDefault(k => !k.IsCloudWarn && k.TouchTime == messageData.TouchTime && k.Security == messageData.Security
                                                                                        && k.ResultType == messageData.ResultType);
                        if (targetIsReadData != null)
                        {
                            messageData.IsRead = targetIsReadData.IsRead;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delegate types for the handler properties above. These are plain properties, not events,
        /// so assigning one with = replaces any earlier handler.
        /// </summary>
        public delegate void StockWarnAddWarnShowHandler(Security security);
        public delegate void StockWarnChangeTabHandler(int index);
        public delegate void StockWarnHideWindowHandler();
        public delegate void StockWarnIdChangedHandler(string id);
        public delegate void StockWarnSecurityChangedHandler(Security security);
    }
}

/*
 * A singleton that turns pushed short-term market events into sound alerts, either a tone or
 * spoken text played through a VoicePlayer. The constructor loads the sound config, subscribes to
 * voice-setting and market-change events, and starts a 300 ms timer that fills in security names
 * for items queued on _pendingSecurityCodes. StartMonitoring loads settings and, depending on the
 * open options, the favourite list, block list and name cache, then subscribes push jobs.
 * VoiceSettingChanged reruns that whole path. Each push is turned into items, and FilterItems
 * decides which fired range identities apply; Screen then compares each item's Number, Gains or
 * Price with the checked thresholds. The favourite, block and new-stock lists are shared state,
 * and each is replaced as a whole by its own refresh event.
 */
using Weldalio.DataModel.Business;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Config;
using static Weldalio.UI.Theme;
using Weldalio.Util;

namespace Weldalio.Sdk.Service.WatchAssist
{
    public class WatchAssistService : IAsyncDisposable
    {
        /// <summary>
        /// The constructor is private and wrapped in Lazy, so there is one instance per process.
        /// Its side effects (event subscriptions and the name timer) run on the first access to
        /// Instance.
        /// </summary>
        private static readonly Lazy<WatchAssistService> _instance =
          new Lazy<WatchAssistService>(() => new WatchAssistService());

        /// <summary>
        /// 监控服务实例
        /// </summary>
        public static WatchAssistService Instance => _instance.Value; // 通过 Lazy<T>.Value 获取实例，首次调用 Value 时才创建实例

        /// <summary>
        /// Returns the same manager that every filter and mode check reads, so config changes made
        /// through it apply to the next push without a restart.
        /// </summary>
        public SoundConfigManager GetManager()
        {
            return _configManager;
        }

        /// <summary>
        /// Stays null until PlaySoundAsync first needs it. StopMonitoring and DisposeAsync only
        /// touch it when it is set.
        /// </summary>
        private VoicePlayer _voicePlayer;
        private SoundConfig _soundConfig;

        /// <summary>
        /// 语音配置管理器实例
        /// </summary>
        private readonly SoundConfigManager _configManager;

        /// <summary>
        /// 推送维护任务列表
        /// </summary>
        private readonly List<DataPushJob> _pushJobs = new();

        /// <summary>
        /// 自选股列表
        /// </summary>
        private List<Security> _myFavouriteList = new List<Security>();

        /// <summary>
        /// 新股列表
        /// </summary>
        public static List<Security> _newStockSecurity { get; set; } = new List<Security>();


        /// <summary>
        /// Filled by InitializeAsync and replaced again by OnBlockSecuritiesHandler. FilterItems
        /// reads it only when the block option is open.
        /// </summary>
        public List<Security>_blockStocksList { get; set; } = new List<Security>();

        /// <summary>
        /// 新股是否初始化
        /// </summary>
        private bool _isInitNewStock = false;

        /// <summary>
        /// 股票名称是否初始化
        /// </summary>
        private bool _isInitedStockName = false;

        /// <summary>
        /// 自选股是否初始化
        /// </summary>
        private bool _isInitedFavourite = false;

        /// <summary>
        /// 板块股票是否初始化
        /// </summary>
        private bool _isInitedBlock = false;

        /// <summary>
        /// 待请求的股票代码集合
        /// </summary>
        private readonly ConcurrentStack<WatchAssistItemData> _pendingSecurityCodes = new();

        /// <summary>
        /// 查询股票名称的定时器
        /// </summary>
        private System.Timers.Timer _requestTimer;

        /// <summary>
        /// InitializeCodesCacheAsync requests these markets once, the first time speech mode
        /// (SoundMode 2) initializes.
        /// </summary>
        private static readonly List<Market> MarketLists = new List<Market>() { Markets.USHA, Markets.USZA, Markets.USHT, Markets.JalsavanIndex ,Markets.JalsavanTreeIndustry, Markets.USTM, Markets.NewThreeBoardIndex };

        /// <summary>
        /// Screen treats an item whose ID is in this list under the checked config entry 1074269404
        /// only, using the rise range check instead of an exact ID match.
        /// </summary>
        private readonly List<string> _riseQuicklyIds = new List<string>() { "1074269404","1074269423","1074269424","1074269425", "1074269426", "1074269427" };
        /// <summary>
        /// This is the falling counterpart: these item IDs are handled under config entry
        /// 1074269405 with the negated range check.
        /// </summary>
        private readonly List<string> _fallQuicklyIds = new List<string>() { "1074269405","1074269428", "1074269429","1074269430", "1074269431", "1074269432" };
        /// <summary>
        /// Set before the cleanup runs, so a second DisposeAsync call returns immediately.
        /// </summary>
        private bool _disposedValue;
        /// <summary>
        /// StartMonitoring increments this value. A start whose awaits finish after a newer start
        /// has begun sees a different value and subscribes nothing, so overlapping restarts do not
        /// stack push jobs.
        /// </summary>
        private int _startGeneration;

        private WatchAssistService() {
            _configManager = new SoundConfigManager();
            _soundConfig = _configManager.GetSoundConfig();
            // With the null-conditional, there is no subscription at all if the aggregator does
            // not exist yet when the singleton is created.
            AggregatorInstance.EventAggregator?.Subscribe<VoiceSettingEvent>(VoiceSettingChanged);
            DataService.MarketChanged += DataService_MarketChanged;
            // The name timer starts here, so queued items get names even before monitoring begins.
            StartSecurityNameRefresh();
        }

        /// <summary>
        /// 请求股票名称
        /// </summary>
        /// <returns></returns>
        public async Task RequestAllStockNameAsync()
        {
            // The flag is set before the await, so a call made while loading is in progress
            // returns at once. If the load throws, the flag stays true and the load is not
            // retried.
            if (!_isInitedStockName)
            {
                _isInitedStockName = true;
                await InitializeCodesCacheAsync();
            }
        }

        /// <summary>
        /// 定时批量查询股票名称
        /// </summary>
        public void StartSecurityNameRefresh()
        {
            // The timer and its Elapsed handler are created once. Later calls only stop and
            // restart it, so the handler is never attached twice.
            if (_requestTimer == null)
            {
                // Elapsed fires on a thread-pool thread every 300 ms. The async handler returns at
                // its first await, so a new tick can start while an earlier request is still
                // pending. The concurrent stack gives each tick its own popped items.
                _requestTimer = new System.Timers.Timer(300);
                _requestTimer.Elapsed += async (sender, e) =>
                {
                    try
                    {
                    // An empty stack means no request is sent on this tick.
                    if (_pendingSecurityCodes.IsEmpty) return;
                    // The buffer is sized from the count at this moment. The pop takes the newest
                    // items, and any older ones beyond that count wait for the next tick. If the
                    // stack shrank meanwhile, the buffer is trimmed to what was popped.
                    var ItemDatas = new WatchAssistItemData[_pendingSecurityCodes.Count];
                    int numRetrieved = Math.Min(_pendingSecurityCodes.Count, ItemDatas.Length);
                    int popped = _pendingSecurityCodes.TryPopRange(ItemDatas, 0, numRetrieved);
                    if (popped > 0)
                    {
                        // Anything left after the pop stays queued, so each tick handles at most one
                        // snapshot-sized batch.
                        Array.Resize(ref ItemDatas, popped);
                        // The securities go out in pop order, newest first.
                        IEnumerable<Security> securities = ItemDatas.Select(item => item.Security);
                        // Only the security_name field is requested, and the reply is wrapped with
                        // the same field list so it can be read by that field.
                        var dataWithCache = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, new List<QuoteField>() { QuoteFields.security_name });
                        RealtimeReplyDataWithCache Replied = new RealtimeReplyDataWithCache(dataWithCache, new List<QuoteField>() { QuoteFields.security_name });
                        if (Replied?.Data != null)
                        {
                            foreach (var item in ItemDatas)
                            {
                                // An item whose security is absent from the reply, or that has no
                                // name, keeps its old Name. It is not pushed back onto the stack,
                                // so it is not requested again.
                                if (Replied.Data.TryGetValue(item.Security, out var itemData) && itemData.TryGetValue(QuoteFields.security_name, out var value))
                                {
                                    var name = value.ValueAsString();
                                    if (!string.IsNullOrEmpty(name))
                                    {
                                        // The name is written into the queued object itself after
                                        // language conversion, so any holder of that item sees it.
                                        item.Name = Languages.GetCurrentLanguageText(name, true);
                                    }
                                }
                            }
                            // The logged count is the size of the popped batch, not the number of
                            // names actually found.
                            Logger.Info($"批量请求股票名称 已新增{ItemDatas.Length}个");
                        }
                    }
                    }
                    catch (Exception ex)
                    {
                        // The catch is kept inside the async lambda. An exception escaping an
                        // async void event handler is rethrown on the thread pool and can end the
                        // process.
                        Logger.Error($"批量请求股票名称时发生异常: {ex.Message}");
                    }
                    
                };
            }
            else
            {
                // Stopping before Start restarts the 300 ms interval from zero.
                _requestTimer.Stop();
            }

            _requestTimer.Start();
        }

        /// <summary>
        /// The stack does not check for duplicates. Pushing the same item twice makes its name be
        /// requested twice.
        /// </summary>
        public void AddNullNameItem(WatchAssistItemData item)
        {
            _pendingSecurityCodes.Push(item);
        }

        /// <summary>
        /// 启动行情监控服务
        /// </summary>
        public async Task StartMonitoring()
        {
            // Earlier jobs are removed first. StopMonitoring is async void, so its voice-player
            // stop may still be running when this method continues.
            StopMonitoring();
            int generation = Interlocked.Increment(ref _startGeneration);
            // Settings load on demand, only when they are not loaded yet.
            if (!WatchAssistSettings.Instance.IsLoaded)
            {
                await WatchAssistSettings.Instance.Load(true);
            }
            // Nothing is subscribed when InitializeAsync returns false (sound off or no range
            // options). Nothing is subscribed either when a newer StartMonitoring began during the
            // awaits.
            if (await InitializeAsync() && generation == Volatile.Read(ref _startGeneration))
            {
                try
                {
                    // The index job is subscribed only when this option is open. Its handler
                    // passes isIndex true, which the index condition in FilterItems reads.
                    if (_configManager.IsOptionsOpen("Index"))
                    {
                        var indexPushJob = NewProtocol.DataCenter.SubscribeShortTermEventsV3(Markets.JalsavanIndex, "add");
                        indexPushJob.Pushed += OnIndexDataPushed;
                        _pushJobs.Add(indexPushJob);
                    }
                    
                    // The Shanghai, Shenzhen and new-three-board jobs are subscribed whatever
                    // range is chosen. Narrowing to the user's ranges happens later, per item, in
                    // FilterItems.
                    var shanghaiPushJob = NewProtocol.DataCenter.SubscribeShortTermEventsV3(Markets.ShanghaiIndex, "add");// 订阅事件
                    shanghaiPushJob.Pushed += OnDataPushed;
                    _pushJobs.Add(shanghaiPushJob);
                    var shenzhenPushJob = NewProtocol.DataCenter.SubscribeShortTermEventsV3(Markets.ShenzhenIndex, "add");// 订阅事件
                    shenzhenPushJob.Pushed += OnDataPushed;
                    _pushJobs.Add(shenzhenPushJob);

                    var newThreeBoardPushJob = NewProtocol.DataCenter.SubscribeShortTermEventsV3(Markets.NewThreeBoardIndex, "add");//3板块
                    newThreeBoardPushJob.Pushed += OnDataPushed;
                    _pushJobs.Add(newThreeBoardPushJob);
                    Logger.Info("语音服务监控已启动。");
                 }
                catch (Exception) { 
                    Logger.Error("启动语音服务监控时发生异常。");
                    // Jobs already added before the exception are stopped and cleared, so a failed
                    // start leaves no partial subscriptions.
                    StopMonitoring();
                }
               
            }
        }

        /// <summary>
        /// 停止监控
        /// </summary>
        public async void StopMonitoring()
        {
            // For each job, the general push handler is detached and the job stopped. The list is
            // then emptied, so the next start begins from none.
            foreach (var pushJob in _pushJobs)
            {
                pushJob.Pushed -= OnDataPushed; // 取消事件订阅
                pushJob.Stop();
            }
            _pushJobs.Clear();

            // The player exists only if a sound has been played since start-up.
            if (_voicePlayer != null)
            {
                await _voicePlayer.StopTaskAsync();
            }
        }

        /// <summary>
        /// 市场切换回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataService_MarketChanged(object sender, MarketChangedEventArgs e)
        {
            // Forwards the market code to the static MarketChanged; the returned task is not
            // awaited.
            MarketChanged(e.market);
        }

        /// <summary>
        /// 初始化资源
        /// </summary>
        private async Task<bool> InitializeAsync()
        {
            // A false return stops StartMonitoring from subscribing. SoundMode 0 means alerts are
            // off.
            SoundConfig config = _configManager.GetSoundConfig();
            if (config.SoundMode == 0) return false;
            // Speech mode needs names, so the full-market name cache is requested the first time
            // this mode is seen.
            if (config.SoundMode == 2 && !_isInitedStockName)
            {
                await RequestAllStockNameAsync();
            }
            // Reaching this line with RangeOptions null still returns false, even after the name
            // load above.
            if (config.RangeOptions == null) return false;


            // The favourite list and block list load only the first time their option is seen
            // open. After that they stay current through their change events rather than by
            // reloading here.
            if (_configManager.IsOptionsOpen(WatchAssistConst.FavouriteStockOption) && !_isInitedFavourite)
            {
                await InitSelfStock();
                _isInitedFavourite = true;
            }
            if (_configManager.IsOptionsOpen(WatchAssistConst.BlockOption) && !_isInitedBlock)
            {
                _blockStocksList = await GetBlockSecurityAsync();
                // The refresh callback is registered once, because _isInitedBlock guards it.
                BlockStockManager.current.RegistorBlockSecurities(OnBlockSecuritiesHandler);
                _isInitedBlock = true;
            }

            return true;
        }


        #region “个股”语音
        /// <summary>
        /// 初始化全市场股票缓存
        /// </summary>
        private static async Task InitializeCodesCacheAsync()
        {
            // All market requests run concurrently. Each catches its own exception, so WhenAll
            // completes even when some markets fail.
            var tasks = MarketLists.Select(async market =>
            {
                try
                {
                    // Requests the first 9999 securities of the market, sorted ascending by
                    // security name.
                    var Replied = new RealtimeReplyData(await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 9999, QuoteFields.security_name, SortOrder.Ascend));
                    if (Replied.data == null)
                        Logger.Error($"初始化市场 {market} 缓存时，返回数据为空。");
                }
                catch (Exception)
                {
                    Logger.Error($"初始化市场 {market} 缓存时发生异常。");
                }

            });
            await Task.WhenAll(tasks);
        }

        #endregion



        /// <summary>
        /// 注册自选股
        /// </summary>
        /// <returns></returns>
        private async Task InitSelfStock()
        {
            // Detaching before the query and attaching after it means a repeat call never holds
            // two subscriptions, and changes only apply to the freshly queried list.
            NewProtocol.SelfStock.SelfStockChanged -= SelfStock_SelfStockChanged;
            _myFavouriteList = await NewProtocol.SelfStock.Query();
            NewProtocol.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
        }

        /// <summary>
        /// 数据推送回调
        /// </summary>
        /// <param name="pushJob"></param>
        /// <param name="dataResponse"></param>
        private void OnDataPushed(DataPushJob pushJob, DataResponse dataResponse)
        {
            // This is the handler for the Shanghai, Shenzhen and new-three-board jobs; it forwards
            // with isIndex false.
            OnDataPushed(dataResponse);
        }

        private void OnIndexDataPushed(DataPushJob pushJob, DataResponse dataResponse)
        {
            OnDataPushed(dataResponse, true);
        }

        private void OnDataPushed(DataResponse dataResponse, bool isIndex = false)
        {
            // The mode is read fresh on each push, so a settings change applies at once. A null or
            // 0 mode drops the push.
            var soundMode = _configManager?.GetSoundConfig()?.SoundMode;
            if (soundMode is null or 0) return;
            // The response is cast with `as`. PushInitData returns an empty list when the wrapped
            // data is null or empty.
            var filteredList = PushInitData(new WatchAssistDataV3(dataResponse as DataResponseV3), isIndex);
            if (filteredList == null || filteredList.Count == 0)
                return;
            // Each item that passes the filter produces its own sound, so one push can queue
            // several tones or phrases.
            foreach (var item in filteredList)
            {
                if (item == null) continue;
                try
                {
                    switch (soundMode)
                    {
                        case 1: // 提示音
                            // Fire-and-forget: playback is not awaited, and the loop goes straight
                            // on to the next item.
                            _ = PlaySoundAsync();
                            break;
                        case 2: // 语音播报
                            {
                                string speakText = "";
                                // Invoke blocks this push thread until the UI thread has built the
                                // text. The TextBlock has to be created on the UI thread, and
                                // set_ui_text fills its Text from UnusualName. speakText is read
                                // only after Invoke returns.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    TextBlock TextBlockToolTip = new TextBlock();
                                    UiTextExtension.set_ui_text(TextBlockToolTip, item.UnusualName);
                                    var name = item.Name;
                                    // When no name has been resolved yet, or the name is "--", the
                                    // item's full code is spoken instead.
                                    if (string.IsNullOrEmpty(name) || name == "--")
                                        name = item.FullCode;
                                    speakText = name + TextBlockToolTip.Text;
                                });

                                _ = PlaySoundAsync(speakText);
                            }
                            break;
                    }
                }
                catch (Exception)
                {
                    Logger.Error($"准备播报单项数据 '{item.Name}' 时发生异常。");
                    continue;
                }
            }
        }

        /// <summary>
        /// Each row dictionary becomes an item. CreateWatchAssistItem is given the pending-name
        /// stack, and rows it returns as null are dropped before filtering.
        /// </summary>
        private List<WatchAssistItemData> PushInitData(WatchAssistDataV3 replied, bool isIndex)
        {
            List<WatchAssistItemData> WatchAssistItemDataList = new List<WatchAssistItemData>();
            if (replied?.data == null || replied.data.Count == 0)
                return WatchAssistItemDataList;
            foreach (Dictionary<Field, object> data in replied.data)
            {
                WatchAssistItemData item = WatchAssistItemData.CreateWatchAssistItem(data, _pendingSecurityCodes);
                if(item!= null)
                    WatchAssistItemDataList.Add(item);
            }
            return FilterItems(WatchAssistItemDataList, _configManager, isIndex);
        }

        /// <summary>
        /// 异步播放声音
        /// </summary>
        private async Task PlaySoundAsync(string textToSpeak = "")
        {
            // The player is created lazily. IsRunning is checked on every call, so a player
            // stopped by StopMonitoring starts its play task again on the next sound.
            if (_voicePlayer == null) {
                _voicePlayer = new VoicePlayer();
            }
            if (!_voicePlayer.IsRunning())
            {
                await _voicePlayer.StartPlayTaskAsync();
            }
            // Tone mode calls this with the default empty text.
            _voicePlayer.PlaySound(textToSpeak);
        }

        /// <summary>
        /// 语音设置更改
        /// </summary>
        private void VoiceSettingChanged(VoiceSettingEvent argEvent)
        {
            // The order is stop, reread the config, then start again. The start is not awaited;
            // _startGeneration keeps overlapping restarts from both subscribing.
            StopMonitoring();
            _soundConfig = _configManager.GetSoundConfig();
            _=  StartMonitoring();
        }

        #region Filter
        /// <summary>
        /// 板块是否通过筛选
        /// </summary>
        private bool FilterMarket(WatchAssistItemData item)
        {
            // Only the checkboxes of the first config group (index 0) are tested. The first
            // checked box that matches returns true. FilterItems negates this result, so the
            // checked boxes here act as exclusions from the all-market range.
            var watchAssistsConfig = WatchAssistSettings.Instance.WatchAssistsConfig;
            foreach (var checkBox in watchAssistsConfig.WatchAssistItemes[0].Checkboxes)
            {
                if (checkBox.IsChecked)
                {
                    //首次使用时初始化一次新股的名单
                    if (!_isInitNewStock && checkBox.Identity is "ST" or "NewStock")
                    {
                        _isInitNewStock = true;
                        MarketChanged("SH");
                    }
                    // Unknown identities never match. For example, "BeiJingStocks" matches only
                    // securities whose market is USTM.
                    var isMatched = checkBox.Identity switch
                    {
                        "Scitec" => SecurityToBlock.instance.IsKCBSecurity(item.Security),
                        "Entre" => SecurityToBlock.instance.IsCYBSecurity(item.Security),
                        "ST" => item.Security.IsSzt() || item.Security.IsStBlock(),//存在*ST,借用SZT板块过滤
                        "NewStock" => _newStockSecurity.Contains(item.Security),
                        "BeiJingStocks" => item.Security.Market == Markets.USTM,
                        _ => false
                    };
                    if (isMatched)
                        return true;
                }
            }
            return false;
        }

        public async static Task MarketChanged(string market)
        {
            // Only SH or SZ reload the new-stock list. The list is replaced as a whole once the
            // query returns.
            if (market is "SH" or "SZ")
            {
                // If the query throws, the fault stays in the returned task, which the callers in
                // this class do not await, and the old list is kept.
                _newStockSecurity = (await Singleton<WenCaiHttpQuery>.GetInstance().GetNewStocks(1)).ToList();
            }
        }

        /// <summary>
        /// 筛选推送数据项
        /// </summary>
        /// <param name="originalList"></param>
        /// <param name="configManager"></param>
        /// <param name="isIndex"></param>
        /// <returns></returns>
        public List<WatchAssistItemData> FilterItems(List<WatchAssistItemData> originalList, SoundConfigManager configManager, bool isIndex)
        {
            var filteredItemList = new List<WatchAssistItemData>();
            var soundConfig = configManager.GetSoundConfig();
            // A null or empty input, or a null sound config, yields an empty list.
            if (originalList == null || !originalList.Any() || soundConfig == null)
            {
                return filteredItemList;
            }
            var watchAssistsConfig = WatchAssistSettings.Instance.WatchAssistsConfig;
            var watchAssistItemes = watchAssistsConfig?.WatchAssistItemes;
            if (watchAssistItemes == null)
            {
                Logger.Error("用户配置获取失败或配置项为空。");
                return filteredItemList;
            }
            // The five option flags are read once per call and shared by every item in the batch.
            var isEnabledFavouriteOption = configManager.IsOptionsOpen(WatchAssistConst.FavouriteStockOption);
            var isEnabledAllMarketOption = configManager.IsOptionsOpen(WatchAssistConst.AllMarketOption);
            var isEnabledBlockOption = configManager.IsOptionsOpen(WatchAssistConst.BlockOption);
            var isEnabledCurrentStockOption = configManager.IsOptionsOpen(WatchAssistConst.CurrentStockOption);
            var isEnabledIndexOption = configManager.IsOptionsOpen(WatchAssistConst.IndexOption);
            foreach (var item in originalList)
            {
                List<string> identities = new List<string>();
                // Each tuple fires when its option is open and the item qualifies. Example:
                // favourite and index options open, the security is a favourite, and isIndex is
                // true. The identities are then Favourite and Index, and only config groups with
                // those identities are screened.
                List<(bool Condition, string Identity)> conditions = new()
                {
                    (isEnabledFavouriteOption && _myFavouriteList.Contains(item.Security), WatchAssistConst.FavouriteStockOption),
                    (isEnabledAllMarketOption && !FilterMarket(item), WatchAssistConst.AllMarketOption),
                    (isEnabledBlockOption && _blockStocksList.Contains(item.Security), WatchAssistConst.BlockOption),
                    (isEnabledCurrentStockOption && Helpers._Security == item.Security, WatchAssistConst.CurrentStockOption),
                    (isEnabledIndexOption && isIndex, WatchAssistConst.IndexOption)
                };

                identities.AddRange(conditions
                    .Where(c => c.Condition)
                    .Select(c => c.Identity));
                if (identities.Any())
                {
                    foreach (var configItem in watchAssistItemes)
                    {
                        // This check runs between config groups, so once a group's Screen has
                        // added the item, the remaining groups are skipped.
                        if (filteredItemList.Contains(item)) break;
                        // An item reaches Screen for each config group whose identity fired
                        // and is selected in RangeOptions, until it has been added once.
                        if (identities.Contains(configItem.Identity) && soundConfig != null && (soundConfig.RangeOptions?.Any(option => string.Compare(option.Key, configItem.Identity, true) == 0 && option.IsSelected == true)??false))
                        {
                            Screen(filteredItemList, item, configItem);
                        }
                    }
                }
            }
            return filteredItemList;
        }

        //自选股刷新
        private void SelfStock_SelfStockChanged(object? sender, SelfStockChangedEventArgs args)
        {
            // The new list is built by removing the removed securities, then adding the added
            // ones, and swapping the reference in one step.
            var removedSet = new HashSet<Security>(args.Removed);
            var updated = new List<Security>(_myFavouriteList);
            updated.RemoveAll(removedSet.Contains);
            updated.AddRange(args.Added);
            _myFavouriteList = updated;
        }

        // 获取板块股票的函数
        public static async Task<List<Security>> GetBlockSecurityAsync()
        {
            return await GetBlockSecurity();
        }

        public static async Task<List<Security>> GetBlockSecurity()
        {
            // The path is the base directory, then users\<account>\watchAssist_plateEdit.ini. If
            // the file does not exist, or reading it fails, the result is an empty list.
            var account = NewProtocol.CurrentToken.Info.Account;
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\watchAssist_plateEdit.ini";
            if (!File.Exists(filePath))
            {
                return new List<Security>();
            }
            string jsonContent;
            try
            {
                jsonContent = File.ReadAllText(filePath);
            }
            catch (Exception ex)
            {
                Logger.Error($"加载板块配置失败: {ex.Message}");
                return new List<Security>();
            }
            return await GetBlockSecurity(jsonContent);
        }

        /// <summary>
        /// The securities of the blocks that a block setting (the block editor's JSON list of
        /// WatchAssistBlockConfig) names; an unreadable setting gives none.
        /// </summary>
        public static async Task<List<Security>> GetBlockSecurity(string jsonContent)
        {
            // Up to 9999 securities from position 0, sorted descending by rise percentage. These
            // arguments are used only for type "2" entries.
            SortArgs args = new(
                0,//起始位置
                9999,//数量
                SortOrder.Descending,
                QuoteFields.rise_percentage,
                default(ExcludeOption),
                null,
                default(ExcludeBlockIds));

            // A set is used, so a security found in several blocks appears once.
            var loadedStockSet = new HashSet<Security>();
            try
            {
                List<WatchAssistBlockConfig> wconfig_list = null;
                // If deserialization fails, no securities are returned.
                bool res = JsonHelper.DeserializeObject(jsonContent, ref wconfig_list);
                if (!res)
                {
                    return new List<Security>();
                }
                foreach (WatchAssistBlockConfig temp in wconfig_list)
                {
                    // Null entries and entries with an empty Type are skipped. A Type other than
                    // "0", "2" or "3" adds nothing.
                    if (string.IsNullOrEmpty(temp?.Type))
                        continue;

                    if (temp.Type.Equals("0")) // 普通板块
                    {
                        // Type "0": BlockId is parsed as a decimal Int16. A value outside that
                        // range, such as "40000", throws into the outer catch, which returns the
                        // securities gathered so far.
                        var securitiesInBlock = BlockStockManager.current.GetBlockSecurities(Convert.ToInt16(temp.BlockId));
                        loadedStockSet.UnionWith(securitiesInBlock); // 合并集合
                    }
                    else if (temp.Type.Equals("2")) // 自选组合
                    {
                        // Type "2": BlockId is parsed as hexadecimal, so "1A" gives 26.
                        int block_id = Convert.ToInt32(temp.BlockId, 16);
                        var Replied2 = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedCollectionV2(block_id, args), args);
                        loadedStockSet.UnionWith(Replied2.securities); // 合并集合
                    }
                    else if (temp.Type.Equals("3")) // 策略预警
                    {
                        try
                        {
                            string sql = "";
                            // Type "3": the strategy block with a matching id supplies its xn
                            // query. If no id matches, the query stays empty and is still sent.
                            // Errors in this entry are logged, and the remaining entries continue.
                            foreach (BlockStockSubItem mItem in BlockStockManager.current.GetStragyBlockList())
                            {
                                if (mItem.id.ToString().Equals(temp.BlockId.ToString()))
                                {
                                    sql = mItem.xn;
                                    break;
                                }
                            }
                            // At most 3000 securities are taken from the query result.
                            var srClasses = await Singleton<WenCaiHttpQuery>.GetInstance().GetQuerySecuritiesAsync(sql, 3000, true);
                            loadedStockSet.UnionWith(srClasses);

                        }
                        catch (Exception ex)
                        {
                            Logger.Info("GetBlockSecurity error " + ex.Message);
                        }
                       
                    }
                }
                return loadedStockSet.ToList();
            }
            catch (Exception ex)
            {
                Logger.Error($"加载板块配置失败: {ex.Message}");
                return loadedStockSet.ToList();
            }
        }

        //板块股票刷新时执行
        public async void OnBlockSecuritiesHandler(ReplyData e)
        {
            // Called when block securities refresh. It rereads the settings file and replaces the
            // list in one assignment.
            _blockStocksList = await GetBlockSecurityAsync();
        }


        private void Screen(List<WatchAssistItemData> filteredItemList, WatchAssistItemData item, WatchAssistItems configItem)
        {
            // An item with no config parents adds nothing.
            if (item == null || configItem?.ItemParent == null)
            {
                return;
            }

            try
            {
                //可以遍历修改, 但是技术实现比较不适合再修改,仅适合目前的配置语言项
                foreach (var parent in configItem.ItemParent)
                {
                    foreach (var watchAssistItemConfig in parent.WatchAssistItems)
                    {
                        // Entries that are unchecked or have an empty ID are skipped.
                        if (string.IsNullOrEmpty(watchAssistItemConfig?.Id) || !watchAssistItemConfig.IsChecked)
                        {
                            continue;
                        }
                        //整数的,
                        if (!int.TryParse(watchAssistItemConfig.Id, out int configId))
                        {
                            Logger.Error("无法解析配置项 ID: " + watchAssistItemConfig.Id);
                            continue;
                        }

                        //(暴涨暴跌的特殊识别) 如果是索引中的，优先暴跌暴涨
                        if (_riseQuicklyIds.Contains(item.ID) && configId == 1074269404)
                        {
                            // When the range end is 10.5, only start <= val is needed, so there is
                            // no upper bound. Example: range 5..10.5 lets 12 through. Otherwise
                            // the range is half-open: with 5..8, a value of 7 passes and 8 fails.
                            ProcessThresholdCheck(filteredItemList, item, watchAssistItemConfig, (start, end, val) => (Math.Abs(end - 10.5) < 0.001 && start <= val) || (start <= val && val < end));
                        }
                        else if (_fallQuicklyIds.Contains(item.ID) && configId == 1074269405)
                        {
                            // This is the mirror check on the negative side. With range 5..8, -6
                            // passes because -5 >= -6 and -6 >= -8, while -9 fails. An end of 10.5
                            // again drops the lower bound.
                            ProcessThresholdCheck(filteredItemList, item, watchAssistItemConfig, (start, end, val) => (Math.Abs(end - 10.5) < 0.001 && -start >= val) || (-start >= val && val >= -end));
                        }
                        else if (watchAssistItemConfig.Id == item.ID)
                        {
                            // Every other item must match the config entry's ID string exactly.
                            ProcessGenericItem(filteredItemList, item, watchAssistItemConfig, configId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // TimeStamp is in microseconds and is converted only for the log line.
                var time = WeldalioHelper.ConvertMicroSecondsStampToDateTime(item.TimeStamp);
                Logger.Error($"筛选推送数据时发生异常。股票: {item.Name}, 价格: {item.Price}, 数量: {item.Number}, 涨幅: {item.Gains}%, 时间: {time}, ID: {item.ID}");
            }
        }

        private static void ProcessThresholdCheck(List<WatchAssistItemData> list, WatchAssistItemData item, WatchAssistItem watchAssistItemConfig, Func<double, double, double, bool> conditionChecker)
        {
            // Only the first special control of the first title is used, and it is compared
            // against item.Number. If either list is null or empty, nothing is added.
            if (watchAssistItemConfig.ControlsTitle?.Count > 0 && watchAssistItemConfig.ControlsTitle[0].WatchAssistSpecialControls?.Count > 0)
            {
                var range = watchAssistItemConfig.ControlsTitle[0].WatchAssistSpecialControls[0];
                var gains = item.Number;
                if (conditionChecker(range.StartValue, range.EndValue, gains))
                {
                    list.Add(item);
                }
            }
        }

        private static void ProcessGenericItem(List<WatchAssistItemData> list, WatchAssistItemData item, WatchAssistItem watchAssistItemConfig, int configId)
        {
            // With zero titles the item is added unconditionally. With a null ControlsTitle,
            // neither this branch nor the ones below match, so nothing is added.
            if (watchAssistItemConfig.ControlsTitle?.Count == 0)
            {
                list.Add(item);
                return;
            }

            // A single control gives one threshold. How it is compared depends on configId.
            if (watchAssistItemConfig.ControlsTitle?.Count > 0 && watchAssistItemConfig.ControlsTitle[0].WatchAssistControls?.Count > 0 && watchAssistItemConfig.ControlsTitle[0].WatchAssistControls.Count == 1)
            {
                var value = watchAssistItemConfig.ControlsTitle[0].WatchAssistControls[0].Value;
                switch (configId)
                {
                    case 1074269433:
                    case 1074269434:
                        // The threshold is scaled by 1e8 and tested against the absolute value: a
                        // value of 2 needs |Number| >= 200000000.
                        if (Math.Abs(item.Number) >= value * 100000000)
                        {
                            list.Add(item);
                        }
                        break;
                    case 1074269395:
                        // Both conditions must hold: Number at or above value, and Gains within
                        // the first special range. Example: value 1000, range 2..5; Number 1500
                        // with Gains 3 passes.
                        var kcbRange = watchAssistItemConfig.ControlsTitle[0].WatchAssistSpecialControls?[0];
                        var isStep = kcbRange != null && item.Number >= value;
                        var isUpDown = isStep && kcbRange.StartValue <= item.Gains && item.Gains <= kcbRange.EndValue;
                        if (isUpDown)
                        {
                            list.Add(item);
                        }
                        break;
                    case 1074269435:
                    case 1074269436:
                        // Absolute gains, inclusive: a value of 5 lets both 5 and -6 through.
                        if (Math.Abs(item.Gains) >= value)
                        {
                            list.Add(item);
                        }
                        break;
                    case 4132267:
                    case 4132268:
                        // This comparison is strict, so Number equal to value does not pass.
                        if (item.Number > value)
                        {
                            list.Add(item);
                        }
                        break;
                    case 4132269:
                    case 4132272:
                        if (item.Gains > value)
                        {
                            list.Add(item);
                        }
                        break;
                    case 1074269410:
                    case 1074269411:
                        // The threshold is scaled by 1e4, and the comparison is strict: a value of
                        // 3 needs Number > 30000.
                        if (item.Number > value * 10000)
                        {
                            list.Add(item);
                        }
                        break;
                    case 723865:
                    case 723866:
                        if (Math.Abs(item.Gains) > value)
                        {
                            list.Add(item);
                        }
                        break;

                    default:
                        // All other single-control IDs use an inclusive Number threshold.
                        if (item.Number >= value)
                        {
                            list.Add(item);
                        }
                        break;
                }
            }
            else if (watchAssistItemConfig.ControlsTitle?.Count > 0 && watchAssistItemConfig.ControlsTitle[0].WatchAssistControls?.Count == 2)
            {
                var firstValue = watchAssistItemConfig.ControlsTitle[0].WatchAssistControls[0].Value;
                var secondValue = watchAssistItemConfig.ControlsTitle[0].WatchAssistControls[1].Value;

                // 创业板或科创板
                if (SecurityToBlock.instance.IsKCBSecurity(item.Security) || SecurityToBlock.instance.IsCYBSecurity(item.Security))
                {
                    if (watchAssistItemConfig.ControlsTitle.Count > 1 && (configId != 1074269398 && configId != 1074269399))
                    {
                        firstValue = watchAssistItemConfig.ControlsTitle[1].WatchAssistControls[0]?.Value ?? firstValue;
                        secondValue = watchAssistItemConfig.ControlsTitle[1].WatchAssistControls[1]?.Value ?? secondValue;
                    }
                }

                switch (configId)
                {
                    case 1074269393://涨幅
                        // Both conditions must hold. Example: first 1000, second 3; Number 1200
                        // with Gains 3.2 passes.
                        if (item.Number >= firstValue && item.Gains >= secondValue)
                        {
                            list.Add(item);
                        }
                        break;
                    case 1074269394://跌幅
                        // The fall check uses the negated second value: with second 3, Gains -3.5
                        // passes and -2 fails.
                        if (item.Number >= firstValue && item.Gains <= -secondValue)
                        {
                            list.Add(item);
                        }
                        break;
                    case 133999:
                        // Number is divided by 100 before comparing with firstValue. Example: Number
                        // 550 becomes 5.5, which passes when firstValue is 5. Price is compared
                        // against secondValue scaled by 1e4.
                        var zhenFu = item.Number / 100.0;
                        if (zhenFu >= firstValue || item.Price >= secondValue * 10000)
                            list.Add(item);
                        break;
                    case 1074269410:
                    case 1074269411:
                    case 1074269412:
                    case 1074269422:
                        // Here Price is scaled down by 100 and Number is compared against secondValue
                        // times 1e4. The roles are swapped relative to the default case. Either
                        // condition alone is enough.
                        var amount = item.Price / 100.0;
                        if (amount >= firstValue || item.Number >= secondValue * 10000)
                            list.Add(item);
                        break;
                    default:
                        // Either condition is enough. Example: first 500, second 100; Number 400
                        // still passes when Price >= 1000000.
                        if (item.Number >= firstValue || item.Price >= secondValue * 10000)
                            list.Add(item);
                        break;
                }
            }
        }
        #endregion


        public async ValueTask DisposeAsync()
        {
            if (_disposedValue) return;
            _disposedValue = true;// 避免重复处理
            await DisposeAsync(true).ConfigureAwait(false);
        }

        /// <summary>
        /// When disposing is false, nothing is released.
        /// </summary>
        protected virtual async ValueTask DisposeAsync(bool disposing)
        {
            if (disposing)
            {
                // The player is disposed first, then the timer is stopped. After that the event
                // subscriptions are removed and push jobs stopped, so no new push or tick arrives
                // during teardown.
                if (_voicePlayer != null)
                    await _voicePlayer.DisposeAsync().ConfigureAwait(false);

                _requestTimer?.Stop(); // Always call Stop before Dispose
                _requestTimer?.Dispose();
                AggregatorInstance.EventAggregator?.Unsubscribe<VoiceSettingEvent>(VoiceSettingChanged);
                DataService.MarketChanged -= DataService_MarketChanged; // Ensure event is unsubscribed
                StopMonitoring();
                // _newStockSecurity is static, so clearing it empties the list for every reader of
                // that property.
                _newStockSecurity.Clear();
                _blockStocksList.Clear();
                _myFavouriteList.Clear();
                _pendingSecurityCodes.Clear();
            }
        }
    }
}

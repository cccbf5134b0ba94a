/*
 * Listens to short-term event pushes from several markets, turns each pushed record into item
 * data, filters the items against the user's watch-assist settings and the sound configuration,
 * and plays or speaks the survivors through a voice player. StartMonitoring stops any earlier
 * jobs, loads the user config and runs InitializeAsync, which loads stock names, favourites and
 * block stocks as the open options need. It then subscribes push jobs whose handlers run
 * OnDataPushed, then PushInitData, then FilterItems, then Screen, and finally
 * ProcessThresholdCheck or ProcessGenericItem. Items created without a name go onto a shared
 * stack, and a 300 ms timer requests their names in batches and writes them back onto the same
 * objects. The favourite, block and new stock lists are replaced as whole lists when their change
 * events fire.
 */
using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Cache;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Config;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Single shared service: the constructor is private and the only instance comes from Instance.
    /// </summary>
    public class WatchAssistService
    {
        /// <summary>
        /// Lazy runs the constructor once, on the first read of Instance, and that construction
        /// subscribes to events and starts the name timer.
        /// </summary>
        private static readonly Lazy<WatchAssistService> _instance = new Lazy<WatchAssistService>(() => new WatchAssistService());
        public static WatchAssistService Instance => _instance.Value;
        /// <summary>
        /// These option keys are passed to IsOptionsOpen and compared with configItem.Identity in
        /// FilterItems, so they must match the stored configuration text exactly as written here.
        /// </summary>
        public static readonly string FavouriteStockOption = "FavourteStock";
        public static readonly string AllMarketOption = "AllMarket";
        public static readonly string BlockOption = "Block"; 
        public static readonly string CurrentStockOption = "CurrentStcok";
        public static readonly string IndexOption = "Index";

        /// <summary>
        /// Markets whose security lists InitializeCodesCacheAsync requests, all at once, when stock
        /// names are first needed.
        /// </summary>
        private static readonly List<Market> MarketLists = new()
        {
            Markets.USHA,
            Markets.USZA,
            Markets.USHT,
            Markets.JalsavanIndex,
            Markets.JalsavanTreeIndustry,
            Markets.USTM,
            Markets.NewThreeBoardIndex
        };

        private VoicePlayer _voicePlayer;
        private SoundConfig _soundConfig;
        private readonly SoundConfigManager _configManager;
        /// <summary>
        /// One-shot load flags; the shown code sets them but never clears them, so a later settings
        /// change does not reload what they guard.
        /// </summary>
        private bool _isInitNewStock = false;
        private bool _isInitedStockName = false;
        private bool _isInitedFavourite = false;
        private bool _isInitedBlock = false;
        /// <summary>
        /// Jobs created by StartMonitoring and cleared by StopMonitoring.
        /// </summary>
        private readonly List<DataPushJob> _pushJobs = new();
        /// <summary>
        /// Replaced as a whole list by SelfStock_SelfStockChanged and never changed in place, so a
        /// FilterItems pass keeps reading one consistent list.
        /// </summary>
        private List<Security> _myFavouriteList = new List<Security>();
        /// <summary>
        /// Each StartMonitoring increments this, so a start that resumes after a newer start has
        /// begun can tell it is stale and stop.
        /// </summary>
        private int _startGeneration;
        /// <summary>
        /// Replaced as a whole by BlockSettingChanged, OnBlockSecuritiesHandler and
        /// InitializeAsync.
        /// </summary>
        public List<Security> _blockStocksList { get; set; }= new List<Security>();
        private System.Timers.Timer _requestTimer;
        /// <summary>
        /// Filled by AddNullNameItem and by CreateWatchAssistItem, which receives this stack in
        /// PushInitData; only the timer drains it.
        /// </summary>
        private readonly ConcurrentStack<WatchAssistItemData> _pendingSecurityCodes = new();
        private DateTime _lastRequestTime = DateTime.MinValue;
        /// <summary>
        /// Screen treats an item whose ID is in one of these lists as a match for the first ID of
        /// that list when that ID is the checked config child.
        /// </summary>
        private readonly List<string> _riseQuicklyIds = new List<string> { "1074269404", "1074269423", "1074269424", "1074269425", "1074269426", "1074269427" };
        private readonly List<string> _fallQuicklyIds = new List<string> { "1074269405", "1074269428", "1074269429", "1074269430", "1074269431", "1074269432" };


        public SoundConfigManager GetManager()
        {
            return _configManager;
        }

        /// <summary>
        /// The config is loaded before any event can fire, and the name timer is started last.
        /// </summary>
        private WatchAssistService()
        {
            _configManager = new SoundConfigManager();
            _soundConfig = _configManager.GetSoundConfig();

            // The null-conditional means that if no aggregator exists yet, nothing is subscribed
            // and later voice or block setting changes get no restart or reload.
            AggregatorInstance.EventAggregator?.Subscribe<VoiceSettingEvent>(VoiceSettingChanged);
            AggregatorInstance.EventAggregator?.Subscribe<BlockCommonSettingEvent>(BlockSettingChanged);
            // A market change can refill the static new stock list used by the NewStock check in
            // FilterMarket.
            DataService.MarketChanged += new  MarketChangedEventHandler(DataService_MarketChanged);
            StartSecurityNameRefresh();
        }

        /// <summary>
        /// async void handler: the block list is swapped only when the reload finishes, and
        /// filtering uses the old list until then.
        /// </summary>
        private async void BlockSettingChanged(BlockCommonSettingEvent @event)
        {
             _blockStocksList = await GetBlockSecurityAsync();
        }

        public async Task RequestAllStockNameAsync()
        {
            // The flag is set before the await, so a second call made while the first load is
            // still running returns at once, and a load that fails is not retried.
            if (!_isInitedStockName)
            {
                _isInitedStockName = true;
                await InitializeCodesCacheAsync();
            }
        }

        /// <summary>
        /// The timer is created only once; later calls just restart it through Stop and Start.
        /// </summary>
        public void StartSecurityNameRefresh()
        {
            if (_requestTimer == null)
            {
                // Timers.Timer repeats by default and raises Elapsed on a pool thread, so a new
                // tick can begin while the previous tick is still awaiting its request;
                // TryPopRange is atomic, so two ticks never pop the same item.
                _requestTimer = new Timer(300);
                _requestTimer.Elapsed += async (sender, e) => {
                    try
                    {
                    if (_pendingSecurityCodes.Count == 0)
                    {
                        return;
                    }

                    var ItemDatas = new WatchAssistItemData[_pendingSecurityCodes.Count];
                    int cntDequeued = Math.Min(_pendingSecurityCodes.Count, ItemDatas.Length);
                    // TryPopRange takes items newest first, so ItemDatas holds the latest pushes
                    // at the front; the array is sized from a Count read earlier, and is trimmed
                    // to the popped count when items are popped elsewhere in between.
                    int count = _pendingSecurityCodes.TryPopRange(ItemDatas, 0, cntDequeued);
                    if (count > 0)
                    {
                        Array.Resize(ref ItemDatas, count);

                        // One security per popped item, so the same security pushed twice is
                        // requested twice.
                        var securityCodesToRequest = ItemDatas.Select(item => item.Security);

                        var response = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(
                            securityCodesToRequest,
                            new List<QuoteField> { QuoteFields.security_name },
                            ""
                        );

                        // The reply is read with the same field list that was requested, so only
                        // security_name is looked up.
                        var reply = new RealtimeReplyDataWithCache(response,new List<QuoteField> { QuoteFields.security_name });
                        if (reply?.Data != null)
                        {
                            foreach (var item in ItemDatas)
                            {
                                // Names are written onto the popped item objects themselves, the
                                // same instances that were pushed, so whoever holds them sees the
                                // name without any return value.
                                if (reply.Data.TryGetValue(item.Security, out var dict1) && dict1.TryGetValue(QuoteFields.security_name, out var value))
                                {
                                    var name = value.ValueAsString();
                                    if(!string.IsNullOrEmpty(name))
                                    {
                                        // The raw name goes through the current-language lookup
                                        // before it is stored.
                                        item.Name = Theme.Languages.GetCurrentLanguageText(name);
                                    }
                                }
                            }
                            // The count logged is the number of items popped, not the number of
                            // names found.
                            Logger.Info($"批量请求股票名称 已新增{ItemDatas.Count()}个", true);
                        }
                    }
                    }
                    catch (Exception ex)
                    {
                        // On any exception, including a failed request, the popped items are
                        // logged and dropped; they are not pushed back onto the stack.
                        Logger.Error($"批量请求股票名称时发生异常: {ex.Message}", true);
                    }
                };
            }
            _requestTimer.Stop();
            _requestTimer.Start();
        }

        /// <summary>
        /// Queues an item whose name the next timer tick will request.
        /// </summary>
        public void AddNullNameItem(WatchAssistItemData item)
        {
           _pendingSecurityCodes.Push(item);
        }

        public async Task StartMonitoring()
        {
            try
            {
                // Stopping first removes handlers and jobs from an earlier start, so calling this
                // again does not stack a second set of subscriptions.
                StopMonitoring();
                int generation = System.Threading.Interlocked.Increment(ref _startGeneration);

                if (!WatchAssistsUserConfig.Instance.IsLoaded)
                    await WatchAssistsUserConfig.Instance.Load();

                // Example: start A takes generation 1 and awaits Load; start B takes generation 2;
                // when A resumes it reads 2, which is not 1, and returns without subscribing. It
                // also returns when InitializeAsync finds sound off or no range options.
                if (!await InitializeAsync() || generation != System.Threading.Volatile.Read(ref _startGeneration))
                {
                    return;
                }

                // The index subscription exists only while the Index option is open, and its
                // handler marks items with isIndex true, which is the only way the Index option
                // can be satisfied in FilterItems.
                if (_configManager.IsOptionsOpen(IndexOption))
                {
                    var indexJob = NewProtocol.DataCenter.SubscribeShortTermEventsV3(Markets.JalsavanIndex, "add");
                    indexJob.Pushed += OnIndexDataPushed;
                    _pushJobs.Add(indexJob);
                }
  
                // The three other market subscriptions are made whatever the options are, and all
                // three share the non-index handler.
                var shJob = NewProtocol.DataCenter.SubscribeShortTermEventsV3(Markets.ShanghaiIndex, "add");
                shJob.Pushed += OnDataPushed;
                _pushJobs.Add(shJob);

                var szJob = NewProtocol.DataCenter.SubscribeShortTermEventsV3(Markets.ShenzhenIndex, "add");
                szJob.Pushed += OnDataPushed;
                _pushJobs.Add(szJob);

                var newThreeBoardJob = NewProtocol.DataCenter.SubscribeShortTermEventsV3(Markets.NewThreeBoardIndex, "add");
                newThreeBoardJob.Pushed += OnDataPushed;
                _pushJobs.Add(newThreeBoardJob);

                Logger.Info("语音服务监控已启动。", true);
            }
            catch (Exception)
            {
                // Stopping here clears the jobs that were already added before the failure.
                Logger.Error("启动语音服务监控时发生异常。", true);
                StopMonitoring();
            }
        }

        /// <summary>
        /// async void: callers cannot await it, so StartMonitoring goes on while the voice player
        /// may still be stopping.
        /// </summary>
        public async void StopMonitoring()
        {
            try
            {
                foreach (var job in _pushJobs)
                {
                    job.Pushed -= OnDataPushed;
                    job.Stop();
                }
                _pushJobs.Clear();

                // The player stops only if it was ever created; PlaySoundAsync creates it lazily.
                if (_voicePlayer != null)
                    await _voicePlayer.StopTaskAsync();
            }
            catch (Exception)
            {
                Logger.Error("停止语音服务监控时发生异常。", true);
            }
        }

        /// <summary>
        /// For each item, works out which view options (favourite, all market, block, current
        /// stock, index) it satisfies, then checks each user config item whose Identity is one of
        /// those options and whose matching range option is selected; Screen then decides from the
        /// item's ID and thresholds whether to add it.
        /// </summary>
        public List<WatchAssistItemData> FilterItems(List<WatchAssistItemData> originalList, SoundConfigManager configManager, bool isIndex)
        {
            var filteredList = new List<WatchAssistItemData>();
            var soundConfig = configManager.GetSoundConfig();

            // Null or empty input, or a missing sound config, gives an empty list instead of an
            // error.
            if (originalList == null || !originalList.Any() || soundConfig == null)
            {
                return filteredList;
            }

            var configItems = WatchAssistsUserConfig.Instance.WatchAssistsConfig;
            if (configItems?.WatchAssistItemes == null)
            {
                Logger.Error("用户配置获取失败或配置项为空。", true);
                return filteredList;
            }

            bool isFavourteStock = configManager.IsOptionsOpen(FavouriteStockOption);
            bool isAllMarket = configManager.IsOptionsOpen(AllMarketOption);
            bool isBlock = configManager.IsOptionsOpen(BlockOption);
            bool isCurrentStock = configManager.IsOptionsOpen(CurrentStockOption);
            bool isIndexVisable = configManager.IsOptionsOpen(IndexOption);

            foreach (var item in originalList)
            {
                var satisfiedOptions = new List<string>();
                // Example: Favourite and AllMarket are open, the item is a favourite, and
                // FilterMarket returns true; the options satisfied are Favourite only, because
                // AllMarket counts only when no checked market box matched the item.
                var optionChecks = new List<(bool IsSatisfied, string OptionName)>
                {
                    (isFavourteStock && _myFavouriteList.Contains(item.Security), FavouriteStockOption),
                    (isAllMarket && !FilterMarket(item), AllMarketOption),
                    (isBlock && _blockStocksList.Contains(item.Security),BlockOption),
                    (isCurrentStock && Helpers._Security == item.Security,CurrentStockOption),
                    (isIndexVisable && isIndex,IndexOption),
                };

                satisfiedOptions.AddRange(optionChecks.Where(c => c.IsSatisfied).Select(c => c.OptionName));

                if (satisfiedOptions.Any())
                {
                    foreach (var configItem in configItems.WatchAssistItemes)
                    {
                        // Stops checking further config items once the item is in the list, so one
                        // config match is enough.
                        if (filteredList.Contains(item)) break;
                        // Range option keys are compared with the Identity ignoring case, and the
                        // option must also be selected.
                        if (satisfiedOptions.Contains(configItem.Identity) &&
                            soundConfig.RangeOptions?.Any(option =>
                                string.Compare(option.Key, configItem.Identity, true) == 0 && option.IsSelected) == true)
                        {
                            Screen(filteredList, item, configItem);
                        }
                    }
                }
            }
            return filteredList;
        }
        /// <summary>
        /// Static and shared, replaced as a whole by MarketChanged.
        /// </summary>
        public static List<Security> _newStockSecurity { get; set; } = new List<Security>();
        private void DataService_MarketChanged(object sender, MarketChangedEventArgs e)
        {
            MarketChanged(e.market);
        }
        public static async Task<List<Security>> GetBlockSecurityAsync()
        {
            return await GetBlockSecurity();
        }

        /// <summary>
        /// The reply is ignored; any block change triggers a full reload from the config file.
        /// </summary>
        public async void OnBlockSecuritiesHandler(ReplyData e)
        {
            _blockStocksList = await GetBlockSecurityAsync();
        }
        public static async Task MarketChanged(string market)
        {
            // The list is only refilled when the market is SH or SZ, and it is replaced as a whole
            // once the query returns.
            if (market == "SH" || market == "SZ")
            {
                var stocks = await Singleton<WenCaiHttpQuery>.GetInstance().GetNewStocks(1);
                _newStockSecurity = new List<Security>(stocks);
            }
        }
        /// <summary>
        /// Returns false when SoundMode is 0 or RangeOptions is null, and then StartMonitoring
        /// subscribes nothing; names for mode 2 are requested before the RangeOptions check.
        /// </summary>
        private async Task<bool> InitializeAsync()
        {
            var config = _configManager.GetSoundConfig();
            if (config.SoundMode == 0)
                return false;

            // Mode 2 speaks names, so the name cache is warmed first.
            if (config.SoundMode == 2 && !_isInitedStockName)
                await RequestAllStockNameAsync();

            if (config.RangeOptions == null)
                return false;

            // Favourites load only on a start where the option is open, and then never again;
            // later changes arrive through SelfStockChanged.
            if (_configManager.IsOptionsOpen(FavouriteStockOption) && !_isInitedFavourite)
            {
                await InitSelfStock();
                _isInitedFavourite = true;
            }

            if (_configManager.IsOptionsOpen(BlockOption) && !_isInitedBlock)
            {
                _blockStocksList = await WatchAssistService.GetBlockSecurityAsync();
                // Guarded by the flag, so the callback is registered only once.
                BlockStockManager.current.RegistorBlockSecurities(OnBlockSecuritiesHandler);
                _isInitedBlock = true;
            }
            return true;
        }

        /// <summary>
        /// Requests every market's list at the same time. Each reply is only checked for null and
        /// then dropped, so the result depends on what the request itself does. Exceptions are
        /// caught per market, so one failing market does not fault WhenAll.
        /// </summary>
        private static async Task InitializeCodesCacheAsync()
        {
            var tasks = MarketLists.Select(async (market) =>
            {
                try
                {
                    var listResponse = await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 9999, QuoteFields.security_name, SortOrder.Ascending);
                    var reply = new RealtimeReplyData(listResponse);
                    if (reply.data == null)
                    {
                        Logger.Error($"初始化市场 {market} 缓存时，返回数据为空。", true);
                    }
                }
                catch (Exception)
                {
                    Logger.Error($"初始化市场 {market} 缓存时发生异常。", true);
                }
            });
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Unsubscribing first keeps repeated calls from attaching the handler twice.
        /// </summary>
        private async Task InitSelfStock()
        {
            NewProtocol.SelfStock.SelfStockChanged -= SelfStock_SelfStockChanged;
            _myFavouriteList = await NewProtocol.SelfStock.Query();
            NewProtocol.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
        }

        /// <summary>
        /// Adapters that tag a push as index or non-index before the shared handling.
        /// </summary>
        private void OnDataPushed(DataPushJob pushJob, DataResponse dataResponse)
        {
            OnDataPushed(dataResponse, false);
        }

        private void OnIndexDataPushed(DataPushJob pushJob, DataResponse dataResponse)
        {
            OnDataPushed(dataResponse, true);
        }

        private void OnDataPushed(DataResponse dataResponse, bool isIndex)
        {
            // The mode is read again for every push, so a mode change takes effect without a
            // restart; a null config or mode 0 drops the push.
            var soundMode = _configManager?.GetSoundConfig()?.SoundMode;
            if (soundMode is null or 0)
                return;

            var filteredItemList = PushInitData(new WatchAssistDataV3(dataResponse as DataResponseV3), isIndex);
            if (filteredItemList == null || !filteredItemList.Any())
            {
                return;
            }

            foreach (var item in filteredItemList)
            {
                if (item is not null)
                {
                    try
                    {
                        // Mode 1 plays with empty text; mode 2 builds a spoken text from the name
                        // and the event text.
                        if (soundMode == 1)
                        {
                            PlaySoundAsync(string.Empty);
                        }
                        else if (soundMode == 2)
                        {
                            var speakText = String.Empty;
                            // The TextBlock is a WPF control, so it is created on the UI thread.
                            // Invoke blocks until the delegate finishes, so speakText is set
                            // before it is played.
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                var text = new System.Windows.Controls.TextBlock();
                                text.set_ui_text(item.UnusualName);
                                var name = item.Name;
                                // Falls back to the full code when no name is known yet, for
                                // example before the timer has filled it, or when it is the
                                // placeholder "--".
                                if (string.IsNullOrEmpty(name) || name == "--")
                                {
                                    name = item.FullCode;
                                }
                                speakText = name + text.Text;
                            });

                            // The returned task is not awaited, so the loop queues every item
                            // without waiting for playback, and errors inside that task do not
                            // reach this catch.
                            PlaySoundAsync(speakText);
                        }
                    }
                    catch (Exception)
                    {
                        Logger.Error($"准备播报单项数据 '{item.Name}' 时发生异常。", true);
                    }
                }
            }
        }
        /// <summary>
        /// CreateWatchAssistItem gets the pending stack so it can queue items that lack a name;
        /// records it turns into null are skipped.
        /// </summary>
        private List<WatchAssistItemData> PushInitData(WatchAssistDataV3 replied, bool isIndex)
        {
            List<WatchAssistItemData> itemList = new List<WatchAssistItemData>();

            if (replied?.data == null || replied.data.Count == 0)
            {
                return itemList;
            }

            foreach (var dict in replied.data)
            {
                var item = WatchAssistItemData.CreateWatchAssistItem(dict, _pendingSecurityCodes);
                if (item != null)
                {
                    itemList.Add(item);
                }
            }

            return FilterItems(itemList, _configManager, isIndex);
        }

        private async Task PlaySoundAsync(string textToSpeak = "")
        {
            // The player is created on first use and its play task is restarted whenever it is not
            // running.
            _voicePlayer ??= new VoicePlayer();

            if (!_voicePlayer.IsRunning())
            {
                await _voicePlayer.StartPlayTaskAsync();
            }

            _voicePlayer.PlaySound(textToSpeak);
        }

        /// <summary>
        /// Any voice setting change restarts monitoring, so subscriptions and the one-time loads
        /// follow the new options.
        /// </summary>
        private void VoiceSettingChanged(VoiceSettingEvent argEvent)
        {
            StopMonitoring();
            _soundConfig = _configManager.GetSoundConfig();
            StartMonitoring();
        }

        /// <summary>
        /// Returns true when any checked market box of the first config item matches the item.
        /// Example: with "Entre" checked and IsCYBSecurity true for the item, it returns true, so
        /// AllMarket is not satisfied for that item.
        /// </summary>
        private bool FilterMarket(WatchAssistItemData item)
        {
            foreach (var chechBox in WatchAssistsUserConfig.Instance.WatchAssistsConfig.WatchAssistItemes[0].Checkboxes)
            {
                if (chechBox.IsChecked)
                {
                    // The new stock list is loaded once, on the first pass with the ST or new stock
                    // box checked; the call is not awaited, so early items compare against an
                    // empty list.
                    if (!_isInitNewStock && chechBox.Identity is "ST" or "NewStock")
                    {
                        _isInitNewStock = true;
                        MarketChanged("SH");
                    }
                    bool result = chechBox.Identity switch
                    {
                        "Scitec" => SecurityToBlock.instance.IsKCBSecurity(item.Security),
                        "Entre" => SecurityToBlock.instance.IsCYBSecurity(item.Security),
                        "ST" => item.Security.IsSzt() || item.Security.IsStBlock(),
                        "NewStock" => _newStockSecurity.Contains(item.Security),
                        "BeiJingStocks" => item.Security.Market == Markets.USTM,
                        _ => false
                    };

                    if (result) 
                        return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Walks every checked child of the config item and, depending on the item's ID, applies a
        /// range check or the generic rules; each rule that passes adds the item to
        /// filteredItemList.
        /// </summary>
        private void Screen(List<WatchAssistItemData> filteredItemList, WatchAssistItemData item, WatchAssistItems configItem)
        {
            if (item == null || configItem?.ItemParent == null)
            {
                return;
            }

            try
            {

                foreach (var addedItem in configItem.ItemParent)
                {
                    foreach (var child in addedItem.WatchAssistItems)
                    {
                        if (!string.IsNullOrEmpty(child?.Id) && child.IsChecked)
                        {
                            // An ID that is not numeric is logged and skipped, not treated as an
                            // error.
                            if (!int.TryParse(child.Id, out int configId))
                            {
                                Logger.Error($"无法解析配置项 ID: {child.Id}", true);
                                continue;
                            }

                            if (_riseQuicklyIds.Contains(item.ID) && configId == 1074269404)
                            {
                                // When the end value is 10.5 the range is open-ended. Example:
                                // start 3, end 5: Number 4 passes and 5 fails; with end 10.5,
                                // Number 12 passes.
                                ProcessThresholdCheck(filteredItemList, item, child, (start, end, val) =>
                                    Math.Abs(end - 10.5) < 0.001 ? start <= val : start <= val && val < end);
                            }
                            else if (_fallQuicklyIds.Contains(item.ID) && configId == 1074269405)
                            {
                                // Mirror of the rise check on negative values. Example: start 3,
                                // end 5: Number -4 passes, while -6 and -2 fail; with end 10.5,
                                // any value at or below -3 passes.
                                ProcessThresholdCheck(filteredItemList, item, child, (start, end, val) =>
                                    Math.Abs(end - 10.5) < 0.001 ? -start >= val : -start >= val && val >= -end);
                            }
                            else if (child.Id == item.ID)
                            {
                                ProcessGenericItem(filteredItemList, item, child, configId);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The item's details are logged and reported to APM, and an item that throws is
                // not added.
                var dateTimeInfo = WeldalioHelper.ConvertMicroSecondsStampToDateTime(item.TimeStamp);
                var debugInfo = $"筛选推送数据时发生异常。股票: {item.Name}, 价格: {item.Price}, 数量: {item.Number}, 涨幅: {item.Gains}%, 时间: {dateTimeInfo}, ID: {item.ID}";
                Logger.Error(debugInfo, true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(WatchAssistService),
                    Business = nameof(Screen),
                    Message = debugInfo
                }, ex);
            }
        }




        /// <summary>
        /// Reads only the first special control of the first title; if either is missing, nothing
        /// is added.
        /// </summary>
        private static void ProcessThresholdCheck(List<WatchAssistItemData> list, WatchAssistItemData item, WatchAssistItem watchAssistItemConfig, Func<double, double, double, bool> conditionChecker)
        {
            if (watchAssistItemConfig.ControlsTitle?.Count > 0)
            {
                if (watchAssistItemConfig.ControlsTitle[0].WatchAssistSpecialControls?.Count > 0)
                {
                    var specialControl = watchAssistItemConfig.ControlsTitle[0].WatchAssistSpecialControls[0];
                    if (conditionChecker(specialControl.StartValue, specialControl.EndValue, item.Number))
                    {
                        list.Add(item);
                    }
                }
            }
        }

        private static void ProcessGenericItem(List<WatchAssistItemData> list, WatchAssistItemData item, WatchAssistItem watchAssistItemConfig, int configId)
        {
            // Only an empty title list adds the item unconditionally; a null list compares as not
            // equal to 0 and goes on to the checks below.
            if (watchAssistItemConfig.ControlsTitle?.Count == 0)
            {
                list.Add(item);
                return;
            }

            var hasSingleValue = watchAssistItemConfig.ControlsTitle?.Count > 0 && watchAssistItemConfig.ControlsTitle[0].WatchAssistControls?.Count > 0;
            // The single-value branch needs exactly one control; exactly two controls select the
            // min/max branch, and any other count adds nothing.
            var hasMinMaxValues = watchAssistItemConfig.ControlsTitle?.Count > 0 && watchAssistItemConfig.ControlsTitle[0].WatchAssistControls?.Count == 2;

            if (hasSingleValue && watchAssistItemConfig.ControlsTitle[0].WatchAssistControls.Count == 1)
            {
                var value = watchAssistItemConfig.ControlsTitle[0].WatchAssistControls[0].Value;
                switch (configId)
                {
                    case 1074269433: 
                    case 1074269434: 
                        // The threshold is scaled by 1e8. Example: value 1 needs an absolute Gains
                        // of at least 100,000,000.
                        if (Math.Abs(item.Gains) >= value * 1e8) list.Add(item);
                        return;
                    case 1074269395: 
                        var specialControl395 = watchAssistItemConfig.ControlsTitle[0].WatchAssistSpecialControls?[0];
                        var condition395_1 = specialControl395 != null && item.Number >= specialControl395.StartValue;
                        // Example: value 2, special range 3..5, Number 4, Gains 2.5: the first
                        // condition is true, so the check goes on; the second and third conditions
                        // are also true, so Gains must be at most -3, which fails, and the item is
                        // not added.
                        if (!(condition395_1 || (item.Number >= value))) break;

                        {
                            var condition395_2 = condition395_1 && item.Number <= specialControl395.EndValue;
                            var condition395_3 = item.Gains >= value;

                            var gainsCondition = false;

                            if (condition395_2 && condition395_3)
                            {
                                gainsCondition = item.Gains <= (-specialControl395.StartValue);
                            }
                            else
                            {
                                gainsCondition = item.Gains >= value;
                            }

                            if (!gainsCondition) break;
                        }
                        list.Add(item);
                        return;
                    case 1074269435: 
                    case 1074269436: 
                        if (Math.Abs(item.Gains) >= value) list.Add(item);
                        break;
                    case 4132267: 
                    case 4132268: 
                        if (item.Number > value) list.Add(item);
                        break;
                    case 4132269: 
                    case 4132272: 
                        if (item.Gains > value) list.Add(item);
                        break;
                    case 1074269410: 
                    case 1074269411: 
                        // Equivalent to Number > value * 100; example: value 5 needs Number above
                        // 500.
                        if (item.Number * 100 > value * 10000) list.Add(item);
                        return;
                    case 723865:
                    case 723866: 
                        if (Math.Abs(item.Gains) > value) list.Add(item);
                        return;
                    default:
                        if (item.Number >= value) list.Add(item);
                        return;
                }
            }
            else if (hasMinMaxValues)
            {
                var minValue = watchAssistItemConfig.ControlsTitle[0].WatchAssistControls[0].Value;
                var maxValue = watchAssistItemConfig.ControlsTitle[0].WatchAssistControls[1].Value;
                // For these boards, a second title replaces both bounds except for the two listed
                // IDs; a null control there keeps the first title's value.
                if (SecurityToBlock.instance.IsKCBSecurity(item.Security) || SecurityToBlock.instance.IsCYBSecurity(item.Security))
                {
                    if (watchAssistItemConfig.ControlsTitle.Count > 1 && configId != 1074269398 && configId != 1074269399)
                    {
                        minValue = watchAssistItemConfig.ControlsTitle[1].WatchAssistControls[0]?.Value ?? minValue;
                        maxValue = watchAssistItemConfig.ControlsTitle[1].WatchAssistControls[1]?.Value ?? maxValue;
                    }
                }
                switch (configId)
                {
                    case 1074269393:
                        if (item.Number >= minValue && item.Gains >= maxValue) list.Add(item);
                        break;
                    case 1074269394: 
                        var minsDie = item.Number >= minValue;
                        var shadowCondition = minsDie && item.Gains >= -maxValue;

                        if (shadowCondition) list.Add(item);
                        break;
                    case 133999:
                        // Example: min 50 and Number 6000 gives 60, which passes; Price is
                        // compared with max, with both sides scaled by 10000.
                        if (item.Number / (double)100 >= minValue && (item.Price * 10000 >= maxValue * 10000)) list.Add(item);
                        break;
                    case 1074269410: 
                    case 1074269411:
                    case 1074269412: 
                    case 1074269422: 
                        if (item.Number / (double)100 >= minValue && (item.Number * 10000 >= maxValue * 10000)) list.Add(item);
                        break;

                }
            }
        }

        /// <summary>
        /// Builds a new list (copy, remove the removed entries, append the added ones) and then
        /// swaps it in; entries in Added are appended even if already present.
        /// </summary>
        private void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            var removedSet = new HashSet<Security>(args.Removed);
            var updated = new List<Security>(_myFavouriteList);
            updated.RemoveAll(security => removedSet.Contains(security));
            updated.AddRange(args.Added);
            _myFavouriteList = updated;
        }

        /// <summary>
        /// Reads the account's watchAssist_plateEdit.ini as a JSON list of block entries. Type "0"
        /// takes a local block by ID, "2" requests a sorted collection for a hex block ID, and "3"
        /// looks up a strategy block and queries its securities; the results are merged through
        /// TryAddWithoutDuplicates. A missing file or failed parse gives an empty list, and any
        /// later failure returns what was gathered so far.
        /// </summary>
        public async static Task<List<Security>> GetBlockSecurity()
        {
            // Range 0 to 9999 sorted by rise percentage, used only by type "2" requests.
            var args = new SortArgs(0, 9999, SortOrder.Descending, QuoteFields.rise_percentage);
            var account = NewProtocol.CurrentToken.Info.Account;
            var configPath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\" + "watchAssist_plateEdit.ini";
            List<Security> result = new List<Security>();
            if (!System.IO.File.Exists(configPath))
                return result;

            try
            {
                var jsonContent = System.IO.File.ReadAllText(configPath);

                List<WatchAssistBlockConfig> list = null;
                if (!JsonHelper.DeserializeObject<List<WatchAssistBlockConfig>>(jsonContent, ref list))
                    return result;

                foreach (var item in list)
                {
                    // Entries with no Type, and types other than 0, 2 and 3, are skipped.
                    if (string.IsNullOrEmpty(item?.Type))
                    {
                        continue;
                    }

                    if (item.Type.Equals("0"))
                    {  
                        // Convert.ToInt16 throws for a non-numeric or out-of-range ID, which ends
                        // the whole load in the outer catch.
                        var blockList = BlockStockManager.current.GetBlockSecurities(Convert.ToInt16(item.BlockId));
                        result.TryAddWithoutDuplicates(blockList);
                    }
                    else if (item.Type.Equals("2"))
                    { 
                        // Parsed as base 16; example: "1A" gives 26.
                        var blockId = Convert.ToInt32(item.BlockId, 16); 

                        var data = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedCollectionV2(blockId, args), args);

                        result.TryAddWithoutDuplicates(data.securities);
                    }
                    else if (item.Type.Equals("3"))
                    {
                        try
                        {
                            var xn = "";

                            foreach (var subItem in BlockStockManager.current.GetStragyBlockList())
                            {
                                // IDs are compared by their string forms; if no entry matches, xn
                                // keeps its initial value and the query still runs.
                                if (subItem.id.ToString().Equals(item.BlockId.ToString()))
                                {
                                    xn = subItem.xn;
                                    break;
                                }
                            }

                            var querySecurities = await Singleton<WenCaiHttpQuery>.GetInstance().GetQuerySecuritiesAsync(xn, 3000, true);

                            result.TryAddWithoutDuplicates(querySecurities);
                        }
                        catch (Exception ex)
                        {
                            Logger.Info("GetBlockSecurity error " + ex.Message, true);
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error("加载板块配置失败: " + ex.Message, true);
            }

            return result;
        }
    }
}

/*
 * Turns a stock-picking query into a list of securities and a set of table columns, and manages
 * saved strategy blocks that each keep a query together with its securities. Query text reaches
 * SetQuery or DoSearchQuery and then SetQueryHandle. Under an async lock, SetQueryHandle first
 * calls RequestSecuritesAsync, which fills _curSecurities and raises update events. It then calls
 * RequestHeadersAsync, whose column definitions HandleWencaiQuryResult merges into the system
 * column scheme. Two pages share this state, the condition page and the "my strategy" page chosen
 * by CurPageIsMyStrategy, and most results go to one of two parallel sets of events depending on
 * that flag. Three timers drive periodic refreshes between StartDataFeed and StopDataFeed, and
 * search history is kept in a per-user XML file.
 */
using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Core.Protocols;

using Timer = System.Timers.Timer;
using Weldalio.Core.Extension;
using Weldalio.Table.BaseModel;
using Weldalio.DataModel.Business;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using System.Xml;
using System.IO;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Widgets.HttpModel;
using Weldalio.Sdk;
using Weldalio.Widgets;
using Weldalio.Core.Interfaces.DataAccess;
using System.Collections;
using Microsoft.Scripting.Utils;
using System.Threading;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.DataVisualization;
using Weldalio.LayoutManager.Layout;
using System.Windows.Controls;
using Weldalio.Api.Quotes;
using JsonHelper = Weldalio.Util.JsonHelper;
using IwencaiIdManager = Weldalio.Sdk.IwencaiIdManager;
using BlockListChangedAction = Weldalio.Context.Misc.BlockListChangedAction;

namespace Weldalio.Widgets
{
    public class SmartStockPickVM : BaseNotifyPropertyChanged, IWeekEventLanguage
    {
        /// <summary>
        /// EnsureTrailingDelimiter compares only the last non-blank character of a string against
        /// this set, which holds the comma, period, semicolon and colon in both widths.
        /// </summary>
        private static readonly char[] Delimiters = new char[] { '，', '。', '；', '：', ',', '.', ';', ':' }; // 全角和半角都支持

        /// <summary>
        /// 策略被更换 删除 新增 的时候会触发
        /// </summary>
        /// <param name="Data"></param>
        void OnStrategyBlockListChanged(BlockListChanged Data)
        {
            // While IsCanNewBuildStock is false, an unsaved new strategy (inserted by
            // NewBuildStrategy under TEMP_BLOCK_ID) sits in the list. UpdateStrategyBlockList
            // clears the list and rebuilds it from the block manager, which would drop that item,
            // so block changes are ignored until it is saved or cancelled.
            if (!IsCanNewBuildStock)
                return;
            UpdateStrategyBlockList(Data);
        }
        #region ======Property======
        /// <summary>
        /// The manager is looked up again from the plugin context on every access rather than
        /// cached in the view model.
        /// </summary>
        private IStrategyBlockManager _strategyBlockManager => WidgetPluginService.WeldalioContext.UserBusiness.StrategyBlockManager;

        public IWeldalioContext context => WeldalioContextHelper.WeldalioContext;

        public IApmCenter apmCenter => context?.GetInterface<IApmCenter>();

        /// <summary>
        /// This is the security list of the latest query result. It is cleared and refilled in
        /// place, so every update event hands out the same list instance. Saving, transferring to
        /// blocks and block updates all read it, and most writers hold _lockobj.
        /// </summary>
        public List<Security> _curSecurities { get; set; }

        private readonly string _conditionUrl;
        private readonly string _marketGuid;
        private readonly string _industryGuid;
        private string _selectionParam;
        /// <summary>
        /// HandleWencaiQuryResult clears this list and refills it with the RelatedObj of each reply
        /// column, cast with "as", so a column whose RelatedObj is not an IwencaiField contributes
        /// a null entry.
        /// </summary>
        private readonly List<Weldalio.Core.IwencaiField> _fieldResults;
        /// <summary>
        /// On each Elapsed event this timer re-runs the current SearchContent through
        /// RequestSecurites. _requestBlockPercentTimer drives UpdatePercentData and
        /// _visualBackgroundTimer drives UpdateAllVisualBackgroundData, as wired in
        /// InitRequestTimer.
        /// </summary>
        private readonly Timer _requestTimer;
        private readonly Timer _visualBackgroundTimer;
        private readonly Timer _requestBlockPercentTimer;
        /// <summary>
        /// RemoveSelection sets this flag around its unchecking of items, so that UpdateSelected
        /// ignores the selection callbacks those changes produce instead of issuing a query for
        /// each one.
        /// </summary>
        private bool _isInternalAction;
        /// <summary>
        /// This is a gate on querying. DoSearchQuery and SetQueryHandle return at once while it is
        /// false. Methods that push several selections in a row clear it, then set it back and
        /// issue a single SetQuery. SetQuery also runs its content check only while it is true.
        /// </summary>
        public bool AllowSetQuery { get; set; }

        /// <summary>
        /// 搜索区域
        /// </summary>
        private readonly object _lockobj;
        /// <summary>
        /// Guards adds, removes and index-based reads of SmartStockStrategyList in the rebuild,
        /// insert, remove and percentage code paths.
        /// </summary>
        private readonly object _lockStrategyList;
        /// <summary>
        /// Guards ConditionCollection in AddCondition, RemoveCondition and
        /// UpdateAllVisualBackgroundData.
        /// </summary>
        private readonly object _lockCondition;
        /// <summary>
        /// Holds the query last passed to RequestSecuritesAsync, and every async reply is compared
        /// against it before use. Example: the user queries "A" and then "B", and A's reply arrives
        /// after B started; since the field now holds "B", A's securities and columns are
        /// discarded.
        /// </summary>
        private string _checkContentFit;
        /// <summary>
        /// Re-entry flag for SaveBlocks. A save requested while another is running returns
        /// immediately and is not queued.
        /// </summary>
        private bool _isSaving;
        /// <summary>
        /// AutoRefreshHandle acts on the strategy page only while this is true. StrategyChanged
        /// clears it around its own AutoRefresh assignment so that restoring a block's setting is
        /// not written back to the block's IsLocked.
        /// </summary>
        private bool _allowAutoRefresh;
        /// <summary>
        /// Stores the auto-refresh choice made on the condition page. It is written by
        /// AutoRefreshHandle and copied back into AutoRefresh when CurPageIsMyStrategy turns false.
        /// </summary>
        private bool _conditionAutoRefresh;
        /// <summary>
        /// Upper bound on a strategy name in ChangeStrategyName, and the truncation length used by
        /// the delete confirmation text.
        /// </summary>
        private readonly int BlockNameMaxLength;
        /// <summary>
        /// Models whose display text LanguageChangedEvent refreshes. AddNewLangIntf keeps it in
        /// step with the model properties below.
        /// </summary>
        private IList<IUpdateLanguage> UpdateLangIntfs;
        /// <summary>
        /// SetQuery drops the oldest entries of SearchHistorys once the count goes above this
        /// value.
        /// </summary>
        private const int MaxLenOfSearchHistory = 20;

        /// <summary>
        /// 返回问财肯请求的股票列表最大长度
        /// </summary>
        private const int MAXSECURITYNUM = 1000;
        /// <summary>
        /// Block id of the unsaved strategy created by NewBuildStrategy, and the key under which
        /// column schemes and header caches are kept until SaveStrategy moves them to the real
        /// block id.
        /// </summary>
        private const int TEMP_BLOCK_ID = -9999;
        /// <summary>
        /// Serializes SetQueryHandle and RefreshAsync, so that a timer refresh and a user query
        /// cannot interleave their request and result updates on the shared fields.
        /// </summary>
        private readonly AsyncLock _threadAsyncLock = new AsyncLock();
        /// <summary>
        /// Holds 0 or 1 and is swapped with Interlocked.Exchange in UpdateHotRecommend, so a call
        /// made while a previous one is still running returns at once.
        /// </summary>
        private int _updateLock = 0;
        /// <summary>
        /// DoSearchQuery runs SetQuery only when the text differs from this value. It starts as
        /// null, so the first call always goes through.
        /// </summary>
        private string _lastSearchContent;
        /// <summary>
        /// Re-entry flag for UpdatePercentData, which both the percent timer and StartDataFeed
        /// call.
        /// </summary>
        private bool _isUpdateingPercent;
        /// <summary>
        /// The visible window of the strategy list. UpdatePercentData refreshes only items inside
        /// it, and a ViewCnt of 0 means the whole list.
        /// </summary>
        public VisibleRange VisRange { get; set; }
        public struct VisibleRange
        {
            /// <summary>
            /// Index of the first visible strategy item.
            /// </summary>
            public int TopIndex;
            /// <summary>
            /// Number of visible strategy items; 0 means unknown and UpdatePercentData then covers
            /// every item.
            /// </summary>
            public int ViewCnt;
        }

        StrategyBlockHeaderManager _headerManager;
        /// <summary>
        /// 策略板块列头缓存管理
        /// </summary>
        private StrategyBlockHeaderManager HeaderManager
        {
            get
            {
                // Created on first use, so the header cache exists only once a header request or a
                // save touches it.
                if (_headerManager == null)
                {
                    _headerManager = new StrategyBlockHeaderManager();
                }
                return _headerManager;
            }
        }

        SmartStockIndexWebModel _hotIndex;
		/// <summary>
		/// 热门指数
		/// </summary>
		public SmartStockIndexWebModel HotIndex
        {
            get { return _hotIndex; }
            set
            {
                // AddNewLangIntf removes the old model from UpdateLangIntfs and translates the new
                // one right away, before it becomes visible through the property. MarketDatas,
                // SmartStockConditionData and WencaiResultData use the same steps.
                AddNewLangIntf(_hotIndex, value);
                _hotIndex = value;
                RaisePropertyChanged(nameof(HotIndex));
            }
        }

        SmartStockMarketWebModel _marketDatas;
        /// <summary>
        /// 收艺
        /// </summary>
        public SmartStockMarketWebModel MarketDatas
        {
            get { return _marketDatas; }
            set
            {
                AddNewLangIntf(_marketDatas, value);
                _marketDatas = value;
                RaisePropertyChanged(nameof(MarketDatas));
            }
        }

        SmartStockConditionModel _smartStockConditionData;
        /// <summary>
        /// 指标
        /// </summary>
        public SmartStockConditionModel SmartStockConditionData
        {
            get { return _smartStockConditionData; }
            set
            {
                AddNewLangIntf(_smartStockConditionData, value);
                _smartStockConditionData = value;
                RaisePropertyChanged(nameof(SmartStockConditionData));
            }
        }

        WencaiResultDataModel _wencaiResultData;
        /// <summary>
        /// 问财接口返回数据
        /// </summary>
        public WencaiResultDataModel WencaiResultData
        {
            get { return _wencaiResultData; }
            set
            {
                AddNewLangIntf(_wencaiResultData, value);
                _wencaiResultData = value;
                RaisePropertyChanged(nameof(WencaiResultData));
            }
        }

        string _searchContent;
        /// <summary>
        /// 查询内容
        /// </summary>
        public string SearchContent
        {
            get { return _searchContent; }
            set
            {
                _searchContent = value;
                RaisePropertyChanged(nameof(SearchContent));
            }
        }

        bool _autoRefresh;
        /// <summary>
        /// 自动刷新
        /// </summary>
        public bool AutoRefresh
        {
            get { return _autoRefresh; }
            set
            {
                // Calling Stop and then Start restarts the interval, so the first automatic query
                // comes a full interval after auto-refresh is switched on.
                _autoRefresh = value;
                if (value)
                {
                    _requestTimer.Stop();
                    _requestTimer.Start();
                }
                else
                {
                    // Only the query timer stops here. The percent and chart-background timers
                    // keep running until StopDataFeed.
                    _requestTimer.Stop();
                }
                RaisePropertyChanged(nameof(AutoRefresh));
            }
        }

        bool _isCanNewBuildStock;
        /// <summary>
        /// 是否能创建新板块
        /// </summary>
        public bool IsCanNewBuildStock
        {
            get { return _isCanNewBuildStock; }
            set
            {
                _isCanNewBuildStock = value;
                RaisePropertyChanged(nameof(IsCanNewBuildStock));
            }
        }
        /// <summary>
        /// Set only while UpdateStrategyBlockList reselects an item. StrategyChanged then skips the
        /// branch that loads a locked block's stored securities and re-runs the block's query with
        /// force.
        /// </summary>
        bool DoSyncCloudBlock
        {
            get; set;
        }

        string _strategyName;
        /// <summary>
        /// 修改策略名称
        /// </summary>
        public string StrategyName
        {
            get { return _strategyName; }
            set
            {
                _strategyName = value;
                RaisePropertyChanged(nameof(StrategyName));
            }
        }

        DateTime _updateTime;
        /// <summary>
        /// 最近一次更新时间
        /// </summary>
        public DateTime UpdateTime
        {
            get { return _updateTime; }
            set
            {
                _updateTime = value;
                RaisePropertyChanged(nameof(UpdateTime));
            }
        }


        /// <summary>
        /// The most recent merged column set from HandleWencaiQuryResult, containing system columns
        /// plus up to 10 reply columns.
        /// </summary>
        public Table.BaseModel.IDDtos[] ColumnArray { get; set; }

        /// <summary>
        /// 自选股的股票数量
        /// </summary>
        int _selfSecuritesCount;
        /// <summary>
        /// 自选股的股票数量
        /// </summary>
        public int SelfSecuritesCount
        {
            get { return _selfSecuritesCount; }
            set
            {
                _selfSecuritesCount = value;
                RaisePropertyChanged(nameof(SelfSecuritesCount));
            }
        }

        bool _selfStockIscheck;
        /// <summary>
        /// 自选股是否被选中
        /// </summary>
        public bool SelfStockIscheck
        {
            get { return _selfStockIscheck; }
            set
            {
                _selfStockIscheck = value;
                RaisePropertyChanged(nameof(SelfStockIscheck));
            }
        }

        bool _editIsOpen;
        /// <summary>
        /// 是否弹出策略修改编辑框
        /// </summary>
        public bool EditIsOpen
        {
            get { return _editIsOpen; }
            set
            {
                _editIsOpen = value;
                RaisePropertyChanged(nameof(EditIsOpen));
            }
        }

        bool _okBtnIsEnabled;
        /// <summary>
        /// 板块选择弹窗上是否能按确认键
        /// </summary>
        public bool OkBtnIsEnabled
        {
            get { return _okBtnIsEnabled; }
            set
            {
                _okBtnIsEnabled = value;
                RaisePropertyChanged(nameof(OkBtnIsEnabled));
            }
        }

        bool _isCanSaveStrategy;
        /// <summary>
        /// 是否允许保存
        /// </summary>
        public bool IsCanSaveStrategy
        {
            get { return _isCanSaveStrategy; }
            set
            {
                _isCanSaveStrategy = value;
                RaisePropertyChanged(nameof(IsCanSaveStrategy));
            }
        }

        bool _securitesCountOverTheLimit;
        public bool SecuritesCountOverTheLimit
        {
            get { return _securitesCountOverTheLimit; }
            set
            {
                _securitesCountOverTheLimit = value;
                RaisePropertyChanged(nameof(SecuritesCountOverTheLimit));
            }
        }

        bool _curPageIsMyStrategy;
        /// <summary>
        /// 当前页面是否是我的策略页面
        /// </summary>
        public bool CurPageIsMyStrategy
        {
            get { return _curPageIsMyStrategy; }
            set
            {
                // Only an actual change is handled, so assigning the current value raises no
                // events and leaves _selectionParam untouched.
                if (_curPageIsMyStrategy != value)
                {
                    _curPageIsMyStrategy = value;
                    RaisePropertyChanged(nameof(CurPageIsMyStrategy));
                    if (value)
                    {
                        MyStrategyResetSearchContentEvent?.Invoke(value, new EventArgs());
                    }
                    else
                    {
                        // When leaving the strategy page, the condition page's own auto-refresh
                        // choice is restored, the search box is hidden and the condition query is
                        // re-run if auto-refresh was on.
                        AutoRefresh = _conditionAutoRefresh;
                        SearchTxbVisibility = false;
                        ResetSearchContentEvent?.Invoke(value, new EventArgs());
                        if (_conditionAutoRefresh)
                        {
                            SetQuery(SearchContent);
                        }
                    }
                    // Clearing the last header query makes the next SetQueryHandle request columns
                    // again, even for the same text, because the page and therefore the column
                    // target have changed.
                    _selectionParam = string.Empty;
                }
            }
        }

        /// <summary>
        /// 当前操作的策略块
        /// </summary>
        public SmartStockStrategyItemModel DropStrategyItem { get; set; }

        /// <summary>
        /// 我的策略页面搜索框显隐
        /// </summary>
        public bool SearchTxbVisibility { get; set; }

        /// <summary>
        /// 滚动条是否拖拽移动
        /// </summary>
        public bool IsSilderRangeMove { get; set; }

        /// <summary>
        /// 是否处于手动选择数据状态
        /// </summary>
        public bool IsCheckInputDataState { get; set; }

        //全部市场
        public ObservableCollection<string> MarketCollection { get; set; }

        //全部行业
        public ObservableCollection<SmartStockIndustryInfo> IndustryCollection { get; set; }

        /// <summary>
        /// 指标集合集合
        /// </summary>
        public ObservableCollection<SmartStockConditionChild> ConditionCollection { get; set; }

        /// <summary>
        /// 策略集合
        /// </summary>
        public ObservableCollection<SmartStockStrategyItemModel> SmartStockStrategyList { get; set; }

        /// <summary>
        /// 问财接口返回的热门荐股 目前写死的版块
        /// </summary>
        public ObservableCollection<string> HotRecommends { get; set; }

        /// <summary>
        /// 行业热榜
        /// </summary>
        public ObservableCollection<string> HotIndustrys { get; set; }

        /// <summary>
        /// 概念热榜
        /// </summary>
        public ObservableCollection<string> HotConcepts { get; set; }

        /// <summary>
        /// 板块股集合
        /// </summary>
        public ObservableCollection<SmartStockBlockStockItemModel> BlockStockCollection { get; set; }


        /// <summary>
        /// 搜索历史
        /// </summary>
        public ObservableCollection<string> SearchHistorys { get; set; }

        bool _isExpandChucks { get; set; }
        public bool IsExpandChucks
        {
            get { return _isExpandChucks; }
            set
            {
                _isExpandChucks = value;
                RaisePropertyChanged(nameof(IsExpandChucks));
            }
        }

        #endregion

        #region ======Command======
        /// <summary>
        /// 添加条件指标命令
        /// </summary>
        public CustomCommand AddConditionCommand { get; set; }
        /// <summary>
        /// 移除指标
        /// </summary>
        public CustomCommand RemoveConditionCommand { get; set; }

        /// <summary>
        /// 点击筛选行业时 请求数据
        /// </summary>
        public CustomCommand IndustryDropDownOpenedCommand { get; set; }

        /// <summary>
        /// 指标筛选项发生改变
        /// </summary>
        public CustomCommand UpdateSelectedCommand { get; set; }

        /// <summary>
        /// 搜索请求
        /// </summary>
        public CustomCommand SearchCommand { get; set; }

        /// <summary>
        /// 搜索请求返回股票列表
        /// </summary>
        public CustomCommand SearchSecuritysCommand { get; set; }

        /// <summary>
        /// 切换策略板块
        /// </summary>
        public CustomCommand StrategyChangedCommand { get; set; }

        /// <summary>
        /// 新建策略板块
        /// </summary>
        public CustomCommand NewBuildStrategyCommand { get; set; }

        /// <summary>
        /// 保存策略板块
        /// </summary>
        public CustomCommand SaveStrategyCommand { get; set; }
        /// <summary>
        /// 清空策略板块
        /// </summary>
        public CustomCommand ReSetCommand { get; set; }

        /// <summary>
        /// 删除策略板块
        /// </summary>
        public CustomCommand RemoveStrategyCommand { get; set; }

        /// <summary>
        /// 修改策略板块名称
        /// </summary>
        public CustomCommand ChangeStrategyNameCommand { get; set; }

        /// <summary>
        /// 转板选择弹窗 查详情弹窗出现时触发 
        /// </summary>
        public CustomCommand LoadAddGroupCommand { get; set; }

        /// <summary>
        /// 转板 查详情时 自选股板块选中与否
        /// </summary>
        public CustomCommand BlockStockIsCheckedCommand { get; set; }

        /// <summary>
        /// 板块中板块股选中与否
        /// </summary>
        public CustomCommand BlockStockSecuritesChangedCommand { get; set; }

        /// <summary>
        /// 鼠标进入策略板块
        /// </summary>
        public CustomCommand StrategyEnterCommand { get; set; }

        /// <summary>
        /// 鼠标离开策略板块
        /// </summary>
        public CustomCommand StrategyLeaveCommand { get; set; }

        /// <summary>
        /// 转板弹窗中 板块是否选择
        /// </summary>
        public CustomCommand BlockStockCheckedAnyCommand { get; set; }

        /// <summary>
        /// 当前策略设置取消操作
        /// </summary>
        public CustomCommand CancelModifyCommand { get; set; }

        /// <summary>
        /// 自动刷新命令
        /// </summary>
        public CustomCommand AutoRefreshCommand { get; set; }

        /// <summary>
        /// 框选复制命令
        /// </summary>
        public RoutedUICommand CopyCommand { get; set; }

        /// <summary>
        /// 框选粘贴命令
        /// </summary>
        public RoutedUICommand PasteCommand { get; set; }

        /// <summary>
        /// 框选删除命令
        /// </summary>
        public RoutedUICommand CutCommand { get; set; }
        #endregion

        #region ======Event======
        public event EventHandler UpdateSelectedEvent;
        public event EventHandler UpdateMyStrategySelectedEvent;
        public event EventHandler UpdateRelatedQuotationEvent;
        public event EventHandler UpdateMyStrategyRelatedQuotationEvent;
        public event EventHandler UpdateSecuritiesEvent;
        public event EventHandler UpdateMyStrategySecuritiesEvent;
        public event EventHandler ClearSearchEvent;
        public event EventHandler SaveStrategyEvent;
        public event RoutedEventHandler MyStrategySaveEvent;
        public event EventHandler UnselectionIndustryEvent;
        public event EventHandler UnselectionMarketEvent;
        public event EventHandler HotRecommendShow;
        public event EventHandler ResetSearchContentEvent;
        public event EventHandler MyStrategyResetSearchContentEvent;
        public event EventHandler MyStrategyClearSearchEvent;
        public event RoutedEventHandler MyStrategyNewBuildEvent;
        public event EventHandler LoadingStartEvent;
        public event EventHandler MystrategyLoadingStartEvent;
        public event EventHandler SaveFailedEvent;
        public event EventHandler SearchNullEvent;
        public event EventHandler MystrategySearchNullEvent;
        public event EventHandler MystrategyCountUpdateEvent;
        public event EventHandler NotifyEditModeChangeEvent;
        #endregion

        #region ======Method======
        public void StartDataFeed()
        {
            // The timers are started first, and then each update runs once immediately so data
            // appears without waiting a full interval. Hot index and market hints are refreshed
            // only here.
            _requestTimer.Start();
            _requestBlockPercentTimer.Start();
            _visualBackgroundTimer.Start();
            UpdatePercentData();
            UpdateAllVisualBackgroundData();
            UpdateHotIndexAndMarket();
        }

        public void StopDataFeed()
        {
            // Only the timers stop. A request already started by a tick keeps running to
            // completion.
            _requestTimer.Stop();
            _requestBlockPercentTimer.Stop();
            _visualBackgroundTimer.Stop();
        }

        private void InitRequestTimer()
        {
            // Each call adds another handler to each timer, so this must run once per instance or
            // every tick would do the work twice.
            _requestTimer.Elapsed += (sender, e) =>
            {
                RequestSecurites();
            };

            _requestBlockPercentTimer.Elapsed += (sender, e) =>
            {
                UpdatePercentData();
            };

            _visualBackgroundTimer.Elapsed += (sender, e) =>
            {
                UpdateAllVisualBackgroundData();
            };
        }

        /// <summary>
        /// 增加指标
        /// </summary>
        /// <param name="value"></param>
        private async void AddCondition(object value)
        {
            // Finds the first tree child whose Value equals the argument's text, adds it to
            // ConditionCollection and returns; later matches are not considered. Children that are
            // not of type "input" are only added, with no selection text and no query.
            if (SmartStockConditionData == null)
                return;
            foreach (var item in SmartStockConditionData.Data.Tree)
            {
                foreach (var child in item.Children)
                {
                    if (child.Value == value?.ToString())
                    {
                        lock (_lockCondition)
                        {
                            ConditionCollection.Add(child);
                        }

                        //指标下箭头框选 __resetValue
                        if (child.Type == "input")
                        {
                            // For a range condition, the selection text reads Label, StartValue,
                            // Unit, "~", EndValue, Unit, and then a delimiter. Example: Label
                            // "PE", range 10 to 90, empty Unit gives "PE10~90，". AllowSetQuery is
                            // false while the event runs, so listeners cannot start a query
                            // halfway through.
                            SetInputTypeRange(child);
                            this.AllowSetQuery = false;
                            try
                            {
                                SelectionInfoModel selectionInfo = new SelectionInfoModel()
                                {
                                    Marking = child.Value,
                                    Content = $"{child.Label}{child.StartValue.ToString()}{child.Unit}~{child.EndValue.ToString()}{child.Unit}"
                                };
                                selectionInfo.Content = EnsureTrailingDelimiter(selectionInfo.Content);
                                UpdateSelectedEvent?.Invoke(selectionInfo, new EventArgs());
                                // The gate must be reopened before SetQuery, because
                                // SetQueryHandle returns immediately while AllowSetQuery is false.
                                this.AllowSetQuery = true;
                                SetQuery(SearchContent);
                                // The chart background for the new condition is fetched after the
                                // query has been started. SetQuery is not awaited, so the two run
                                // side by side.
                                await VisualBackgroundDataHandle(child);
                            }
                            catch (System.Exception e)
                            {
                                Logger.Error("AddCondition Error:" + e.Message, true);
                            }
                            finally
                            {
                                this.AllowSetQuery = true;
                            }
                        }
                        // Returns after the first match whether or not it was a range condition.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 多语言变动时 替换多语言文本
        /// </summary>
        /// <param name="oldIntf"></param>
        /// <param name="newIntf"></param>
        void AddNewLangIntf(IUpdateLanguage oldIntf, IUpdateLanguage newIntf)
        {
            // A null or unregistered old value removes nothing. A null new value only removes the
            // old one and translates nothing.
            if (UpdateLangIntfs.Contains(oldIntf))
                UpdateLangIntfs.Remove(oldIntf);

            if (newIntf == null) return;
            UpdateLangIntfs.Add(newIntf);
            newIntf.UpdateLanguageText();
        }

        /// <summary>
        /// 获取当前用户的搜索记录持久化文件路径
        /// </summary>
        /// <returns></returns>
        private string GetSearchHistorySavedPath()
        {

            // The path has the form <app base>/users/<account>/Cache/SearchHistory.xml. As a side
            // effect, historySavedDirPath is set here, and GetSmartStockConfig depends on that
            // before it creates the directory.
            string cacheUserAccount = context.UserInfo.UserAccount;
            string strUserDataDir = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users"), cacheUserAccount);
            historySavedDirPath = Path.Combine(strUserDataDir, "Cache");
            string historySavedFilePath = Path.Combine(historySavedDirPath, historySavedFileName);
            return historySavedFilePath;
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        const string historySavedFileName = ("SearchHistory.xml");
        /// <summary>
        /// 文件路径
        /// </summary>
        string historySavedDirPath;
        string _searchHistorySavedPath;
        private string SearchHistorySavedPath
        {
            get
            {
                // The path is computed once and cached, so a change of UserAccount after first use
                // does not move the history file.
                if (string.IsNullOrEmpty(_searchHistorySavedPath))
                {
                    _searchHistorySavedPath = GetSearchHistorySavedPath();
                }
                return _searchHistorySavedPath;
            }
        }

        XmlDocument _smartStockConfig;
        private XmlDocument SmartStockConfig
        {
            get
            {
                // Loaded or created once, then kept in memory. LoadHistoryConfig and
                // SaveHistoryConfig both work on this single document.
                if (_smartStockConfig == null)
                {
                    _smartStockConfig = GetSmartStockConfig();
                }
                return _smartStockConfig;
            }
        }
        private XmlDocument GetSmartStockConfig()
        {
            // Reading SearchHistorySavedPath in the File.Exists check sets historySavedDirPath
            // before CreateDirectory needs it. A missing file is created with a Historys root
            // whose IsExpanded attribute is "false".
            XmlDocument config = new XmlDocument();
            try
            {
                if (File.Exists(SearchHistorySavedPath))
                {
                    config.Load(SearchHistorySavedPath);
                }
                else
                {
                    var root = config.CreateElement(("Historys"));
                    root.SetAttribute("Type", nameof(SmartStockPickVM));
                    root.SetAttribute("IsExpanded", "false");
                    config.AppendChild(root);
                    Directory.CreateDirectory(historySavedDirPath);
                    // Close releases the handle from File.Create, so the following Save can open
                    // the same file.
                    File.Create(SearchHistorySavedPath).Close();
                    config.Save(SearchHistorySavedPath);
                }
                return config;
            }
            catch (System.Exception)
            {
                // On any I/O or XML error, the document is returned as far as it was built,
                // possibly without a root. LoadHistoryConfig and SaveHistoryConfig add a Historys
                // root when one is missing.
                return config;
            }
        }
        /// <summary>
        /// 加载缓存配置的搜索记录
        /// </summary>
        public void LoadHistoryConfig()
        {
            // SearchHistorys is rebuilt from the Item children in file order, oldest first,
            // skipping empty entries. Each entry is translated into the current language as it is
            // read.
            SearchHistorys.Clear();
            var historysNode = SmartStockConfig.SelectSingleNode("Historys");
            if (historysNode == null)
            {
                var root = SmartStockConfig.CreateElement("Historys");
                root.SetAttribute("IsExpanded", "false");
                SmartStockConfig.AppendChild(root);
                historysNode = root;
            }
            if (historysNode != null)
            {
                for (int i = 0; i < historysNode.ChildNodes.Count; i++)
                {
                    var childNode = historysNode.ChildNodes[i];
                    if (!string.IsNullOrEmpty(childNode.InnerText))
                    {
                        // Translation happens on load, so the stored text can differ from what the
                        // list shows.
                        var history = Languages.GetCurrentLanguageText(childNode.InnerText, false, false);
                        SearchHistorys.Add(history);
                    }
                }
            }
            // If the attribute is missing or not a valid boolean, IsExpandChucks keeps its current
            // value.
            if (bool.TryParse(SmartStockConfig.DocumentElement.GetAttribute("IsExpanded"), out var isExpanded))
            {
                IsExpandChucks = isExpanded;
            }

        }

        /// <summary>
        /// 缓存搜索记录
        /// </summary>
        public void SaveHistoryConfig()
        {
            // SelectSingleNode("Historys") matches only a root element of that name, so a document
            // with a differently named root gets a second Historys element appended.
            var historysNode = SmartStockConfig.SelectSingleNode("Historys");
            if (historysNode == null)
            {
                var root = SmartStockConfig.CreateElement("Historys");
                root.SetAttribute("IsExpanded", "false");
                SmartStockConfig.AppendChild(root);
                historysNode = root;
            }
            else
            {
                // XmlNode.RemoveAll drops attributes as well as child nodes. This is why
                // IsExpanded is written again below, after the items.
                historysNode.RemoveAll();
            }

            for (int i = 0; i < SearchHistorys.Count; i++)
            {
                XmlElement itemRootNode = SmartStockConfig.CreateElement("Item");
                itemRootNode.InnerText = SearchHistorys[i];
                historysNode.AppendChild(itemRootNode);
            }

            // This write must follow RemoveAll, because an attribute set earlier would have been
            // cleared with the rest of the node's attributes.
            SmartStockConfig.DocumentElement.SetAttribute("IsExpanded", IsExpandChucks.ToString());
            // Errors from Save, such as an unwritable folder, are not caught here and reach the
            // caller.
            SmartStockConfig.Save(SearchHistorySavedPath);
        }

        /// <summary>
        /// 对下拉滚动条参数进行设置
        /// </summary>
        /// <param name="child"></param>
        private void SetInputTypeRange(SmartStockConditionChild child)
        {
            // A range is set up only when MinValue equals MaxValue, which is treated as "no range
            // configured". A configured range keeps its StartValue and EndValue untouched.
            if (child.MinValue == child.MaxValue)
            {
                if (!string.IsNullOrEmpty(child.Remark))
                {
                    var str = child.Remark.Split('~');
                    if (str != null && str.Count() == 2)
                    {
                        // Remark must hold exactly two parts around "~". Text that is not a number
                        // makes double.Parse throw. With any other number of parts, Min and Max
                        // stay equal, so StartValue and EndValue both end up equal to MinValue.
                        child.MinValue = double.Parse(str[0]);
                        child.MaxValue = double.Parse(str[1]);
                    }
                }
                else
                {
                    // Without a Remark, the range defaults to 0 to 100.
                    child.MinValue = 0;
                    child.MaxValue = 100;
                }

                // The initial selection spans 10% to 90% of the range above the minimum. Example:
                // Remark "0~200" gives StartValue 20 and EndValue 180. The default 0 to 100 gives
                // 10 and 90.
                child.StartValue = child.MinValue + (child.MaxValue - child.MinValue) * 0.1;
                child.EndValue = child.MinValue + (child.MaxValue - child.MinValue) * 0.9;
            }
        }

        /// <summary>
        /// 移除指标
        /// </summary>
        /// <param name="value"></param>
        private void RemoveCondition(object value)
        {
            // The inverse of AddCondition, done under _lockCondition including the event call.
            // value.ToString() throws if value is null. Only the first child whose Value matches
            // is removed.
            lock (_lockCondition)
            {
                foreach (var item in SmartStockConditionData.Data.Tree)
                {
                    foreach (var child in item.Children)
                    {
                        if (child.Value == value.ToString())
                        {
                            // For a multi-choice condition, every option is unchecked so that
                            // adding the condition again starts empty.
                            if (child.Type == "select")
                            {
                                foreach (var grandChild in child.Children)
                                {
                                    grandChild.IsChecked = false;
                                }
                            }
                            ConditionCollection.Remove(child);
                            // Empty Content for the condition's Marking tells listeners to remove
                            // that condition's text from the query.
                            UpdateSelectedEvent?.Invoke(new SelectionInfoModel { Marking = child.Value, Content = string.Empty }, new EventArgs());
                            return;
                        }
                    }
                }
            }
        }

        public void UpdateStrategyBlockList(BlockListChanged relpyData)
        {
            // Only content updates and creations rebuild the list; every other action is ignored.
            if (relpyData == null || !(relpyData.Action.Equals(BlockListChangedAction.UPDATECONTENT) || relpyData.Action.Equals(BlockListChangedAction.CREATE)))
                return;

            var blocks = _strategyBlockManager.GetBlocks();
            if (blocks.Count == 0)
            {
                MystrategyCountUpdateEvent?.Invoke(0, new EventArgs());
                SmartStockStrategyList.Clear();
                StrategyChanged(string.Empty);
                return;
            }
            // Remembers the BlockId of the checked item, so the same block can be reselected after
            // the list is rebuilt. -1 means nothing was checked.
            int curselectionid = -1;
            lock (_lockStrategyList)
            {
                SmartStockStrategyItemModel curitem = (from p in SmartStockStrategyList where p.IsChecked == true select p).FirstOrDefault();
                if (curitem != null)
                {
                    curselectionid = curitem.BlockId;
                }
                SmartStockStrategyList.Clear();
                foreach (var item in blocks)
                {
                    var smartStockStrategyItem = new SmartStockStrategyItemModel
                    {
                        BlockName = item.Name,
                        BlockId = item.Block.id,
                        WencaiQuestions = item.Strategy,
                        IsAutoRefresh = !item.IsLocked
                    };
                    SmartStockStrategyList.Add(smartStockStrategyItem);
                    // Only on UPDATECONTENT does each block refresh its securities.
                    // UpdateSecuriesToBlock is not awaited, so the loop does not wait for the
                    // network, and each auto-refresh block re-queries in the background.
                    if (relpyData.Action.Equals(BlockListChangedAction.UPDATECONTENT))
                    {
                        UpdateSecuriesToBlock(smartStockStrategyItem);
                    }
                }
            }
            IsCanNewBuildStock = true;
            // StrategyChanged reads this flag before it returns, since it has no awaits, so
            // clearing the flag afterwards still takes effect for the reselection.
            DoSyncCloudBlock = true;
            // When a selection existed, the same block is checked again. If that block is gone,
            // the first item is checked instead. When nothing was checked before, nothing is
            // selected.
            if (curselectionid != -1)
            {
                SmartStockStrategyItemModel item = (from p in SmartStockStrategyList where p.BlockId == curselectionid select p).FirstOrDefault();
                if (item != null)
                {
                    item.IsChecked = true;
                    StrategyChanged(item);
                }
                else if ((from p in SmartStockStrategyList select p).FirstOrDefault() != null)
                {
                    (from p in SmartStockStrategyList select p).FirstOrDefault().IsChecked = true;
                    StrategyChanged((from p in SmartStockStrategyList select p).FirstOrDefault());
                }
            }
            DoSyncCloudBlock = false;
            // Listeners get the final count after the rebuild, including 0 from the early return
            // above.
            MystrategyCountUpdateEvent?.Invoke(SmartStockStrategyList.Count, new EventArgs());
        }

        /// <summary>
        /// 确保字符串末尾有一个标点符号，如果没有就添加一个
        /// </summary>
        /// <param name="input">输入字符串</param>
        /// <returns>处理后的字符串</returns>
        public static string EnsureTrailingDelimiter(string input)
        {
            // 处理空或空白字符串
            if (string.IsNullOrWhiteSpace(input))
                return input ?? string.Empty;

            // 去除末尾空白后检查
            var trimmedInput = input.TrimEnd();
            // Examples: "PE<20" becomes "PE<20，". "PE<20; " is returned unchanged, trailing space
            // included, because the check looks past trailing blanks. null becomes "", and an
            // all-blank string is returned as it is.
            if (trimmedInput.Length > 0 && Delimiters.Contains(trimmedInput[^1]))
            {
                return input; // 已有分隔符，返回原字符串
            }

            // 添加中文逗号并返回
            return input + "，";
        }
        #endregion

        /// <summary>
        /// 更新指标框选
        /// </summary>
        /// <param name="value"></param>
        public void UpdateSelected(object value)
        {
            // Callbacks are ignored during RemoveSelection and while a range slider is being
            // dragged, so a drag does not fire a query at every step.
            if (_isInternalAction || this.IsSilderRangeMove == true)
                return;
            if (!CurPageIsMyStrategy)
            {
                // On the condition page, a SelectionInfoModel only updates the text and leaves
                // querying to the caller, while plain text also triggers DoSearchQuery. On the
                // strategy page, only plain text is handled.
                if (value is SelectionInfoModel selectionInfo)
                {
                    selectionInfo.Content = EnsureTrailingDelimiter(selectionInfo.Content);
                    UpdateSelectedEvent?.Invoke(selectionInfo, new EventArgs());
                }
                else if (value is string strContent)
                {
                    strContent = EnsureTrailingDelimiter(strContent);
                    UpdateSelectedEvent?.Invoke(strContent, new EventArgs());
                    // The query uses SearchContent as it stands after the event listeners ran, not
                    // the argument itself.
                    DoSearchQuery(SearchContent);
                }
            }
            else if (value is string strContent)
            {
                strContent = EnsureTrailingDelimiter(strContent);
                UpdateMyStrategySelectedEvent?.Invoke(strContent, new EventArgs());
                DoSearchQuery(SearchContent);
            }

        }

        public void DoSearchQuery(string searchText)
        {
            // _lastSearchContent is recorded only after the gate check passes, so text blocked
            // here is retried on the next call instead of being treated as already sent.
            if (this.AllowSetQuery == false)
                return;

            // Example: two identical calls with "PE<20" give one SetQuery, and "ROE>10" afterwards
            // gives a second.
            if (_lastSearchContent == null || _lastSearchContent.Equals(searchText) == false)
            {
                _lastSearchContent = searchText;
                SetQuery(searchText);
            }
        }

        /// <summary>
        /// 添加行业筛选列表
        /// </summary>
        /// <param name="value"></param>
        private void IndustryDropDownOpened(object value)
        {
            // The returned task is not awaited, so the dropdown opens at once and
            // IndustryCollection fills when the two requests finish.
            RequestIndustryDataAsync();
        }

        /// <summary>
        /// 是否使用定制列头
        /// </summary>
        private bool IsTelsatixHeader { get; } = true;

        /// <summary>
        /// 请求指定模式下的列
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="isEmpty"></param>
        /// <returns></returns>
        private async Task RequestHeadersAsync(string msg, bool isEmpty)
        {
            // IsTelsatixHeader is initialized to true, which selects the header-list path and its
            // per-block cache.
            if (IsTelsatixHeader)
            {
                await TelsatixHttpRequestAsync(msg, isEmpty);
            }
            else
            {
                await WencaiHttpRequestAsync(msg, isEmpty);
            }
        }

        /// <summary>
        /// Https请求 
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private async Task WencaiHttpRequestAsync(string msg, bool isEmpty)
        {
            // isEmpty means the query produced no securities. Returning early leaves ColumnArray
            // and the column events as they were.
            if (isEmpty)
            {
                return;
            }

            string wencaiJson = await Globals.HttpGetStringAsync("http://index-service.example/i/index/index/app/11/?q=" + msg);

            // Columns are applied only if no newer query has started in the meantime (see
            // _checkContentFit).
            if (_checkContentFit == msg)
            {
                var defs = GetWencaiReplyV1(wencaiJson);
                HandleWencaiQuryResult(defs);

            }
        }

        /// <summary>
        /// Https请求
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private async Task TelsatixHttpRequestAsync(string msg, bool isEmpty)
        {
            if (isEmpty)
            {
                return;
            }

            // The checked item is read from the static CurIntance instance, not from this object's
            // list.
            SmartStockStrategyItemModel currentStrategyItem = SmartStockPickVM.CurIntance.SmartStockStrategyList.FirstOrDefault(p => p.IsChecked);

            List<IDDtos> defs = new List<IDDtos>();
            /*
             * 列头服务返回的数据会在本地缓存，缓存规则如下：
             * 
             * 1.如果是自定义板块，且本地数据不为空，且查询条件一致不会请求
             * 2.如果是自定义板块，且本地数据不为空，但查询条件不一致则会请求进行一次请求
             * 3.如果是自定义板块，且本地数据为空则会请求一次
             * 
             * 1.如果是临时板块(问财肯一瞥模式)，且本地数据不为空，且查询条件一致不会请求（这种情况很少概率会出现，但有可能出现用户手动屏蔽了列）
             * 2.如果是临时板块，且本地数据不为空，但查询条件不一致则会请求进行一次请求（转自定义板块后，属于这种情况）
             * 3.如果是临时板块，且本地数据为空则会请求一次
             */
            if (currentStrategyItem != null && CurPageIsMyStrategy == true)
            {
                // Cache example: block 42 cached "PE<20" and msg is "PE<20", so the cached columns
                // are used and nothing is requested. If msg changes and block 42 has its own saved
                // column scheme (cloudDefs not empty), nothing is requested either and the reply
                // list stays empty. Only the temporary block, or a block without a saved scheme,
                // fetches columns.
                int blockId = currentStrategyItem.BlockId;
                bool isTemp = currentStrategyItem.BlockId == TEMP_BLOCK_ID;
                var cloudDefs = Table.TableServiceProvider.Instance.HeadSchemeService.GetBlockItems(blockId);
                var strQuery = HeaderManager.GetQuery(blockId);
                bool isCached = false;
                if (!string.IsNullOrEmpty(strQuery) && strQuery.Equals(msg))
                {
                    // isCached becomes true when the cache entry has Data, even if that data
                    // yields no columns. A query that matches but has empty data therefore still
                    // skips the request.
                    var cacheData = HeaderManager.GetBlockConfig(blockId, false);
                    if (cacheData != null)
                    {
                        defs = GetTelsatixReplyV1(cacheData.Data);
                        isCached = cacheData.Data != null;
                    }
                }

                // The request also stores the reply under this block id, so the next identical
                // query is served from the cache.
                if ((isTemp || cloudDefs.Count <= 0) && (!string.IsNullOrEmpty(msg) && !isCached && defs.Count <= 0))
                {
                    // 临时板块，没有缓存数据 或者是自定义板块，但是没有缓存，也没有本地数据
                    defs = await RequestTelsatixHeaderAsync(msg, blockId);
                }
            }
            else
            {
                // Off the strategy page, or with no checked strategy, columns are always requested
                // and cached under TEMP_BLOCK_ID. SaveNewBlockHeader later moves that cache to the
                // saved block.
                defs = await RequestTelsatixHeaderAsync(msg, TEMP_BLOCK_ID);
            }

            // The same staleness check as in WencaiHttpRequestAsync: an outdated reply does not
            // touch the columns.
            if (_checkContentFit == msg)
            {
                HandleWencaiQuryResult(defs);
            }
        }

        /// <summary>
        /// 处理问财结果
        /// </summary>
        /// <param name="wencaiJson"></param>
        /// <returns></returns>
        public static List<IDDtos> GetWencaiReplyV1(string wencaiJson)
        {
            // Each property of "result" is a section name, and each array element in it becomes
            // one column. If an element lacks any of the seven properties read below, the
            // exception is swallowed and only the columns parsed so far are returned.
            List<IDDtos> columns = new List<IDDtos>();
            try
            {
                using JsonDocument document = System.Text.Json.JsonDocument.Parse(wencaiJson);
                JsonElement root = document.RootElement;
                JsonElement resultElement = root.GetProperty("result");
                foreach (JsonProperty chunk in resultElement.EnumerateObject())
                {
                    string section = chunk.Name;
                    foreach (JsonElement item in chunk.Value.EnumerateArray())
                    {
                        JsonElement index_name = item.GetProperty("index_name");
                        JsonElement show_name = item.GetProperty("show_name");
                        JsonElement timestamp = item.GetProperty("timestamp");
                        JsonElement index = item.GetProperty("index");
                        JsonElement unit = item.GetProperty("unit");
                        JsonElement type = item.GetProperty("type");
                        JsonElement tracesource_flag = item.GetProperty("tracesource_flag");
                        // The column name is show_name, followed by "[timestamp]" when the
                        // timestamp is not empty. Example: show_name "PE" with timestamp "x" gives
                        // "PE[x]".
                        string fieldName = string.IsNullOrEmpty(timestamp.ToString()) ? show_name.ToString() : show_name.ToString() + "[" + timestamp.ToString() + "]";

                        // A fresh id is drawn for every column and used as both IwcId and ID, so
                        // columns stay distinct even when names repeat.
                        int tId = IwencaiIdManager.CreateId();
                        var def = Weldalio.Core.IwencaiField.FromTrunkInfo(fieldName, section, (uint)tId);
                        def.show_name = show_name.ToString();
                        def.index_name = index_name.ToString();
                        def.timestamp = timestamp.ToString();
                        def.IwcId = tId;
                        if (int.TryParse(index.ToString(), out int indexValue))
                        {
                            def.index = indexValue;
                        }
                        def.unit = unit.ToString();
                        // The flag is accepted either as a JSON true or as the string "true";
                        // anything else counts as false.
                        def.tracesource_flag = tracesource_flag.ValueKind == JsonValueKind.True || tracesource_flag.ToString() == "true";
                        def.type = type.ToString();
                        IDDtos dtos = new IDDtos(fieldName, 0, FieldValueColor.COLOR_INDEX_VALUE2, FieldValueFormat.DEFAULT, 100);
                        dtos.IWenCaiData = IDDtosExtensions.ToIWenCaiData(def);
                        dtos.RelatedObj = def;
                        dtos.Type = IDDtosTypes.Wencai;
                        dtos.ID = tId;
                        columns.TryAddWithoutDuplicates(dtos);
                    }
                }
            }
            catch (Exception)
            {
            }
            // At most the first 10 columns are kept. Example: 14 parsed columns give columns 0 to
            // 9.
            if (columns.Count <= 10)
                return columns;
            return columns.GetRange(0, 10);
        }

        /// <summary>
        /// 请求定制列头信息
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        async Task<List<IDDtos>> RequestTelsatixHeaderAsync(string msg, int blockId)
        {
            // The query is escaped for the query string. A null reply, a non-zero StatusCode or
            // missing Data is logged and yields an empty list, without touching the header cache.
            var responseContent = await Globals.HttpGetStringAsync("https://apigate.example/d/platform/headerlist/new/v1/query?query=" + Uri.EscapeDataString(msg));
            var defInfo = JsonHelper.DeserializeObjectByString<ApiResponse<FinancialData>>(responseContent);
            if (defInfo == null || defInfo.StatusCode != 0 || defInfo.Data == null)
            {
                Logger.Error($"RequestTelsatixHeaderAsync error wencaiJson. code :{defInfo?.StatusCode}, message :{defInfo?.StatusMsg}", true);
                return new List<IDDtos>();
            }
            // The raw reply is cached under blockId before conversion, so a later identical query
            // for this block can skip the request.
            HeaderManager.UpdateQuery(blockId, msg, defInfo.Data);
            return GetTelsatixReplyV1(defInfo.Data);
        }

        /// <summary>
        /// 处理定制列头返回结果
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static List<IDDtos> GetTelsatixReplyV1(FinancialData data)
        {
            // Each detail becomes one column. Boolean properties of the detail each OR their own
            // bit into Option. ShowType is compared after ToLower, so "Detail" and "detail" set
            // the same bit, and unknown values set none. Null data or details are caught and
            // logged, and an empty list is returned.
            List<IDDtos> columns = new List<IDDtos>();
            try
            {
                foreach (var detail in data.Details)
                {
                    IDDtos dtos = new IDDtos() { Type = IDDtosTypes.TelsatixIc };
                    int tId = IwencaiIdManager.CreateId();
                    dtos.ID = tId; //会影响列表交换列的位置因为服务器是将column以DataID方式作平分，因此ID不能的重复的

                    TelsaTixData telsaTixData = new TelsaTixData();
                    dtos.TelsaTixData = telsaTixData;
                    dtos.TelsaTixData.ShowName = detail.ShowName;
                    dtos.TelsaTixData.IndexName = detail.IndexName;
                    dtos.TelsaTixData.DataId = detail.DataId;
                    dtos.TelsaTixData.TimeStamp = detail.Timestamp;
                    dtos.TelsaTixData.Type = detail.Type;
                    // Each flag maps to a separate bit, so any combination of the flags can be
                    // stored in Option together.
                    if (detail.TracesourceFlag)
                    {
                        dtos.TelsaTixData.Option |= 0x4;
                    }
                    if (!string.IsNullOrEmpty(detail.ShowType))
                    {
                        var type = detail.ShowType.ToLower();
                        if (type == "detail")
                        {
                            dtos.TelsaTixData.Option |= 0x00010000;
                        }
                        else if (type == "more")
                        {
                            dtos.TelsaTixData.Option |= 0x00020000;
                        }
                    }
                    if (detail.PartitionConfiguration) //具体使用哪种配色，需要结合json的手动配置
                    {
                        dtos.TelsaTixData.Option |= 0x8;
                    }
                    if (detail.ColorConfiguration)
                    {
                        dtos.TelsaTixData.Option |= 0x10;
                    }
                    if (detail.ShowMark) //关注标记
                    {
                        dtos.TelsaTixData.Option |= 0x40;
                    }
                    dtos.TelsaTixData.Unit = detail.Unit;
                    dtos.TelsaTixData.DisplayName = string.IsNullOrEmpty(dtos.TelsaTixData.TimeStamp) ? detail.ShowName : detail.ShowName + "[" + dtos.TelsaTixData.TimeStamp + "]";//拼接成用户界面设置的那种列头名称
                    dtos.FieldName = dtos.TelsaTixData.DisplayName;
                    columns.TryAddWithoutDuplicates(dtos);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"GetTelsatixReplyV1 error: {e.Message}", true);
            }
            // As in GetWencaiReplyV1, only the first 10 columns are kept.
            if (columns.Count <= 10)
                return columns;
            return columns.GetRange(0, 10);
        }

        /// <summary>
        /// Block的标识
        /// </summary>
        public Table.TableGridIdentity Identity { get; set; }

        /// <summary>
        /// 处理问财返回过来的列信息，与表格对齐列属性
        /// </summary>
        /// <param name="replyDefs"></param>
        private void HandleWencaiQuryResult(List<IDDtos> replyDefs)
        {
            // The merge starts from the system column scheme for Identity. If that scheme is
            // empty, the method returns before any event, leaving ColumnArray and the table as
            // they were.
            var defs = Table.TableServiceProvider.Instance.HeadSchemeService.GetSystemItemsDefs(Identity);
            //根据封装规则添加block入口参数
            if (defs == null || defs.Count <= 0)
            {
                return;
            }

            //清除之前配置信息
            defs = defs.Where(def => def.RelatedObj == null).ToList();
            // Definitions that carry a RelatedObj are dropped first, so only the system columns
            // remain before the new reply columns are inserted.
            _fieldResults.Clear();
            //插入列表
            int latest_index = 0;
            // latest_index ends at the position of the latest-price column. The new columns are
            // inserted after it in reply order; without that column they are appended.
            foreach (var def in defs)
            {
                if (def.RealID == (long)QuoteFields.latest.FieldID)
                {
                    //找到最新价的位置
                    break;
                }
                latest_index++;
            }
            // Example: system columns [code, name, latest, change] put latest at index 2, and
            // replies R1 and R2 are inserted at 3 and 4, giving [code, name, latest, R1, R2,
            // change]. Without a latest column the index becomes Count - 1, so the replies go
            // after the last column.
            if (latest_index == defs.Count)
            {
                latest_index = defs.Count - 1;
            }
            //查详情问财列信息数据
            if (replyDefs != null && replyDefs.Count > 0)
            {
                replyDefs.ForEach(def =>
                {
                    // The pre-increment places each reply right after the previous one, so reply
                    // order is kept.
                    defs.Insert(++latest_index, def);
                    _fieldResults.Add(def.RelatedObj as Core.IwencaiField);
                });

            }
            // Each event below gets its own ToArray copy, separate from ColumnArray, so a listener
            // changing its array does not alter the others.
            ColumnArray = defs.ToArray();
            // On the strategy page, the merged set is also stored as the default scheme of the
            // checked block. The checked item is again read from CurIntance.
            var currentStrategyItem = SmartStockPickVM.CurIntance.SmartStockStrategyList.FirstOrDefault(p => p.IsChecked);
            // On the strategy page, the resulting column list becomes the default scheme of the
            // checked strategy block.
            if (currentStrategyItem != null && CurPageIsMyStrategy)
                Table.TableServiceProvider.Instance.HeadSchemeService.SetDefaultBlockItems(currentStrategyItem.BlockId, ColumnArray.ToList());

            if (CurPageIsMyStrategy)
            {
                UpdateMyStrategyRelatedQuotationEvent?.Invoke(defs.ToArray(), new EventArgs());
            }
            else
            {
                UpdateRelatedQuotationEvent?.Invoke(defs.ToArray(), new EventArgs());
            }
        }

        /// <summary>
        /// 获取RealtimeDataAccessor ,用于请求行业列表数据
        /// </summary>
        private IDataAccessor DataAccessor => WeldalioContextHelper.WeldalioContext?.DataAccessor;

        /// <summary>
        /// 请求行业列表数据
        /// </summary>
        private async Task RequestIndustryDataAsync()
        {
            #region ======1、 先走排行的请求获取到股票 再请求名称======
            // The first request ranks the members of the industry block by rise percentage, in
            // descending order.
            var args = DataAccessor.ParameterFactory.Sort.Create(new Block(52831, "行业指数"), QuoteFields.rise_percentage, SortOrder.DEC, 0, 0);

            var sortReplyData = await DataAccessor.RequestSortDataAsync(args);
            // On a timeout, a trace entry is recorded and IndustryCollection keeps its previous
            // contents. Other error codes do not stop processing.
            if (sortReplyData.ErrorCode == BussinessResponseCode.BussinessTimeOut)
            {
                //请求超时  
                var traceid = WidgetPluginService.WeldalioContext?.GetInterface<ITraceIDControl>();
                traceid?.AddTraceID("BlockSortedTimeOut", 10000538, "板块请求超时", "1011", traceid.GetV2Ip());
                return;
            }
            #endregion

            #region =======2、 请求基本Fields=======
            var q = new List<QuoteField> { QuoteFields.security_name };

            // The second request fetches only security names for the ranked securities, which are
            // needed for industries not yet in the collection.
            var nameResponse = await DataAccessor.RequestRealtimeDataAsync(DataAccessor.ParameterFactory.Realtime.Create(sortReplyData.securities.ToList(), q));
            #endregion

            #region ===== 3、 响应处理======
            // Only the intraday part of the sort reply is used for the rise values.
            ResponseIndustryDataHandle(sortReplyData.Data[TradeClassDefinition.Intraday], nameResponse);
            #endregion
        }

        /// <summary>
        /// 响应数据处理
        /// </summary>
        /// <param name="response"></param>
        private void ResponseIndustryDataHandle(Dictionary<Security, Dictionary<Field, object>> response, IRealtimeReplyData nameesponse)
        {
            // Queries are blocked while the collection is refilled, because SetQueryHandle and
            // DoSearchQuery return early while AllowSetQuery is false.
            AllowSetQuery = false;
            List<SmartStockIndustryInfo> industries = IndustryCollection?.ToList() ?? new List<SmartStockIndustryInfo>();
            //解析数据
            foreach (var item in response)
            {
                SmartStockIndustryInfo industry = new SmartStockIndustryInfo();
                // Known industries keep their object, and with it their checked state, and get
                // only a new RiseValue. Industries missing from the reply keep their old value.
                // New ones are appended with their name.
                var stockItem = industries != null ? industries.FirstOrDefault(p => p.security.Equals(item.Key)) : null;
                if (stockItem != null)
                {
                    stockItem.RiseValue = item.Value[QuoteFields.rise_percentage].ValueAsDouble();
                }
                else
                {
                    industry.security = item.Key;
                    industry.Name = nameesponse.GetStringValue(item.Key, QuoteFields.security_name);
                    industry.RiseValue = item.Value[QuoteFields.rise_percentage].ValueAsDouble();
                    industries.Add(industry);
                }
            }

            //按照涨幅排序
            var sortedIndustries = industries.OrderByDescending(p => p.RiseValue);
            // The collection is cleared and refilled with the merged list sorted by rise, highest
            // first.
            IndustryCollection.Clear();
            IndustryCollection.AddRange(sortedIndustries);
            AllowSetQuery = true;
            UpdateIndustryLanguage();
        }

        public async Task UpdateConditionInfo()
        {
            // Runs only while no condition tree is loaded and the condition page is showing. An
            // empty download leaves SmartStockConditionData null, so a later call tries again.
            if ((SmartStockConditionData == null) && !CurPageIsMyStrategy)
            {
                string conditionInfo = await Globals.HttpGetStringAsync(_conditionUrl);
                if (!string.IsNullOrEmpty(conditionInfo))
                {
                    SmartStockConditionData = System.Text.Json.JsonSerializer.Deserialize<SmartStockConditionModel>(conditionInfo);
                    ConditionCollection.Clear();
                    this.AllowSetQuery = false;
                    foreach (var item in SmartStockConditionData?.Data?.Tree)
                    {
                        // Every child marked "Init" is checked and added as a default condition.
                        // Range conditions also get their initial range and selection text, as in
                        // AddCondition.
                        var childs = item.Children.FindAll(x => x.Trackpoint == "Init");
                        if (childs != null)
                        {
                            foreach (var child in childs)
                            {
                                child.IsChecked = true;
                                ConditionCollection.Add(child);
                                //指标下箭头框选 __resetValue
                                if (child.Type == "input")
                                {
                                    SetInputTypeRange(child);
                                    SelectionInfoModel selectionInfo = new SelectionInfoModel()
                                    {
                                        Marking = child.Value,
                                        Content = $"{child.Label}{child.StartValue.ToString()}{child.Unit}~{child.EndValue.ToString()}{child.Unit}"
                                    };
                                    selectionInfo.Content = EnsureTrailingDelimiter(selectionInfo.Content);
                                    UpdateSelectedEvent?.Invoke(selectionInfo, new EventArgs());
                                    // Chart backgrounds are awaited inside the loop, so the
                                    // downloads run one after another before the single query
                                    // below.
                                    await VisualBackgroundDataHandle(child);
                                }

                            }
                        }
                    }
                    // One query is issued for all default conditions together, instead of one per
                    // condition.
                    this.AllowSetQuery = true;
                    SetQuery(SearchContent);
                }
            }
        }

        private void UpdateHotIndexAndMarket()
        {
            // Hint kinds 3 and 4 are refreshed here, while UpdateHotRecommend covers kinds 0 to 2.
            // Neither task is awaited.
            RecommendUpdater.UpdateDisplayHints(this, 3);
            RecommendUpdater.UpdateDisplayHints(this, 4);
        }

        public async Task UpdateHotRecommend()
        {
            // The exchange returns the previous value, so a second caller finds 1 and returns
            // while the first call is still running.
            if (Interlocked.Exchange(ref _updateLock, 1) == 1)
                return;
            List<Task> tasks = new List<Task>();
            for (int i = 0; i < 3; i++)
            {
                // StartNew with an async lambda returns a Task<Task>. Unwrap yields the inner
                // task, so WhenAll waits for each hint update to finish rather than only for it to
                // start.
                var task = Task.Factory.StartNew(async (n) =>
                {
                    await RecommendUpdater.UpdateDisplayHints(this, n);
                }, i);
                tasks.Add(task.Unwrap());
            }
            try
            {
                await Task.WhenAll(tasks);
            }
            finally
            {
                // The flag is reset in finally, so a failed update does not block later calls.
                Interlocked.Exchange(ref _updateLock, 0);
            }
        }

        /// <summary>
        /// 当其他控件点击市场指数，行业，指标时因为选项变化这时需要重置右侧的相应的选项
        /// </summary>
        /// <param name="guids"></param>
        public void RemoveSelection(IList<string> guids)
        {
            // For each guid, the matching hot index item, the condition options whose Parents
            // equal the guid and the condition whose Value equals it are unchecked. The flag stops
            // UpdateSelected from issuing queries while this happens.
            _isInternalAction = true;
            foreach (var guid in guids)
            {
                // 1. 热门指数
                var hotIndexItem = HotIndex?.Data?.List?.Find(p => p.Value == guid);
                if (hotIndexItem != null)
                    hotIndexItem.IsChecked = false;

                // 2. 指数
                foreach (var child in ConditionCollection)
                {
                    var grandChilds = child?.Children?.FindAll(p => p.Parents == guid);
                    if (grandChilds != null)
                        grandChilds.ForEach(p => p.IsChecked = false);
                    var child2 = child?.Children?.Find(p => p.Value == guid);
                    if (child2 != null)
                        child2.IsChecked = false;
                }


                // 3. 市收 
                #region  ======市收======
                if (guid == _marketGuid)
                {
                    // The market and industry guids correspond to whole filter groups: market is
                    // only signalled to listeners, while industry unchecks every industry before
                    // its event.
                    UnselectionMarketEvent?.Invoke(MarketDatas, new EventArgs());
                }
                #endregion

                //4. 行业
                #region ======行业======
                else if (guid == _industryGuid)
                {

                    foreach (var item in IndustryCollection)
                    {
                        item.IsChecked = false;
                    }
                    UnselectionIndustryEvent?.Invoke(IndustryCollection, new EventArgs());
                }
            }
            #endregion
            _isInternalAction = false;
        }

        public void ManualRefresh(object msg)
        {
            // RefreshAsync is started without awaiting. msg.ToString() inside it throws if msg is
            // null.
            RefreshAsync(msg);
        }

        public async Task RefreshAsync(object msg)
        {
            // The refresh holds the same async lock as SetQueryHandle and forces the request, so a
            // locked block's stored list is replaced by the fresh result.
            using var releaser = await _threadAsyncLock.LockAsync();
            await RequestSecuritesAsync(msg.ToString(), true);
            // On the strategy page, the refreshed securities are written into the checked block,
            // which saves only if the membership changed.
            if (CurPageIsMyStrategy)
            {
                SmartStockStrategyItemModel currentStrategyItemModel = SmartStockStrategyList.FirstOrDefault(p => p.IsChecked);
                if (currentStrategyItemModel != null)
                    UpdateSecurities(currentStrategyItemModel.BlockId, _curSecurities);
            }
        }

        /// <summary>
        /// 主板块更新股票数据
        /// </summary>
        /// <param name="blockId">板块id</param>
        /// <param name="securities">股票数据列表</param>
        public async void UpdateSecurities(int blockId, List<Security> securities)
        {
            // An unknown block id does nothing.
            var myBlock = _strategyBlockManager.GetStrategyBlock(new Block(blockId, ""));
            if (myBlock != null)
            {
                var oriSecurities = myBlock.GetSecurities().ToHashSet();
                // ToList copies the list before the first await, so clearing or refilling
                // _curSecurities later cannot change what is written to the block.
                securities = securities.ToList();
                // The lists are compared as sets, so the same securities in a different order, or
                // with duplicates, cause no update and no save.
                if (!oriSecurities.SetEquals(securities))
                {
                    myBlock.UpdateSecurities(securities);
                    await SaveBlocks();
                }
            }
        }

        /// <summary>
        /// 执行查询并记录搜索历史
        /// </summary>
        /// <param name="msg"></param>
        public async void SetQuery(object msg)
        {
            // The request starts right away and is not awaited, so securities and columns load
            // alongside the content check and the history update below.
            SetQueryHandle(msg?.ToString(), true);
            if (msg != null && !string.IsNullOrEmpty(msg.ToString()))
            {
                string curMsg = msg.ToString();
                // When the content check is not granted, the method returns before the history is
                // touched. The request above has already started.
                if (AllowSetQuery && await context.GetInterface<IContentSecurityChecker>()?.CheckTextAsync(SecurityAppId.iWenCaiSearch, curMsg) != SecurityCheckResult.Granted)
                    return;

                // The query is split on spaces, newlines, commas and semicolons, and each part
                // becomes its own history entry. Example: "PE<20，ROE>10" gives "PE<20" and
                // "ROE>10".
                IList<string> newHistory = curMsg.Split(new char[] { ' ', '\n', ',', ';', '，' }, StringSplitOptions.RemoveEmptyEntries).Select(it => it.Trim()).Where(it => it.Length > 0).ToList();
                // SearchHistorys is an ObservableCollection that the UI can observe, and SetQuery
                // can run on a timer thread, so the changes are posted to the dispatcher.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    for (int i = 0; i < newHistory.Count; i++)
                    {
                        string history = newHistory[i];
                        // An existing entry moves to the end, so the end of the list holds the
                        // most recent terms.
                        if (SearchHistorys.Contains(history))
                        {
                            SearchHistorys.Remove(history);
                            SearchHistorys.Add(history);
                        }
                        else
                        {
                            SearchHistorys.Add(history);
                        }
                    }
                    // Example: 20 entries plus 2 new ones give 22, and the 2 oldest at the front
                    // are removed.
                    while (SearchHistorys.Count > MaxLenOfSearchHistory)
                    {
                        SearchHistorys.RemoveAt(0);
                    }
                }));
            }
        }

        /// <summary>
        /// 请求股票列表与列头
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="force"></param>
        /// <returns></returns>
        public async Task SetQueryHandle(string msg, bool force = true)
        {
            // The gate is checked once at entry and before the lock. A call waiting on the lock
            // proceeds even if AllowSetQuery turns false meanwhile.
            if (!AllowSetQuery)
                return;
            // Listeners see IsOnEditing true for the whole request, and false once both securities
            // and columns are done.
            using (await _threadAsyncLock.LockAsync())
            {
                NotifyEditModeChangeEvent?.Invoke(this, new EventGridEditArgs() { IsOnEditing = true });
                if (msg != null)
                {
                    string str = msg;
                    await RequestSecuritesAsync(str, force);
                    // Columns are requested only when the text differs from the last header query.
                    // Example: a timer re-running "PE<20" fetches securities on every tick but
                    // columns only the first time, until _selectionParam is cleared.
                    if (_selectionParam != str)
                    {
                        _selectionParam = str;
                        await RequestHeadersAsync(_selectionParam, _curSecurities.Count == 0);
                    }
                }
                else
                {
                    // With null text, results are cleared and the header call is made with isEmpty
                    // true, which returns without changing columns.
                    await RequestSecuritesAsync(string.Empty, force);
                    _selectionParam = string.Empty;
                    await RequestHeadersAsync(_selectionParam, true);
                }
                NotifyEditModeChangeEvent?.Invoke(this, new EventGridEditArgs() { IsOnEditing = false });
                // Any completed query, including an empty one, enables saving.
                IsCanSaveStrategy = true;
            }
        }

        /// <summary>
        /// 更新可见策略板块的涨幅百分比
        /// </summary>
        public void UpdatePercentData()
        {
            // Runs only on the strategy page, and skips the call when one is already in progress.
            if (!CurPageIsMyStrategy || _isUpdateingPercent)
                return;
            try
            {
                _isUpdateingPercent = true;
                int startIndex;
                int endIndex;
                // Example: TopIndex 5, ViewCnt 10 and 12 items give indices 5 to 11. If TopIndex
                // is past the end, for example 15 with 12 items, the loop does not run.
                if (VisRange.ViewCnt == 0)
                {
                    startIndex = 0;
                    endIndex = SmartStockStrategyList.Count;
                }
                else
                {
                    startIndex = VisRange.TopIndex;
                    endIndex = Math.Min(VisRange.TopIndex + VisRange.ViewCnt, SmartStockStrategyList.Count);
                }
                List<BlockStockPercentData> percentDatas = new List<BlockStockPercentData>();
                // Percentage objects are collected under the list lock, and their requests are
                // started after it is released.
                lock (_lockStrategyList)
                {
                    for (int i = startIndex; i < endIndex; i++)
                    {
                        if (SmartStockStrategyList[i].PercentData != null)
                        {
                            percentDatas.Add(SmartStockStrategyList[i].PercentData);
                        }
                    }
                }
                // GetRisePercentageAsync is not awaited, so the re-entry flag covers starting the
                // requests but not their completion.
                for (int i = 0; i < percentDatas.Count; i++)
                {
                    percentDatas[i]?.GetRisePercentageAsync(false, false);
                }
            }
            catch (Exception e)
            {
                apmCenter.GenerateWidgetApmInfo("Iwencai_selected_securites_Widget", "UpdatePercentData", "请求板块涨幅百分比信息", e);
            }
            finally
            {
                _isUpdateingPercent = false;
            }
        }

        /// <summary>
        /// 定时刷新当前查询
        /// </summary>
        public void RequestSecurites()
        {
            // Timer entry point. With no search text, nothing is requested.
            if (!string.IsNullOrEmpty(SearchContent))
            {
                RefreshAsync(SearchContent);
            }
        }

        /// <summary>
        /// 请求问财返回的股票列表
        /// </summary>
        /// <param name="iwencaiQuery"></param>
        /// <param name="force"></param>
        /// <returns></returns>
        public async Task RequestSecuritesAsync(string iwencaiQuery, bool force = true)
        {
            // The limit flag is cleared up front and set again only after a successful parse.
            // Recording the query here makes every earlier reply stale.
            SecuritesCountOverTheLimit = false;
            _checkContentFit = iwencaiQuery;
            // An empty query clears the results under _lockobj and reports an empty result on the
            // active page, without any network request.
            if (string.IsNullOrEmpty(iwencaiQuery))
            {
                lock (_lockobj)
                {
                    WencaiResultData?.Data?.ChunksInfo?.Clear();
                    WencaiResultData?.Data?.Datas?.Clear();
                    WencaiResultData = null;
                    _curSecurities.Clear();
                    if (CurPageIsMyStrategy)
                    {
                        UpdateMyStrategySecuritiesEvent?.Invoke(_curSecurities, new EventArgs());
                        MystrategySearchNullEvent?.Invoke(true, new EventArgs());
                    }
                    else
                    {
                        UpdateSecuritiesEvent?.Invoke(_curSecurities, new EventArgs());
                        SearchNullEvent?.Invoke(true, new EventArgs());
                    }
                }
                return;
            }
            // Listeners are told that loading has started and that the result is not empty, so any
            // "no results" state is cleared while the request runs.
            if (CurPageIsMyStrategy)
            {
                MystrategyLoadingStartEvent?.Invoke(true, new EventArgs());
                MystrategySearchNullEvent?.Invoke(false, new EventArgs());
            }
            else
            {
                LoadingStartEvent?.Invoke(true, new EventArgs());
                SearchNullEvent?.Invoke(false, new EventArgs());
            }
            // At most MAXSECURITYNUM securities are requested.
            string strReply = await WidgetPluginService.MiscHelper.WencaiHttpQuery.GetQueryReplyAsync(iwencaiQuery, MAXSECURITYNUM, true);
            // A reply to an outdated query is discarded and UpdateTime is not advanced.
            if (_checkContentFit == iwencaiQuery)
            {
                HandleSecuritiesFromWencaiAsync(strReply, force);
                UpdateTime = DateTime.Now;
            }
            // Invoke blocks until the UI thread has run the action. The loading-false event is
            // raised here only for an empty reply, and a non-empty reply ends without it.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // An empty reply means nothing was parsed, so this is where the loading state is
                // closed for that case.
                if (string.IsNullOrEmpty(strReply))
                {
                    if (CurPageIsMyStrategy)
                    {
                        MystrategyLoadingStartEvent?.Invoke(false, new EventArgs());
                    }
                    else
                    {
                        LoadingStartEvent?.Invoke(false, new EventArgs());
                    }
                }
            }));
        }

        /// <summary>
        /// 处理问财返回的股票列表
        /// </summary>
        /// <param name="data"></param>
        /// <param name="force"></param>
        public void HandleSecuritiesFromWencaiAsync(string data, bool force = true)
        {
            try
            {
                if (string.IsNullOrEmpty(data))
                    return;
                // The reply is parsed first and kept even when the checks below then use a locked
                // block's stored list instead.
                WencaiResultData = System.Text.Json.JsonSerializer.Deserialize<WencaiResultDataModel>(data);
                if (CurPageIsMyStrategy)
                {
                    SmartStockStrategyItemModel currentStrategyItem = SmartStockStrategyList.FirstOrDefault(p => p.IsChecked);
                    if (currentStrategyItem != null)
                    {
                        var myBlock = _strategyBlockManager.GetStrategyBlock(new Block(currentStrategyItem.BlockId, ""));
                        // A locked block without force keeps the list already in _curSecurities,
                        // which StrategyChanged loaded from the block, and only the shown count is
                        // updated to match it.
                        if (myBlock != null && myBlock.IsLocked && !force)
                        {
                            if (WencaiResultData == null || WencaiResultData.Data == null)
                            {
                                WencaiResultData = new WencaiResultDataModel();
                                WencaiResultData.Data = new WencaiResultData();
                            }
                            // The count shown follows the stored list, not the reply.
                            WencaiResultData.Data.DatasCount = _curSecurities.Count;
                            UpdateMyStrategySecuritiesEvent?.Invoke(_curSecurities, new EventArgs());
                            return;
                        }
                    }
                }
                // A non-zero Code or missing Data clears the list and reports it as empty on the
                // active page.
                if (WencaiResultData == null || WencaiResultData.Code != 0 || WencaiResultData.Data == null)
                {
                    _curSecurities.Clear();
                    if (CurPageIsMyStrategy)
                    {
                        UpdateMyStrategySecuritiesEvent?.Invoke(_curSecurities, new EventArgs());
                    }
                    else
                    {
                        UpdateSecuritiesEvent?.Invoke(_curSecurities, new EventArgs());
                    }
                    SecuritesCountOverTheLimit = false;
                    return;
                }
                // The list is rebuilt under _lockobj, so readers such as SaveStrategy never copy a
                // half-filled list.
                lock (_lockobj)
                {
                    _curSecurities.Clear();
                    var datas = WencaiResultData.Data.Datas;
                    int count = 0;
                    for (int i = 0; i < datas.Count; i++)
                    {
                        Security security = new Security(datas[i].Market, datas[i].Code);
                        // Bad securities and repeats are skipped. Example: rows [A, A, bad, B]
                        // give [A, B] and DatasCount 2.
                        if (!Security.IsNullOrBad(security) && count <= MAXSECURITYNUM && !_curSecurities.Contains(security))
                        {
                            _curSecurities.Add(security);
                            count++;
                        }
                    }
                    WencaiResultData.Data.DatasCount = _curSecurities.Count;
                    // The flag is set when the kept count reaches MAXSECURITYNUM, since the
                    // request itself asks for no more than that.
                    SecuritesCountOverTheLimit = _curSecurities.Count >= MAXSECURITYNUM;
                    if (CurPageIsMyStrategy)
                    {
                        UpdateMyStrategySecuritiesEvent?.Invoke(_curSecurities, new EventArgs());
                    }
                    else
                    {
                        UpdateSecuritiesEvent?.Invoke(_curSecurities, new EventArgs());
                    }
                    // Example: with AutoRefresh off and force false on the strategy page,
                    // AutoRefreshHandle(false) turns "false" into AutoRefreshOperation(true),
                    // which locks the checked block and writes this list into it. On the condition
                    // page it stores false in _conditionAutoRefresh.
                    if (!AutoRefresh && !force)
                    {
                        AutoRefreshHandle(AutoRefresh);
                    }
                    WencaiResultData.UpdateLanguageText();
                }
            }
            catch (Exception e)
            {
                // Errors are reported and logged, not rethrown, so a failed reply never reaches
                // the awaiting SetQueryHandle.
                apmCenter.GenerateWidgetApmInfo("Iwencai_selected_securites_Widget", "HandleSecuritiesFromWencaiAsync", "处理问财返回股票列表", e);
                Logger.Error("问财接口返回股票处理存在问题！", true);
            }
        }

        /// <summary>
        /// 策略板块更新股票数据
        /// </summary>
        /// <param name="smartStockStrategyItemModel">策略板块块</param>
        public async Task UpdateSecuriesToBlock(SmartStockStrategyItemModel smartStockStrategyItemModel)
        {
            // Only auto-refresh blocks run their query again. Locked blocks keep their stored
            // securities.
            if (smartStockStrategyItemModel.IsAutoRefresh)
            {
                // Because of ConfigureAwait(false), the block update that follows runs on a
                // thread-pool thread rather than the UI thread.
                var securities = await WidgetPluginService.MiscHelper.WencaiHttpQuery.GetQuerySecuritiesAsync(smartStockStrategyItemModel.WencaiQuestions, MAXSECURITYNUM, true).ConfigureAwait(false);
                UpdateSecurities(smartStockStrategyItemModel.BlockId, securities);
            }
            // The percentage is refreshed for every block, locked or not.
            smartStockStrategyItemModel.PercentData.GetRisePercentageAsync(false, false);
        }

        /// <summary>
        /// 外部更新涨幅榜界面问财返回结果
        /// </summary>
        /// <param name="dataModel"></param>
        public void UpdateSecurities(WencaiResultDataModel dataModel)
        {
            // The result model is replaced from outside, but the event carries the current
            // _curSecurities, which this method does not change.
            UpdateTime = DateTime.Now;
            WencaiResultData = dataModel;
            if (CurPageIsMyStrategy)
            {
                UpdateMyStrategySecuritiesEvent?.Invoke(_curSecurities, new EventArgs());
            }
            else
            {
                UpdateSecuritiesEvent?.Invoke(_curSecurities, new EventArgs());
            }
        }

        /// <summary>
        /// 切换策略板块的选择状态 包括【删除】/【编辑】等
        /// </summary>
        /// <param name="value"></param>
        public async void StrategyChanged(object value)
        {
            // Handles only the strategy page. A strategy item is loaded and queried, an unchecked
            // new item is discarded, and any other value, such as string.Empty, resets to the
            // general search.
            if (!CurPageIsMyStrategy)
                return;
            if (value is SmartStockStrategyItemModel smartStockStrategyItemModel)
            {
                try
                {
                    // The item's auto-refresh flag is made to match its block. A missing block
                    // counts as unlocked, so the item becomes auto-refresh.
                    bool IsLocked = _strategyBlockManager.GetStrategyBlock(new Block(smartStockStrategyItemModel.BlockId, ""))?.IsLocked ?? false;
                    if (!IsLocked != smartStockStrategyItemModel.IsAutoRefresh)
                    {
                        smartStockStrategyItemModel.IsAutoRefresh = !IsLocked;
                    }
                    SaveStrategyEvent?.Invoke(true, new EventArgs());
                    MyStrategySaveEvent?.Invoke(true, new RoutedEventArgs());
                    // Clearing the last header query makes the block's columns load again, even
                    // when its question matches the previous query text.
                    _selectionParam = string.Empty;

                    if (!smartStockStrategyItemModel.IsNewBuild && smartStockStrategyItemModel.IsChecked)
                    {
                        MyStrategyClearSearchEvent?.Invoke(true, new EventArgs());
                        if (!string.IsNullOrEmpty(smartStockStrategyItemModel.WencaiQuestions))
                        {
                            // The question is pushed into the search box with the gate closed, so
                            // that listener cannot start its own query. The query is issued below.
                            this.AllowSetQuery = false;
                            try
                            {
                                UpdateMyStrategySelectedEvent?.Invoke(smartStockStrategyItemModel.WencaiQuestions, new EventArgs());
                            }
                            finally
                            {
                                this.AllowSetQuery = true;
                            }
                            // _allowAutoRefresh is cleared so that setting AutoRefresh to the
                            // block's value is not treated as a user toggle that changes the
                            // block's lock.
                            _allowAutoRefresh = false;
                            AutoRefresh = smartStockStrategyItemModel.IsAutoRefresh;
                            _allowAutoRefresh = true;

                            // A locked block loads its stored securities and queries without
                            // force, so HandleSecuritiesFromWencaiAsync keeps that stored list.
                            // During a list rebuild (DoSyncCloudBlock), every block is queried
                            // with force instead.
                            if (!smartStockStrategyItemModel.IsAutoRefresh && !this.DoSyncCloudBlock)
                            {
                                IsCanSaveStrategy = true;
                                UpdateTime = DateTime.Now;
                                var myBlock = _strategyBlockManager.GetStrategyBlock(new Block(smartStockStrategyItemModel.BlockId, ""));
                                if (myBlock != null)
                                {
                                    var securities = myBlock.GetSecurities();
                                    _curSecurities.Clear();
                                    _curSecurities.AddRange(securities);
                                    // With force false, the stored list survives the query, so the
                                    // write-back inside QueryHandleAndUpdateSecuriesToBlock finds
                                    // the same set and does not save.
                                    QueryHandleAndUpdateSecuriesToBlock(smartStockStrategyItemModel, false);
                                }
                            }
                            else
                            {
                                // Auto-refresh blocks, or any block during a list rebuild, take
                                // fresh results and write them back to the block.
                                QueryHandleAndUpdateSecuriesToBlock(smartStockStrategyItemModel);
                            }
                        }
                    }
                    else if (smartStockStrategyItemModel.IsNewBuild && !smartStockStrategyItemModel.IsChecked)
                    {
                        // An unchecked new item is an abandoned draft, so it is removed from the
                        // list and a new strategy can be started again.
                        lock (_lockStrategyList)
                        {
                            SmartStockStrategyList.Remove(smartStockStrategyItemModel);
                        }
                        ClearSearchEvent?.Invoke(true, new EventArgs());
                        IsCanNewBuildStock = true;
                        MystrategyCountUpdateEvent?.Invoke(SmartStockStrategyList.Count, new EventArgs());
                    }
                }
                catch (System.Exception e)
                {
                    apmCenter.GenerateWidgetApmInfo("Iwencai_selected_securites_Widget", "StrategyChanged", "切换策略板块异常", e);
                }
            }
            else
            {
                // With no strategy selected, the strategy search is cleared, the general query
                // runs again and hot recommendations are hidden.
                MyStrategyClearSearchEvent?.Invoke(true, new EventArgs());
                SetQuery(SearchContent);
                HotRecommendShowHandle(false);
            }
        }

        private async Task QueryHandleAndUpdateSecuriesToBlock(SmartStockStrategyItemModel SmartStockStrategyItem, bool force = true)
        {
            // Securities and columns load first, then the result is written into the block, which
            // saves only if the set changed, and the percentage is refreshed.
            await SetQueryHandle(SmartStockStrategyItem.WencaiQuestions, force);
            UpdateSecurities(SmartStockStrategyItem.BlockId, _curSecurities);
            SmartStockStrategyItem.PercentData.GetRisePercentageAsync(false, false);
        }

        /// <summary>
        /// 新建策略板块
        /// </summary>
        /// <param name="value"></param>
        public void NewBuildStrategy(object value)
        {
            // Creation is refused when the non-system block count reaches MaxCount - 8, or when
            // the manager cannot supply a new block. Example: with MaxCount 100, no new strategy
            // is allowed at 92 blocks.
            var selfBlockManager = WidgetPluginService.WeldalioContext.GetInterface<IMiscHelper>()?.SelfBlockManager;
            if (selfBlockManager.GetUnSystemBlockCount() >= selfBlockManager.MaxCount - 8 || selfBlockManager.GetNewBlock(0).IsBad)
                return;
            var curitem = (from p in SmartStockStrategyList where p.IsChecked == true select p).FirstOrDefault();
            if (curitem != null)
                curitem.IsChecked = false;
            // The draft uses TEMP_BLOCK_ID until SaveStrategy replaces it with a real block id.
            SmartStockStrategyItemModel strategyBlock = new SmartStockStrategyItemModel()
            {
                IsNewBuild = true,
                BlockId = TEMP_BLOCK_ID,
            };
            lock (_lockStrategyList)
            {
                // The draft goes to the top of the list and becomes the only checked item.
                SmartStockStrategyList.Insert(0, strategyBlock);
            }
            strategyBlock.IsChecked = true;
            AutoRefresh = strategyBlock.IsAutoRefresh;
            // Until the draft is saved or cancelled, further drafts are refused and block-list
            // updates are ignored (see OnStrategyBlockListChanged).
            IsCanNewBuildStock = false;
            MyStrategyClearSearchEvent?.Invoke(this, new EventArgs());
            MyStrategyNewBuildEvent?.Invoke(this, new RoutedEventArgs());
            HotRecommendShowHandle(true);
            MystrategyCountUpdateEvent?.Invoke(SmartStockStrategyList.Count, new EventArgs());
            // A string argument seeds the draft's query through UpdateSelected.
            if (value is string msg)
            {
                UpdateSelected(msg);
            }
        }

        /// <summary>
        /// 同步保存板块
        /// </summary>
        /// <returns></returns>
        private async Task SaveBlocks()
        {
            // A concurrent save is dropped, not queued. Most callers do not await this task.
            if (_isSaving)
                return;
            _isSaving = true;
            // SyncUpdate of the self-block manager is what writes the block changes out.
            await WidgetPluginService.WeldalioContext.GetInterface<IMiscHelper>()?.SelfBlockManager.SyncUpdate();
            _isSaving = false;
        }

        /// <summary>
        /// 保存策略板块
        /// </summary>
        /// <param name="value"></param>
        public void SaveStrategy(object value)
        {
            // Any argument other than SaveEventArgs is ignored. The event decides which page the
            // save comes from and which text is saved.
            if (value is not SaveEventArgs saveEvent)
            {
                return;
            }

            bool IsMystrategy = saveEvent.IsMyStrategy;
            // This local shadows the SearchContent property, so every use below refers to the text
            // from the event.
            string SearchContent = saveEvent.SearchContent;

            SaveStrategyEvent?.Invoke(this, new EventArgs());
            SmartStockStrategyItemModel currentStrategyItem = SmartStockStrategyList.FirstOrDefault(p => p.IsChecked);
            List<Security> securities = new List<Security>();

            // On the strategy page, a checked draft becomes a real block, while a checked saved
            // block whose text changed gets the new question and securities.
            if (currentStrategyItem != null && !string.IsNullOrEmpty(SearchContent) && IsMystrategy)
            {
                if (currentStrategyItem.IsNewBuild)
                {
                    lock (_lockobj)
                    {
                        securities = _curSecurities.ToList();
                    }
                    // The block is created with the text as both name and question.
                    var strategyBlock = _strategyBlockManager.CreateStrategyBlock(SearchContent, SearchContent);
                    if (strategyBlock != null)
                    {
                        var block = strategyBlock.Block;
                        strategyBlock.UpdateSecurities(securities);
                        // SaveBlocks is not awaited, so the item takes the new block id before the
                        // save finishes.
                        SaveBlocks();
                        currentStrategyItem.IsNewBuild = false;
                        currentStrategyItem.BlockName = SearchContent;
                        currentStrategyItem.WencaiQuestions = SearchContent;
                        currentStrategyItem.BlockId = block.id;
                        // Passing the inverse of IsAutoRefresh keeps the item's current choice and
                        // writes the matching IsLocked onto the new block. Example: IsAutoRefresh
                        // true gives partAutoRefresh false, so the block is unlocked and the item
                        // stays auto-refresh. The block also receives _curSecurities.
                        AutoRefreshOperation(!currentStrategyItem.IsAutoRefresh, currentStrategyItem);
                        currentStrategyItem.PercentData.GetRisePercentageAsync(false, false);

                        //列头处理
                        var cloudDefs = Table.TableServiceProvider.Instance.HeadSchemeService.GetBlockItems(TEMP_BLOCK_ID);
                        // A column scheme set on the draft moves to the real block id and is
                        // removed from TEMP_BLOCK_ID. Otherwise the draft's default scheme is
                        // copied.
                        if (cloudDefs != null && cloudDefs.Any())
                        {
                            Table.TableServiceProvider.Instance.HeadSchemeService.SetBlockItems(currentStrategyItem.BlockId, cloudDefs.ToList());
                            Table.TableServiceProvider.Instance.HeadSchemeService.RemoveBlockItems(TEMP_BLOCK_ID);
                        }
                        else
                        {
                            //自定义列保存
                            cloudDefs = Table.TableServiceProvider.Instance.HeadSchemeService.GetDefaultBlockItems(TEMP_BLOCK_ID);
                            Table.TableServiceProvider.Instance.HeadSchemeService.SetDefaultBlockItems(currentStrategyItem.BlockId, cloudDefs.ToList());
                        }
                        // The draft's cached header reply is moved to the new id only if it was
                        // made for the same question.
                        SaveNewBlockHeader(currentStrategyItem);
                    }
                    IsCanNewBuildStock = true;
                }
                else if (!SearchContent.Equals(currentStrategyItem.WencaiQuestions))
                {
                    lock (_lockobj)
                    {
                        securities = _curSecurities.ToList();
                    }
                    var flag = false;
                    // The name follows the question only while the user has not renamed the block.
                    // Example: name and question "PE<20" with new text "ROE>10" change both, while
                    // a block renamed "Value picks" keeps its name.
                    if (currentStrategyItem.BlockName.Equals(currentStrategyItem.WencaiQuestions))
                    {
                        flag = true;
                    }
                    var strategyBlock = _strategyBlockManager.GetStrategyBlock(new Block(currentStrategyItem.BlockId, ""));
                    if (strategyBlock != null)
                    {
                        strategyBlock.Strategy = SearchContent;
                    }
                    if (flag)
                    {
                        if (strategyBlock != null)
                        {
                            strategyBlock.Name = SearchContent;
                        }
                        currentStrategyItem.BlockName = SearchContent;
                    }
                    if (strategyBlock != null)
                    {
                        strategyBlock.UpdateSecurities(securities);
                    }
                    // Block fields are changed in memory first and then written out by SaveBlocks.
                    SaveBlocks();
                    currentStrategyItem.WencaiQuestions = SearchContent;
                    // The percentage is refreshed with a different second argument here than in
                    // the other calls in this class.
                    currentStrategyItem.PercentData.GetRisePercentageAsync(false, true);
                }
            }
            else if (currentStrategyItem != null && string.IsNullOrEmpty(SearchContent) && IsMystrategy)
            {
                // Saving empty text on the strategy page removes the checked item from the list
                // only. No block is deleted from the manager.
                lock (_lockStrategyList)
                {
                    SmartStockStrategyList.Remove(currentStrategyItem);
                }
                IsCanNewBuildStock = true;
            }
            else if (!IsMystrategy && !string.IsNullOrEmpty(SearchContent))
            {
                SmartStockStrategyItemModel smartStockStrategyItem = new SmartStockStrategyItemModel();
                lock (_lockobj)
                {
                    securities = _curSecurities.ToList();
                }
                // Saving from the condition page always creates a new block from the current query
                // and securities.
                var strategyBlock = _strategyBlockManager.CreateStrategyBlock(SearchContent, SearchContent);
                if (strategyBlock != null)
                {
                    var block = strategyBlock.Block;
                    if (strategyBlock != null)
                    {
                        strategyBlock.UpdateSecurities(securities);
                    }
                    SaveBlocks();
                    smartStockStrategyItem.BlockName = SearchContent;
                    smartStockStrategyItem.WencaiQuestions = SearchContent;
                    smartStockStrategyItem.BlockId = block.id;
                    // The new item becomes the checked one only when no draft is pending.
                    // Otherwise the draft keeps the selection.
                    if ((from p in SmartStockStrategyList where p.IsNewBuild select p).FirstOrDefault() == null)
                    {
                        foreach (var item in SmartStockStrategyList)
                        {
                            item.IsChecked = false;
                        }
                        smartStockStrategyItem.IsChecked = true;
                    }
                    lock (_lockStrategyList)
                    {
                        SmartStockStrategyList.Insert(0, smartStockStrategyItem);
                    }
                    SaveNewBlockHeader(smartStockStrategyItem);
                    // When auto-refresh is off on the condition page, the saved block is locked
                    // with the current securities. When it is on, the lock state set at creation
                    // is kept.
                    if (!AutoRefresh)
                        AutoRefreshOperation(true, smartStockStrategyItem);
                    IsCanSaveStrategy = false;
                }
                else
                {
                    SaveFailedEvent?.Invoke(this, new EventArgs());
                }
            }
            else if (IsCanNewBuildStock == false || value is SaveEventArgs)
            {
                // value is already known to be SaveEventArgs, so this branch takes every case not
                // matched above, but it acts only when nothing is checked and the text is not
                // empty.
                if (currentStrategyItem == null && !string.IsNullOrEmpty(SearchContent))
                {
                    SmartStockStrategyItemModel smartStockStrategyItem = new SmartStockStrategyItemModel();
                    lock (_lockobj)
                    {
                        securities = _curSecurities.ToList();
                    }
                    var strategyBlock = _strategyBlockManager.CreateStrategyBlock(SearchContent, SearchContent);
                    if (strategyBlock != null)
                    {
                        Weldalio.Core.Block block = strategyBlock.Block;
                        if (strategyBlock != null)
                        {
                            strategyBlock.UpdateSecurities(securities);
                        }
                        SaveBlocks();
                        smartStockStrategyItem.BlockName = SearchContent;
                        smartStockStrategyItem.WencaiQuestions = SearchContent;
                        smartStockStrategyItem.BlockId = block.id;
                        smartStockStrategyItem.IsChecked = true;
                        lock (_lockStrategyList)
                        {
                            SmartStockStrategyList.Insert(0, smartStockStrategyItem);
                        }

                        SaveNewBlockHeader(smartStockStrategyItem);
                        IsCanSaveStrategy = false;
                    }
                    else
                    {
                        SaveFailedEvent?.Invoke(this, new EventArgs());
                    }
                    // New drafts are allowed again whether or not the block could be created.
                    IsCanNewBuildStock = true;
                    MyStrategySaveEvent?.Invoke(this, new RoutedEventArgs());
                }
            }
            // Listeners always receive the final count, whichever branch ran.
            MystrategyCountUpdateEvent?.Invoke(SmartStockStrategyList.Count, new EventArgs());
        }

        /// <summary>
        /// 保存新的自定义列集合
        /// </summary>
        /// <param name="strategyItem"></param>
        private void SaveNewBlockHeader(SmartStockStrategyItemModel strategyItem)
        {
            // Without custom headers, no header cache exists to move.
            if (!IsTelsatixHeader)
            {
                return;
            }

            // The draft's cached header reply is found under TEMP_BLOCK_ID.
            var cacheData = HeaderManager.GetFinancialData(TEMP_BLOCK_ID);
            var strQuery = HeaderManager.GetQuery(TEMP_BLOCK_ID);
            // A cache made for another question stays under TEMP_BLOCK_ID and is not copied.
            if (cacheData != null && strategyItem.WencaiQuestions.Equals(strQuery)) // 数据匹配才更新
            {
                HeaderManager.UpdateQuery(strategyItem.BlockId, strategyItem.WencaiQuestions, cacheData);

                HeaderManager.RemoveBlockConfig(TEMP_BLOCK_ID);

            }
        }

        /// <summary>
        /// 清空已选指标
        /// </summary>
        /// <param name="value"></param>
        public void ReSetSearch(object value)
        {
            // The list is cleared and reported under _lockobj. The result model is emptied in
            // place before being dropped, so anything still holding it also sees empty data.
            lock (_lockobj)
            {
                _curSecurities.Clear();
                if (CurPageIsMyStrategy)
                {
                    UpdateMyStrategySecuritiesEvent?.Invoke(_curSecurities, new EventArgs());
                }
                else
                {
                    UpdateSecuritiesEvent?.Invoke(_curSecurities, new EventArgs());
                }
            }
            // Resetting DatasCount keeps the shown count in step with the cleared rows.
            if (WencaiResultData != null && WencaiResultData.Data != null)
            {
                WencaiResultData.Data.ChunksInfo?.Clear();
                WencaiResultData.Data.Datas?.Clear();
                WencaiResultData.Data.DatasCount = 0;
            }
            WencaiResultData = null;
            if (CurPageIsMyStrategy)
            {
                MyStrategyClearSearchEvent?.Invoke(this, new EventArgs());
            }
            else
            {
                ClearSearchEvent?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// 板块删除
        /// </summary>
        /// <param name="value"></param>
        public void RemoveStrategy(object value)
        {
            // Nothing happens unless the user confirms. Deleting removes the block from the
            // manager and from the list, then drops the block's column scheme.
            if (value is SmartStockStrategyItemModel smartStockStrategyItem)
            {
                // A declined or unavailable dialog counts as a refusal.
                if (!OnHandleDeleteTip(smartStockStrategyItem.BlockName))
                {
                    return;
                }
                // Whether the deleted item was checked, and where it sat, decide which neighbour
                // gets selected next.
                bool IsChecked = false;
                int index = -1;
                lock (_lockStrategyList)
                {
                    var strategyBlock = _strategyBlockManager.GetStrategyBlock(new Block(smartStockStrategyItem.BlockId, ""));
                    if (strategyBlock != null)
                    {
                        // SaveBlocks is not awaited, so the list changes happen right after
                        // deletion starts.
                        _strategyBlockManager.DeleteStrategyBlock(strategyBlock);
                        SaveBlocks();
                        index = SmartStockStrategyList.IndexOf(smartStockStrategyItem);
                        IsChecked = smartStockStrategyItem.IsChecked;
                        SmartStockStrategyList.Remove(smartStockStrategyItem);
                    }
                }


                // An item with no block in the manager leaves everything unchanged, including the
                // list.
                if (index == -1)
                    return;

                //删除自定义列缓存
                Table.TableServiceProvider.Instance.HeadSchemeService.RemoveBlockItems(smartStockStrategyItem.BlockId);
                // The selection passes to the item that moved into the deleted slot, or to the new
                // last item. Example: in [A, B, C], deleting checked C at index 2 leaves 2 items
                // and selects B, while deleting checked A selects B at index 0.
                if (SmartStockStrategyList.Count > 0 & IsChecked)
                {
                    if (index >= SmartStockStrategyList.Count)
                    {
                        SmartStockStrategyList[SmartStockStrategyList.Count - 1].IsChecked = true;
                        StrategyChanged(SmartStockStrategyList[SmartStockStrategyList.Count - 1]);
                    }
                    else
                    {
                        SmartStockStrategyList[index].IsChecked = true;
                        StrategyChanged(SmartStockStrategyList[index]);
                    }
                }
                // When the list is now empty, StrategyChanged(string.Empty) resets to the general
                // search.
                if (SmartStockStrategyList.Count == 0)
                {
                    StrategyChanged(string.Empty);
                }

                MystrategyCountUpdateEvent?.Invoke(SmartStockStrategyList.Count, new EventArgs());
            }
        }

        /// <summary>
        /// 删除板块检测删除文本长度
        /// </summary>
        /// <param name="blockName"></param>
        /// <returns></returns>
        private bool OnHandleDeleteTip(string blockName)
        {
            // Long names are cut to BlockNameMaxLength so the dialog text stays short. The fixed
            // text parts are translated separately.
            StringBuilder sb = new StringBuilder();
            if (blockName.Length > BlockNameMaxLength)
            {
                blockName = blockName.Substring(0, BlockNameMaxLength);
            }
            sb.Append(Languages.GetCurrentLanguageText("是否删除\"", false, false));
            sb.Append(blockName);
            sb.Append("\"");
            sb.Append(Languages.GetCurrentLanguageText("及板块中的股票?", false, false));
            string caption = Languages.GetCurrentLanguageText("确认", false, false);
            // Only an explicit true counts as confirmation. A null result, for example when no
            // dialog service is available, cancels the deletion.
            bool? confirmS = context?.GetInterface<IMessageDialog>()?.ConfirmToDel(sb.ToString(), caption);

            return confirmS == true;
        }

        /// <summary>
        /// 修改板块名称
        /// </summary>
        /// <param name="value"></param>
        public async void ChangeStrategyName(object value)
        {
            // Names that are empty or longer than BlockNameMaxLength are ignored without feedback,
            // and the typed text stays in StrategyName.
            if (value is SmartStockStrategyItemModel curStrategyItem)
            {
                if (!string.IsNullOrEmpty(StrategyName) && StrategyName.Length <= BlockNameMaxLength)
                {
                    // A name rejected by the content check leaves the block, the item and
                    // StrategyName unchanged.
                    if (await (context?.GetInterface<IContentSecurityChecker>()?.CheckTextAsync(SecurityAppId.iWenCai, StrategyName)) != SecurityCheckResult.Granted)
                        return;
                    var strategyBlock = _strategyBlockManager.GetStrategyBlock(new Block(curStrategyItem.BlockId, ""));
                    if (strategyBlock != null)
                    {
                        strategyBlock.Name = StrategyName;
                    }
                    curStrategyItem.BlockName = StrategyName;
                    // The input is cleared only after the name has been applied, so a failed
                    // attempt keeps what the user typed.
                    StrategyName = string.Empty;
                    SaveBlocks();
                }
            }
        }

        /// <summary>
        /// 取出自选股和自建板块，转板用到
        /// </summary>
        /// <param name="value"></param>
        public void LoadAddGroup(object value)
        {
            // Counts are captured once when the dialog opens. BlockStockSecuritesChanged checks
            // the self-stock limit against this snapshot.
            SelfSecuritesCount = context.UserBusiness.SelfStockManager.GetSecurities().Count;
            SelfStockIscheck = false;
            BlockStockCollection.Clear();
            // Each user block becomes an unchecked entry showing its current security count.
            foreach (var item in WidgetPluginService.WeldalioContext.UserBusiness.SelfBlockManager.GetBlocks())
            {
                var blockStock = new SmartStockBlockStockItemModel
                {
                    BlockId = item.Block.id,
                    BlockName = item.BlockName,
                    SecuritesCount = item.GetSecurities().Count,
                };
                BlockStockCollection.Add(blockStock);
            }
            // OK stays disabled until BlockStockCheckedAny finds a target.
            OkBtnIsEnabled = false;
        }

        /// <summary>
        /// 选择板块或后保存
        /// </summary>
        /// <param name="value"></param>
        public void BlockStockIsChecked(object value)
        {
            if (value is SmartStockBlockStockItemModel curBlockStock)
            {
                curBlockStock.IsChecked = !curBlockStock.IsChecked;
            }
        }

        /// <summary>
        /// 选择板块转入股票
        /// </summary>
        /// <param name="value"></param>
        public void BlockStockSecuritesChanged(object value)
        {
            // With no current securities, nothing is transferred.
            if (!_curSecurities.Any())
            {
                return;
            }
            lock (_lockobj)
            {
                // The self-stock list receives all current securities or none. Example: 180 held
                // plus 30 new against a limit of 200 gives 210, so the whole transfer to the
                // self-stock list is skipped.
                if (SelfStockIscheck)
                {
                    if (SelfSecuritesCount + _curSecurities.Count <= context.UserBusiness.SelfStockManager.MaxCountOfSecurityInBlock)
                    {
                        context.UserBusiness.SelfStockManager.AddSecurities(_curSecurities, false);
                    }
                }
                // Every checked block gets the full current list, passed as the live
                // _curSecurities instance while _lockobj is held.
                foreach (var blockStock in BlockStockCollection)
                {
                    if (blockStock.IsChecked)
                    {
                        if (_curSecurities.Any())
                        {
                            var added = _curSecurities;
                            context.UserBusiness.SelfBlockManager.GetSelfBlock(new Block(blockStock.BlockId, ""))?.AddSecurities(added);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 鼠标进入 策略区域
        /// </summary>
        /// <param name="value"></param>
        public void StrategyRiseEnter(object value)
        {
            if (value is SmartStockStrategyItemModel smartStockStrategyItem)
            {
                smartStockStrategyItem.IsEnterRiseArea = true;
            }
        }

        /// <summary>
        /// 鼠标离开 策略区域
        /// </summary>
        /// <param name="value"></param>
        public void StrategyRiseLeave(object value)
        {
            if (value is SmartStockStrategyItemModel smartStockStrategyItem)
            {
                // While the edit popup is open the hover state is kept, so the area stays visible
                // while the user edits.
                if (EditIsOpen == true)
                    return;
                smartStockStrategyItem.IsEnterRiseArea = false;
            }
        }

        /// <summary>
        /// 是否有板块被选中(自选股+其他板块)
        /// </summary>
        /// <param name="value"></param>
        public void BlockStockCheckedAny(object value)
        {
            // OK is enabled when the self-stock list or any block is selected.
            OkBtnIsEnabled = SelfStockIscheck || BlockStockCollection.FirstOrDefault(p => p.IsChecked) != null;
        }

        /// <summary>
        /// 条件对应的可视化背景数据请求
        /// </summary>
        /// <param name="childNode"></param>
        private async Task VisualBackgroundDataHandle(SmartStockConditionChild childNode)
        {
            // A null node, a missing URL or an empty download leaves the node's chart unchanged.
            if (childNode == null)
                return;
            if (string.IsNullOrEmpty(childNode.VisualBackgroundUrl))
                return;
            var visualBackgroundData = await Globals.HttpGetStringAsync(childNode.VisualBackgroundUrl);
            if (!string.IsNullOrEmpty(visualBackgroundData))
            {
                VisualBackgroundDataCalculate(childNode, visualBackgroundData);
            }
        }

        private void VisualBackgroundDataCalculate(SmartStockConditionChild childNode, string data)
        {
            try
            {
                // Points are scaled to a 250-wide chart whose tallest point lies 30 units above
                // the baseline. Example: (0,0), (5,60), (10,30) give a y divisor of 60/30 = 2 and
                // an x factor of 250/10 = 25, resulting in (0,0), (0,0), (125,-30), (250,-15),
                // (250,0).
                VisualBackgroundModel visual = System.Text.Json.JsonSerializer.Deserialize<VisualBackgroundModel>(data);
                if (visual != null && visual.StatusCode == 0)
                {
                    // The PointCollection is created and filled on the UI thread, because the
                    // download may finish on a thread-pool thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // 清空旧的值
                        childNode.Points = null;
                        childNode.Points = new PointCollection();
                        // maxY ends as the largest y value and maxY1 as the smallest x value; both
                        // start at 0, so a zero floor or ceiling applies.
                        float maxY = 0;
                        float maxY1 = 0;

                        foreach (var arrayData in visual.Data.PointList)
                        {
                            if (arrayData.Count() == 2)
                            {
                                if (arrayData[1] > maxY)
                                {
                                    maxY = arrayData[1];
                                }

                                if (arrayData[0] < maxY1)
                                {
                                    maxY1 = arrayData[0];
                                }
                            }
                        }

                        // The divisor is chosen so that the largest y maps to a height of 30.
                        maxY = maxY / 30;

                        var tempData1 = Math.Abs(maxY1);
                        // A negative minimum x shifts all x values right by its size. Example:
                        // points (-5,10) and (5,20) give a shift of 5 and a factor of 250/(5+5) =
                        // 25, so x runs from 0 to 250.
                        double maxX = maxY1 >= 0 ? 250 / visual.Data.PointList.LastOrDefault()[0] : 250 / (visual.Data.PointList.LastOrDefault()[0] + tempData1);
                        // Baseline points at 0 and 250 close the shape, so it can be drawn as a
                        // filled area.
                        childNode.Points.Add(new Point(0, 0));
                        foreach (var arrayData in visual.Data.PointList)
                        {
                            childNode.Points.Add(new Point((tempData1 + arrayData[0]) * maxX, -arrayData[1] / maxY));
                        }
                        childNode.Points.Add(new Point(250, 0));
                    }));
                }
            }
            catch (Exception e)
            {
                apmCenter.GenerateWidgetApmInfo("Iwencai_selected_securites_Widget", "VisualBackgroundDataCalculate", "可视化背景数据计算异常", e);
            }
        }

        private void UpdateAllVisualBackgroundData()
        {

            // Chart backgrounds exist only on the condition page.
            if (CurPageIsMyStrategy)
            {
                return;
            }

            lock (_lockCondition)
            {
                try
                {
                    // Each refresh starts without being awaited. The lock and the catch cover only
                    // starting the refreshes, not their downloads.
                    foreach (var checkedChild in ConditionCollection)
                    {
                        VisualBackgroundDataHandle(checkedChild);
                    }
                }
                catch (Exception e)
                {
                    apmCenter.GenerateWidgetApmInfo("Iwencai_selected_securites_Widget", "UpdateAllVisualBackgroundData", "更新全部条件的可视化背景异常", e);
                }
            }
        }

        /// <summary>
        /// 我的策略右侧 热门荐股选中切换
        /// </summary>
        /// <param name="show"></param>
        public void HotRecommendShowHandle(bool show)
        {
            HotRecommendShow?.Invoke(show, new EventArgs());
        }

        /// <summary>
        /// 新建策略取消操作
        /// </summary>
        /// <param name="value"></param>
        public void StrategyCancelModify(object value)
        {
            // Cancelling a draft removes it and selects the last remaining item, not the one that
            // was checked before. Cancelling on a saved block reloads it through StrategyChanged.
            var currentStrategyItem = SmartStockStrategyList.FirstOrDefault(p => p.IsChecked);
            if (currentStrategyItem != null && CurPageIsMyStrategy)
            {
                if (currentStrategyItem.IsNewBuild)
                {
                    // When nothing remains, the strategy search is cleared instead.
                    SmartStockStrategyList.Remove(currentStrategyItem);
                    if (SmartStockStrategyList.Any())
                    {
                        SmartStockStrategyList.LastOrDefault().IsChecked = true;
                        StrategyChanged(SmartStockStrategyList.LastOrDefault());
                    }
                    else
                    {
                        MyStrategyClearSearchEvent?.Invoke(this, new EventArgs());
                    }

                }
                else
                {
                    // Running StrategyChanged again restores the block's stored question,
                    // auto-refresh setting and securities.
                    StrategyChanged(currentStrategyItem);
                }
                IsCanSaveStrategy = false;
                IsCanNewBuildStock = true;
            }
            MystrategyCountUpdateEvent?.Invoke(SmartStockStrategyList.Count, new EventArgs());
        }

        /// <summary>
        /// 自动刷新操作
        /// </summary>
        /// <param name="value"></param>
        public void AutoRefreshHandle(object value)
        {
            // 我的策略界面直接操作底层Block中的IsLocked，反之直接操作AutoRefereshCommand命令标记，用作底层IsLocked的真实赋值标记
            // AutoRefereshCommand与IsLocked标记相反
            if (CurPageIsMyStrategy && _allowAutoRefresh)// 开启自动刷新时被取消触发关闭时的操作和保存后的变更关闭所为保持统一需要对_allowAutoRefresh进行判断
            {
                // Example: a toggle value of false becomes "false", so AutoRefreshOperation(true)
                // locks the block. Any other value unlocks it. On the strategy page nothing
                // happens while _allowAutoRefresh is false.
                if (value.ToString().ToLower() == "false")
                {
                    var currentStrategyItem = SmartStockStrategyList.FirstOrDefault(p => p.IsChecked);
                    AutoRefreshOperation(true, currentStrategyItem);
                }
                else
                {
                    var currentStrategyItem = SmartStockStrategyList.FirstOrDefault(p => p.IsChecked);
                    AutoRefreshOperation(false, currentStrategyItem);
                }
            }
            else if (!CurPageIsMyStrategy)
            {

                // bool.Parse accepts only "true" or "false", in any case, and throws on other
                // text.
                _conditionAutoRefresh = bool.Parse(value.ToString());
            }
        }

        /// <summary>
        /// 自动刷新操作
        /// </summary>
        /// <param name="partAutoRefresh"></param>
        /// <param name="curStrategyItem"></param>
        private void AutoRefreshOperation(bool/*上层实际标记*/partAutoRefresh, SmartStockStrategyItemModel curStrategyItem)
        {
            // With no checked item nothing changes. With a missing block, only the item's flag
            // changes.
            if (curStrategyItem == null)
                return;
            curStrategyItem.IsAutoRefresh = !partAutoRefresh;// curStrategyItem.IsAutoRefresh与内层实际标记partAutoRefresh相反
            var blockManager = WidgetPluginService.WeldalioContext.UserBusiness.StrategyBlockManager;
            var myBlock = blockManager.GetStrategyBlock(new Block(curStrategyItem.BlockId, ""));
            if (myBlock == null)
                return;
            // Both branches also copy _curSecurities into the block and differ only in IsLocked.
            // No save happens here.
            if (partAutoRefresh)
            {
                myBlock.IsLocked = true;
                myBlock.UpdateSecurities(_curSecurities);
            }
            else
            {
                myBlock.IsLocked = false;
                myBlock.UpdateSecurities(_curSecurities);
            }
        }

        #region ======多语言处理======
        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            // Registered models are translated first, then the string collections are replaced
            // element by element. That raises replace notifications instead of a reset. Industries
            // are handled separately by UpdateIndustryLanguage. The method always returns true.
            foreach (var item in UpdateLangIntfs)
            {
                if (item != null)
                    item.UpdateLanguageText();
            }
            for (int i = 0; i < HotRecommends.Count; i++)
            {
                HotRecommends[i] = Languages.GetCurrentLanguageText(HotRecommends[i], false, false);
            }
            for (int i = 0; i < HotIndustrys.Count; i++)
            {
                HotIndustrys[i] = Languages.GetCurrentLanguageText(HotIndustrys[i], false, false);
            }
            for (int i = 0; i < HotConcepts.Count; i++)
            {
                HotConcepts[i] = Languages.GetCurrentLanguageText(HotConcepts[i], false, false);
            }
            for (int i = 0; i < MarketCollection.Count; i++)
            {
                MarketCollection[i] = Languages.GetCurrentLanguageText(MarketCollection[i], false, false);
            }
            foreach (var item in ConditionCollection)
            {
                item.UpdateLanguageText();
            }
            return true;
        }

        public void UpdateIndustryLanguage()
        {
            // Each name is translated from its current text, as set by the industry data handler.
            foreach (var item in IndustryCollection)
            {
                item.Name = Languages.GetCurrentLanguageText(item.Name, false, false);
            }
        }
        #endregion

        /// <summary>
        /// TelsatixHttpRequestAsync and HandleWencaiQuryResult read the checked strategy from this
        /// instance, which is created when the type is initialized.
        /// </summary>
        public static SmartStockPickVM CurIntance = new SmartStockPickVM();
    }
}

/*
 * Shows an options chain page: a tab strip whose index tab holds exchange and kind pickers, an
 * underlying list with a chart, and call, exercise-price and put grids. Choosing an exchange
 * filters the cached option kinds, and choosing a kind fills the underlying list from stock links,
 * a market list or the kind's own codes. Choosing an underlying fetches its options, sorts them by
 * call/put flag and expiry into per-underlying caches, and fills the grids from those caches. A
 * realtime push on the underlying's latest price recolours call and put rows when the price
 * crosses an exercise price. A refresh clears the caches and reloads everything, and market
 * changes trigger such a refresh at most once an hour.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using Weldalio.CompositeControl;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.LayoutManager;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System.Threading.Tasks;
using Weldalio.Widgets;
using Weldalio.Api.Quotes;
using Weldalio.Core.Protocols;
using System.Linq;
using System.Text.RegularExpressions;
using Jalsavan.Sdk;
using PageNames = Weldalio.Context.Misc.PageNames;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The page also takes theme, language and market callbacks: the theme and language ones
    /// repaint row colours from _lastPrice, and the market one reloads all data.
    /// </summary>
    public class OptionPage : WeakEventUserControl, INewThemeColorChangedInterface, Weldalio.UI.IWeekEventLanguage, IMarketChanged, IClawBasePage
    {
        //图层
        private Grid Maingrid;
        /// <summary>
        /// Built the first time the index tab is shown and reused afterwards; a non-null value
        /// means the options view exists, and its IsVisibleChanged handler triggers the first data
        /// load.
        /// </summary>
        private ModuleGroupContentControl mainGroup;
        /// <summary>
        /// 交易所下拉框
        /// </summary>
        private ComboBox cmbExchange;
        /// <summary>
        /// 品种下拉框
        /// </summary>
        private ComboBox cmbKind;
        /// <summary>
        /// 标的名称标签
        /// </summary>
        private Label securyNameLable;
        /// <summary>
        /// 到期月下拉框
        /// </summary>
        private ComboBox cmbExpire;
        /// <summary>
        /// 标的证券
        /// </summary>
        private Widget gridSecurity;
        /// <summary>
        /// 认购证券
        /// </summary>
        private Widget gridCallOptions;
        /// <summary>
        /// 认沽证券
        /// </summary>
        private Widget gridPutOptions;
        /// <summary>
        /// 行权价
        /// </summary>
        private Widget gridExercisePrice;

        /// <summary>
        /// The exchanges the page offers, by their shown name, and the market asked for each; an
        /// edition's page names its own.
        /// </summary>
        protected virtual Dictionary<string, Market> _marketKindDic { get; } = new Dictionary<string, Market>();

        /// <summary>
        /// 作为查询所有缓存用
        /// </summary>
        private List<OptionKind> _allOptionKinds = new List<OptionKind>();
        /// <summary>
        /// 单个品种Kind列表
        /// </summary>
        private List<OptionKind> _optionKinds = new List<OptionKind>();

        /// <summary>
        /// The kind chosen in cmbKind. Its is_futures flag ("1" or not) picks the futures path or
        /// the spot path in selection, classification and grid filling. It stays null until a kind
        /// is chosen, and each method that reads it returns early while it is null.
        /// </summary>
        private OptionKind _selectOption;

        /// <summary>
        /// The underlying whose options are shown, with BadSecurity meaning none.
        /// SelectSecurityHandle compares it after each await, so a reply that arrives for an older
        /// choice is dropped.
        /// </summary>
        private Security _selectSecurity = Security.BadSecurity;
        /// <summary>
        /// Guards the compare-and-replace of _selectSecurity at the start of SelectSecurityHandle.
        /// </summary>
        private object _selectLock = new object();

        //etf:标的等类型为“深交所ETF”缓存
        private ConcurrentDictionary<Security, Dictionary<string, List<Security>>> _etfCallSecurityDic;
        /// <summary>
        /// Together with the call cache above, these hold per underlying the call and put lists and
        /// the call exercise prices, each grouped under the expiry label built in ClassifySecurity,
        /// plus the sorted labels that fill cmbExpire. On this path only call exercise prices are
        /// kept per label.
        /// </summary>
        private ConcurrentDictionary<Security, Dictionary<string, List<Security>>> _etfPutSecurityDic;
        private ConcurrentDictionary<Security, Dictionary<string, Dictionary<Security, double>>> _etfCallExercisePriceDic;
        private Dictionary<Security, List<string>> _etfExpireDayDic;

        /// <summary>
        /// Flat per-underlying caches of call and put securities and their exercise prices.
        /// ClassifySecurity fills them for every classified option on both paths; the futures path
        /// shows them directly, and SetBackgroundColor reads the exercise prices on both paths.
        /// </summary>
        private ConcurrentDictionary<Security, List<Security>> _callSecurityDic;
        private ConcurrentDictionary<Security, List<Security>> _putSecurityDic;
        private ConcurrentDictionary<Security, Dictionary<Security, double>> _callExercisePriceDic;
        private ConcurrentDictionary<Security, Dictionary<Security, double>> _putExercisePriceDic;
        /// <summary>
        /// Fields asked in ClassifySecurity to tell calls from puts and to read exercise price and
        /// expiry; a security that lacks the call/put flag or the exercise price is skipped.
        /// </summary>
        private List<QuoteField> _optionFieldsList = new List<QuoteField>() 
        { 
            QuoteFields.exerciseprice,
            QuoteFields.option_callput_flag,
            QuoteFields.option_info,
            QuoteFields.option_exercise_price,
            QuoteFields.option_expire_day,
            QuoteFields.option_exercise_day
        };

        /// <summary>
        /// Maps an underlying's market to the market its option codes belong to. A stock link for
        /// an underlying whose market is missing here adds no options.
        /// </summary>
        private Dictionary<Market, Market> _optionMarketDic;
        /// <summary>
        /// Maps a market to the key passed to StockLinkClass.GetStockLink; used for futures kinds
        /// and for finding an underlying's option codes.
        /// </summary>
        private Dictionary<Market, string> _stocklinkMarketDic;

        /// <summary>
        /// Latest price of the underlying, or -1 when none is known; the theme and language
        /// handlers repaint only when it is zero or more.
        /// </summary>
        private double _lastPrice;


        /// <summary>
        /// Push jobs now running; PushStop detaches and stops all of them before a new subscription
        /// is made.
        /// </summary>
        private List<DataPushJob> _pushJobs = new List<DataPushJob>();
        private List<QuoteField> _subScribeFields = new List<QuoteField>()
        {
            QuoteFields.date_time,
            QuoteFields.latest,
        };
        /// <summary>
        /// Sorted exercise prices of the call options on show. DoSubScribeReply places prices
        /// between its neighbours and does nothing while it is empty.
        /// </summary>
        private List<double> _currentCodeExeList = new List<double>();

        /// <summary>
        /// True while cmbExchange_SelectionChanged rebuilds cmbKind, so that
        /// cmbKind_SelectionChanged ignores the selection events the rebuild raises.
        /// </summary>
        private bool _isChangeMarket = false;
        /// <summary>
        /// Time of the last accepted MarketChanged. It starts at DateTime.MinValue, so the first
        /// matching call passes the hourly limit.
        /// </summary>
        DateTime _lastMarketChangedTime;
        #region Claw
        public string ClawPageName { get; set; }
        // TabContorl
        public SetableDragControl MainTab { get; set; }
        /// <summary>
        /// Tabs whose name starts with this prefix get their content from
        /// LumiWidgetContainerManager, keyed by the rest of the name.
        /// </summary>
        public string ClawEntryPrefix { get; set; } = "OptionPage";
        #endregion
        /// <summary>
        /// The page is the claw-entry tab strip of its page name, whose tabs make their content when
        /// first chosen (its view).
        /// </summary>
        public OptionPage()
        {
            // Searched by Tag in CreateTabItemContent before a new element is made.
            _moduleGroupsManager = new List<FrameworkElement>();
            ClawPageName = PageNames.OptionPage;
            MainTab = new SetableDragControl(ClawPageName);
            // Hooked before Content is set and InitLayout runs, so selections made while the tabs
            // are set up are handled too.
            MainTab.SelectionChanged += OnSelectionChanged;
            Content = MainTab;
            InitLayout();
        }

        private DragTabItem _selectedDragTab;
        private readonly List<FrameworkElement> _moduleGroupsManager;

        /// <summary>
        /// Handles tab changes. While the page is visible it reports navigation; it builds a tab's
        /// content the first time that tab is selected; and it logs a user action when the selected
        /// tab differs from the last logged one.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that bubbles, so selections in the combo boxes
            // inside tab content also arrive here; only events raised by a TabControl go on.
            if (!(e.Source is TabControl)) //处理tabControl内部事件
            {
                return;
            }

            if (IsVisible)
            {
                this.IniBratenorInfo();
                WeldalioBratenor.Current.BRATENORSendNavigation(this.MainTab.SelectedItem);
            }

            if (this.MainTab.SelectedItem is SaveableDragTabItem dragTabItem)
            {
                // Content is built lazily, only the first time a tab is shown, and kept
                // afterwards.
                if (dragTabItem.Content == null) CreateTabItemContentByKey(dragTabItem);
            }

            if (IsVisible)
            {
                //Log:用户点击tab项
                if (this.MainTab.SelectedItem is SaveableDragTabItem selectedTabItem && selectedTabItem != this._selectedDragTab)
                {
                    // On the first logged switch there is no previous header, so an empty message
                    // is pushed.
                    var info = this._selectedDragTab?.Header == null ? "" : $"期权 Tab 切换：{this._selectedDragTab.Header} -> {selectedTabItem.Header}";
                    this._selectedDragTab = selectedTabItem;
                    WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(info, this);
                }
            }
        }
        /// <summary>
        /// Builds a tab's content once from its QuoteName; a tab that already has content is left
        /// as it is.
        /// </summary>
        private void CreateTabItemContentByKey(SaveableDragTabItem dragTabItem)
        {
            if (dragTabItem.Content != null) return;
            string viewName = dragTabItem.QuoteName;
            FrameworkElement view = this.CreateTabItemContent(viewName, dragTabItem);
            dragTabItem.Content = view;
        }
        /// <summary>
        /// Picks content by name: the index name gets the options view, prefixed names get a
        /// container keyed by the rest of the name, and anything else gets an empty
        /// FrameworkElement. The result is tagged with the name and returned.
        /// </summary>
        private FrameworkElement CreateTabItemContent(string dockingName, SaveableDragTabItem dragTabItem)
        {
            dragTabItem.IsLumiItem = false;
            // A previously made element carrying the same Tag is reused for names that match
            // neither case below.
            FrameworkElement moduleGroup = this._moduleGroupsManager.FirstOrDefault(item => (item.Tag is string tagString) && string.Equals(dockingName, tagString));
            if (dockingName == "OptionPage.IndexPage")
            {
                if (this.mainGroup == null)
                {
                    // InitView builds the view and also sets this tab's Content to mainGroup.
                    this.InitView(dragTabItem);

                    // Hooked once only, because this branch builds mainGroup only while it is
                    // null.
                    this.mainGroup.IsVisibleChanged += OptionPage_IsVisibleChanged;
                }
                moduleGroup = this.mainGroup;
            }
            else if (dockingName.StartsWith(this.ClawEntryPrefix))
            {
                dragTabItem.ResetEnable = false;
                dragTabItem.IsLumiItem = true;
                // With the prefix "OptionPage", a tab named "OptionPageAbc" asks for container
                // "Abc"; such tabs cannot be reset.
                moduleGroup = Singleton<LumiWidgetContainerManager>.GetInstance().GetContainer(dockingName.Substring(this.ClawEntryPrefix.Length));
                dragTabItem.Content = moduleGroup;
            }
            // An unknown name or a null container falls back to an empty element, so the tab has
            // non-null content and is not rebuilt on later selections.
            if (moduleGroup == null)
            {
                moduleGroup = new FrameworkElement();
                dragTabItem.Content = moduleGroup;
            }
            moduleGroup.Tag = dockingName;
            return moduleGroup;
        }

        /// <summary>
        /// Runs once from the constructor: Init, a UI-thread subscription to the debug-window
        /// event, MainTab.Init, and then reset is turned off on every saveable tab.
        /// </summary>
        private void InitLayout()
        {
            this.Init();
            LumiWidgetContainer.Subscribe<LumiDebugWindowEvent>(AggregatorInstance.EventAggregator,
                ((IClawBasePage)this).OnLumiDebugWindowEvent, ThreadOption.UIThread);
            this.MainTab.Init();
            foreach (SaveableDragTabItem saveableDragTabItem in this.MainTab.SaveableDragTabItems)
            {
                saveableDragTabItem.ResetEnable = false;
            }
        }

        /// <summary>
        /// Loads data the first time the options view becomes visible. Once kinds are cached, later
        /// visibility changes do nothing, and reloads come only from MarketChanged.
        /// </summary>
        private async void OptionPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.mainGroup.IsVisible)  //获取数据
            {
                if (_allOptionKinds.Count > 0)
                {
                    return;
                }
                await RefreshPage();
            }
        }

        /// <summary>
        /// Filters the cached kinds to the chosen exchange's market, rebuilds cmbKind and then
        /// selects its first entry, which loads that kind.
        /// </summary>
        private void cmbExchange_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmb = sender as ComboBox;
            // InitExchange sets the index to -1 before 0; that first event has no value and stops
            // here.
            if (cmb.SelectedValue == null || string.IsNullOrWhiteSpace(cmb.SelectedValue.ToString()))
            {
                return;
            }
            // Counts the switch as a user action only once a real entry is selected.
            if (cmbExchange.SelectedIndex >= 0) //加载完成后 记录交易所切换 以确保算入用户行为
            {
                WeldalioBratenor.Current.SendActionInPage(25059, BratenorInputDevice.none, BratenorUserInput.click, BratenorBurying.action, "切换市场", "期权");
            }
            _isChangeMarket = true;
            var selectMarket = _marketKindDic[cmb.SelectedValue.ToString()];
            // A kind belongs to the exchange when its market_code equals the text of the
            // exchange's Market.
            _optionKinds = _allOptionKinds.FindAll(x => x.market_code.Equals(selectMarket.ToString()));
            if (_optionKinds == null)
            {
                _optionKinds = new List<OptionKind>();
            }
            // InitKind clears the items and sets index -1, which raise SelectionChanged on
            // cmbKind; the flag makes that handler return for them.
            InitKind();
            _isChangeMarket = false;
            // Set after the flag is cleared, so this selection goes through and loads the first
            // kind of the new exchange.
            cmbKind.SelectedIndex = 0;
        }

        /// <summary>
        /// Clears the shown options and fills the underlying grid for the chosen kind: futures
        /// kinds from stock links or from a market list, other kinds from the kind's
        /// comma-separated link codes.
        /// </summary>
        private async void cmbKind_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            if (combo.SelectedValue == null || string.IsNullOrWhiteSpace(combo.SelectedValue.ToString()))
            {
                return;
            }
            if (_isChangeMarket)
            {
                return;
            }
            ClearData();
            // Kinds are matched by display_name, the text shown in the box; if two kinds share a
            // name, the first one wins.
            var option = this._optionKinds.Find(x => combo.SelectedValue.ToString().Equals(x.display_name));
            if (option == null)
            {
                return;
            }
            _selectOption = option;
            // "1" marks a futures-based kind. Its options are not grouped by expiry, so the expiry
            // box is hidden below.
            if (_selectOption.is_futures == "1") //期货
            {
                if (
                    !string.IsNullOrWhiteSpace(_selectOption.futures_code)
                    && !string.IsNullOrWhiteSpace(_selectOption.market_code))//期货标的
                {
                    if (cmbExchange.SelectedValue == null || string.IsNullOrWhiteSpace(cmbExchange.SelectedValue.ToString()))
                    {
                        return;
                    }
                    // The underlying securities take the exchange's market, not the kind's
                    // market_code.
                    var marketKind = _marketKindDic[cmbExchange.SelectedValue.ToString()];
                    var keyValuePairs = StockLinkClass.instance.GetStockLink(_stocklinkMarketDic[marketKind]);
                    List<Security> securityList = new List<Security>();
                    foreach (var item in keyValuePairs)
                    {
                        // Keys are matched on their letters: "xy123" with digits removed is "xy",
                        // so it is kept when futures_code is "xy". Keys shorter than five
                        // characters are skipped.
                        if (item.Key.Length >= 5 && Regex.Replace(item.Key, @"[0-9]", "").Equals(_selectOption.futures_code))
                        {
                            securityList.Add(new Security(marketKind, item.Key));
                        }
                    }
                    // Sorted by text, so contracts appear in code order.
                    var sortedSecurityList = securityList.OrderBy(x => x.ToString());
                    (gridSecurity as ILocalSecuritiesSettable).local_securities = sortedSecurityList.ToList();
                }
                else if (//新期权
                    !string.IsNullOrWhiteSpace(_selectOption.link_name)
                    && !string.IsNullOrWhiteSpace(_selectOption.market_code))
                {
                    // Asks for the whole security list of the kind's market, sorted ascending by
                    // full code.
                    MarketListReplyData marketListReplyData = new MarketListReplyData(await DataCenterExtension.RequestMarketSecurityListV2(NewProtocol.DataCenter, _selectOption.market_code, 0, 0, QuoteFields.full_code, SortOrder.Ascend));
                    if (marketListReplyData.securities != null)
                    {
                        var data = new RealtimeReplyDataWithCache(await DataCenterExtension.RequestRealTimeV2WithCache(NewProtocol.DataCenter, marketListReplyData.securities, new List<QuoteField>() { QuoteFields.security_name })).Data.Where(
                            (KeyValuePair<Security, Dictionary<Field, object>> se) =>
                            {
                                // Keeps securities whose name starts with link_name in its first
                                // two characters.
                                return se.Value.ContainsKey(QuoteFields.security_name) && !string.IsNullOrWhiteSpace(se.Value[QuoteFields.security_name].ToString()) && se.Value[QuoteFields.security_name].ToString().Substring(0, 2).Equals(_selectOption.link_name);
                            }
                        ).ToList();
                        // Drops names that contain 主连, 连续 or 指数, leaving single contracts.
                        var filterData = data.Where(q => 
                            !q.Value[QuoteFields.security_name].ToString().Contains("主连")
                            && !q.Value[QuoteFields.security_name].ToString().Contains("连续")
                            && !q.Value[QuoteFields.security_name].ToString().Contains("指数")
                            ).ToList();
                        (gridSecurity as ILocalSecuritiesSettable).local_securities = filterData.Select(q =>
                         {
                             return q.Key;
                         }).ToList();
                    }
                    else
                    {
                        (gridSecurity as ILocalSecuritiesSettable).local_securities = new List<Security>();
                    }
                }
                else
                {
                    (gridSecurity as ILocalSecuritiesSettable).local_securities = new List<Security>();
                }
                // Hidden so CmbExpire_SelectionChanged ignores it; FillGridData's futures path
                // does not read it.
                cmbExpire.Visibility = Visibility.Hidden;
            }
            else //现货
            {
                // A spot kind needs both link codes and a market; otherwise the method stops here,
                // with no underlying list set and no action recorded.
                if (string.IsNullOrWhiteSpace(this._selectOption.link_code) || string.IsNullOrWhiteSpace(_selectOption.market_code))
                {
                    return;
                }
                // link_code lists underlying codes separated by commas, so "a,b" gives two
                // securities in market_code; bad securities are dropped.
                string[] codeArray = _selectOption.link_code.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                List<Security> securityList = new List<Security>();

                for(int i=0;i<codeArray.Length;i++)
                {
                    Security security = new Security(_selectOption.market_code, codeArray[i]);
                    if (!Security.IsNullOrBad(security))
                    {
                        securityList.Add(security);
                    }
                }
                // If no code is valid, gridSecurity keeps its previous list.
                if (securityList.Count > 0)
                {
                    (gridSecurity as ILocalSecuritiesSettable).local_securities = securityList;
                }
                // Shown again because spot options are picked per expiry.
                cmbExpire.Visibility = Visibility.Visible;
            }
            //选择期权门类、期权标的时记录
            if (cmbKind.SelectedIndex >= 0)
            {
                WeldalioBratenor.Current.SendActionInPage(25070, BratenorInputDevice.none, BratenorUserInput.click, BratenorBurying.action, "切换品种", "期权");
            }
        }

        /// <summary>
        /// Refills the grids for the chosen expiry. It does so only while the box is visible and
        /// not while InitcmdExpireData is filling it, because that caller fills the grids itself.
        /// </summary>
        private void CmbExpire_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbExpire.Visibility != Visibility.Visible || cmbExpire.SelectedItem == null || string.IsNullOrWhiteSpace(cmbExpire.SelectedItem.ToString())) return;
            if (!_isInitingcmdExpireData)
            {
                FillGridData(_selectSecurity);
            }
        }
        /// <summary>
        /// Runs when an underlying is picked in gridSecurity. It shows the underlying's name and
        /// price and subscribes to its price, then shows its options, either from the cache or
        /// after fetching and classifying them.
        /// </summary>
        private async void SelectSecurityHandle(Security selectSecurity, KeyboardElfResultCastArgs _args = null)
        {
            // Picking the same underlying again does nothing. ClearData resets _selectSecurity,
            // which the next line then replaces with the new choice.
            lock (_selectLock)
            {
                if (_selectSecurity.Equals(selectSecurity)) return;
                ClearData();
                _selectSecurity = selectSecurity;
            }
            // A bad security leaves the page cleared, with nothing subscribed.
            if (Security.IsNullOrBad(selectSecurity))
            {
                return;
            }
            // Stops earlier pushes before the new subscription below.
            PushStop();
            _lastPrice = -1;
            var nameFields = new List<QuoteField>(_subScribeFields) { QuoteFields.security_name };
            var pushResult = await DataCenterExtension.RequestRealTimeV2WithCache(NewProtocol.DataCenter, new List<Security>() { selectSecurity }, nameFields);
            // If another underlying was picked during the await, this reply belongs to the old
            // choice and is dropped.
            if (!selectSecurity.Equals(_selectSecurity))
            {
                return;
            }
            var data = new RealtimeReplyDataWithCache(pushResult, nameFields);
            if (data.Data.ContainsKey(selectSecurity))
            {
                securyNameLable.Content = data.Data[selectSecurity][QuoteFields.security_name].ValueAsString();
                // Seeds _lastPrice, so the first push recolours only when the price crosses an
                // exercise price.
                _lastPrice = data.Data[selectSecurity][QuoteFields.latest].ValueAsDouble();
            }
            // Subscribe uses _selectSecurity, which at this point equals selectSecurity.
            Subscribe();
            if (this._selectOption == null)
            {
                return;
            }
            //ETF类的处理（缓存）
            if (this._selectOption.is_futures != "1" && this._etfCallSecurityDic.ContainsKey(selectSecurity) && _etfPutSecurityDic.ContainsKey(selectSecurity))
            {
                // Spot cache hit: both the call and the put caches hold this underlying, so the
                // expiry list is rebuilt and shown without a request.
                InitcmdExpireData(selectSecurity);
                FillGridData(selectSecurity);
                return;
            }
            else if(this._selectOption.is_futures == "1" && this._callSecurityDic.ContainsKey(selectSecurity) && _putSecurityDic.ContainsKey(selectSecurity))
            {
                // Futures cache hit: the flat call and put lists are shown directly.
                FillGridData(selectSecurity);
                return;
            }

            // Otherwise, the underlying's stock-link value is a comma-separated list of two-part
            // "x:code" entries, and each second part becomes a security in the mapped option
            // market. For example, "a:1,b:2" gives codes 1 and 2; entries that do not split into
            // exactly two parts are skipped.
            var marketlinks = StockLinkClass.instance.GetStockLink(this._stocklinkMarketDic[selectSecurity.Market]);
            List<Security> securityList = new List<Security>();
            foreach (var item in marketlinks)
            {
                if (item.Key == selectSecurity.Code.ToString() && !string.IsNullOrWhiteSpace(item.Value))
                {
                    var stringArr = item.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (var link in stringArr)
                    {
                        var linkArr = link.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                        if (linkArr.Length == 2)
                        {
                            if (this._optionMarketDic.ContainsKey(selectSecurity.Market))
                            {
                                securityList.Add(new Security(this._optionMarketDic[selectSecurity.Market], linkArr[1]));
                            }
                        }
                    }
                }
            }
            // Fills the caches. If a newer choice was made during the request, the check below
            // returns, but the cached result is kept for later.
            await ClassifySecurity(selectSecurity, securityList);
            if (!selectSecurity.Equals(this._selectSecurity))
            {
                return;
            }
            // Expiry labels are filled first so that FillGridData can read cmbExpire's selection
            // on the spot path.
            InitcmdExpireData(selectSecurity);

            FillGridData(selectSecurity);
        }

        /// <summary>
        /// 初始化界面并且添加到UI树
        /// </summary>
        /// <returns></returns>
        private void InitView(TabItem tabItem)
        {
            // Builds the options view in Maingrid: an upper part with the pickers, the underlying
            // grid and the chart, and a lower part with the expiry box and the three option grids,
            // split 3 to 5 in height.
            this.Maingrid.SetBackgroundKey(BrushKeys.F1);
            this.Maingrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(3, GridUnitType.Star) });
            this.Maingrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(5, GridUnitType.Star) });

            Grid InfoGrid = new Grid();
            this.Maingrid.AddElement(InfoGrid, 0, 0);
            InfoGrid.RowDefinitions.Add(
                            new RowDefinition() { Height = new GridLength(35, GridUnitType.Pixel) }
                            );
            InfoGrid.RowDefinitions.Add(
                            new RowDefinition() { Height = new GridLength(30, GridUnitType.Star) }
                            );

            InfoGrid.ColumnDefinitions.Add(
                new ColumnDefinition() { Width = new GridLength(30, GridUnitType.Star) });
            InfoGrid.ColumnDefinitions.Add(
                new ColumnDefinition() { Width = new GridLength(500, GridUnitType.Pixel) });


            DockPanel panel = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                LastChildFill = false
            };
            Label exchangeLab = new Label()
            {
                Content = "交易所",
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(1, 0, 4, 0)
            };
            this.cmbExchange = new ComboBox()
            {
                Width = 130,
                Height = 26,
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            // Handlers are wired as each box is made; the boxes stay empty until InitExchange and
            // InitKind fill them.
            this.cmbExchange.SelectionChanged += new SelectionChangedEventHandler(this.cmbExchange_SelectionChanged);
            Label kindLab = new Label()
            {
                Content = "品种",
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(4, 0, 4, 0)
            };
            this.cmbKind = new ComboBox()
            {
                Width = 100,
                Height = 26,
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            this.cmbKind.SelectionChanged += new SelectionChangedEventHandler(this.cmbKind_SelectionChanged);

            panel.Children.Add(exchangeLab);
            panel.Children.Add(this.cmbExchange);
            panel.Children.Add(kindLab);
            panel.Children.Add(this.cmbKind);
            DockPanel.SetDock(exchangeLab, Dock.Left);
            DockPanel.SetDock(this.cmbExchange, Dock.Left);
            DockPanel.SetDock(kindLab, Dock.Left);
            DockPanel.SetDock(cmbKind, Dock.Left);
            
            InfoGrid.AddElement(panel, 0, 0, 2, 1);

            // gridSecurity is set through the ref argument; picking a row there calls
            // SelectSecurityHandle.
            Border securitygridBorder = this.CreatQuamevikSecurityGrid(ref this.gridSecurity, BrushKeys.L2, new Thickness(1), WidgetGroupType.RightAligned);
            (this.gridSecurity as IFunctionSettable).weldalio_func = weldalio_function.F10_EH2_FUNC_DEFINE_F_I_0; //"F10"; 功能号
            (this.gridSecurity as IBlockSettable).Block = Blocks.local_securities;
            (this.gridSecurity as IChangeCodeNotify).SendProcessMessage += new SendSecurityInfoMessage(this.SelectSecurityHandle);
            InfoGrid.AddElement(securitygridBorder, 0, 1);

            // Trend chart placed next to the underlying grid in the upper part.
            Border chartborder = this.MakeTrendChart();
            InfoGrid.AddElement(chartborder, 1, 1);

            var contentGrid = new Grid();
            this.Maingrid.AddElement(contentGrid, 0, 1);
            contentGrid.RowDefinitions.Add(
                            new RowDefinition() { Height = new GridLength(35, GridUnitType.Pixel) }
                            );
            contentGrid.RowDefinitions.Add(
                            new RowDefinition() { Height = new GridLength(30, GridUnitType.Pixel) });
            contentGrid.RowDefinitions.Add(
                new RowDefinition() { Height = new GridLength(30, GridUnitType.Star) });
            // Three columns: star, 70 pixels, star.
            contentGrid.ColumnDefinitions.Add(
                new ColumnDefinition() { Width = new GridLength(30, GridUnitType.Star) });
            contentGrid.ColumnDefinitions.Add(
                new ColumnDefinition() { Width = new GridLength(70, GridUnitType.Pixel) });
            contentGrid.ColumnDefinitions.Add(
                new ColumnDefinition() { Width = new GridLength(30, GridUnitType.Star) });

            DockPanel securityPanel = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                LastChildFill = false
            };
            Label securylab = new Label() { Content = "对应期权", VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Margin = new System.Windows.Thickness(0, 0, 4, 0) };
            // All three are docked left, so they line up in the order added: name label, expiry
            // box, then the caption.
            securityPanel.AddChild(this.securyNameLable, Dock.Left);
            this.cmbExpire = new ComboBox()
            {
                Width = 140,
                Height = 26,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 4, 0)
            };
            this.cmbExpire.SelectionChanged += this.CmbExpire_SelectionChanged;
            securityPanel.AddChild(this.cmbExpire, Dock.Left);
            securityPanel.AddChild(securylab, Dock.Left);

            contentGrid.AddElement(securityPanel, 0, 0, 3, 1);


            Label CallTag = new Label()
            {
                Content = "认购 (C)",
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
            };
            CallTag.SetForegroundKey(BrushKeys.C1);
            CallTag.SetBackgroundKey(BrushKeys.Red4);
            contentGrid.AddElement(CallTag, 0, 1);

            // The three option grids share vertical scrolling: moving any one moves the other two
            // to the same index. Horizontal moves are mirrored only between the call and put
            // grids.
            this.gridCallOptions = this.CreatOptionSecurityGrid(WidgetGroupType.Middle);
            (this.gridCallOptions as IFunctionSettable).weldalio_func = weldalio_function.F15_EH2_FUNC_DEFINE_F_I_0;
            (this.gridCallOptions as IBlockSettable).Block = Blocks.local_securities;
            (this.gridCallOptions as IScollToSpecifyIndex).VScrollValueChanged += (value) =>
            {
                (this.gridPutOptions as IScollToSpecifyIndex).SetScrollToSpecifyIndex(value);
            };
            (this.gridCallOptions as IScollToSpecifyIndex).VScrollValueChanged += (value) =>
            {
                (this.gridExercisePrice as IScollToSpecifyIndex).SetScrollToSpecifyIndex(value);
            };
            (this.gridCallOptions as IScollToSpecifyIndex).OptionHScrollMoved += (value) =>
            {
                (this.gridPutOptions as IScollToSpecifyIndex).OptionMoveHScroll(value);
            };
            contentGrid.AddElement(this.gridCallOptions, 0, 2);

            Label execisePriceLable = new Label();
            execisePriceLable.SetBackgroundKey(BrushKeys.F3);
            execisePriceLable.SetBorderBrushKey(BrushKeys.L1);
            contentGrid.AddElement(execisePriceLable, 1, 1);

            // Its rows are the call securities, with LocalData giving each its exercise price (set
            // in FillGridData), so its rows line up with the call grid.
            this.gridExercisePrice = this.CreatOptionSecurityGrid(WidgetGroupType.Middle);
            (this.gridExercisePrice as IFunctionSettable).weldalio_func = weldalio_function.F17_EH2_FUNC_DEFINE_F_I_0;
            (this.gridExercisePrice as IBlockSettable).Block = Blocks.local_securities;
            (this.gridExercisePrice as IScollToSpecifyIndex).VScrollValueChanged += (value) =>
            {
                (this.gridCallOptions as IScollToSpecifyIndex).SetScrollToSpecifyIndex(value);
            };
            (this.gridExercisePrice as IScollToSpecifyIndex).VScrollValueChanged += (value) =>
            {
                (this.gridPutOptions as IScollToSpecifyIndex).SetScrollToSpecifyIndex(value);
            };
            contentGrid.AddElement(this.gridExercisePrice, 1, 2);


            DockPanel PutOptionDock = new DockPanel();
            Label PutLab = new Label()
            {
                Content = "认沽 (P)",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
            };
            PutLab.SetForegroundKey(BrushKeys.C1);
            PutOptionDock.SetBackgroundKey(BrushKeys.Green4);
            PutOptionDock.AddChild(PutLab, Dock.Left);
            contentGrid.AddElement(PutOptionDock, 2, 1);

            this.gridPutOptions = this.CreatOptionSecurityGrid(WidgetGroupType.Middle);
            (this.gridPutOptions as IFunctionSettable).weldalio_func = weldalio_function.F16_EH2_FUNC_DEFINE_F_I_0;
            (this.gridPutOptions as IBlockSettable).Block = Blocks.local_securities;
            (this.gridPutOptions as IScollToSpecifyIndex).VScrollValueChanged += (value) =>
            {
                (this.gridCallOptions as IScollToSpecifyIndex).SetScrollToSpecifyIndex(value);
            };
            (this.gridPutOptions as IScollToSpecifyIndex).VScrollValueChanged += (value) =>
            {
                (this.gridExercisePrice as IScollToSpecifyIndex).SetScrollToSpecifyIndex(value);
            };
            (this.gridPutOptions as IScollToSpecifyIndex).OptionHScrollMoved += (value) =>
            {
                (this.gridCallOptions as IScollToSpecifyIndex).OptionMoveHScroll(value);
            };
            contentGrid.AddElement(this.gridPutOptions, 2, 2);

            // The finished grid is wrapped and becomes this tab's content.
            this.mainGroup = new ModuleGroupContentControl(this.Maingrid);
            tabItem.Content = this.mainGroup;

            // On each resize the call and put grids' horizontal scroll is moved to the end, with
            // false for calls and true for puts.
            this.SizeChanged += (sender, e) =>
            {
                (this.gridCallOptions as IScollToSpecifyIndex).MoveHScrollToEnd(false);
                (this.gridPutOptions as IScollToSpecifyIndex).MoveHScrollToEnd(true);
            };
        }

        /// <summary>
        /// 刷新期权交易所 品种
        /// </summary>
        /// <returns></returns>
        private async Task RefreshPage()
        {
            //加载品种
            this.ClearData();
            // Every ETF and flat cache is cleared, so reloaded kinds never show option lists
            // fetched before the refresh.
            this._etfCallSecurityDic.Clear();
            this._etfPutSecurityDic.Clear();
            this._etfCallExercisePriceDic.Clear();
            this._etfExpireDayDic.Clear();
            this._callSecurityDic.Clear();
            this._putSecurityDic.Clear();
            this._callExercisePriceDic.Clear();
            this._putExercisePriceDic.Clear();
            // Replaces the cached kinds; InitExchange then selects the first exchange, which
            // cascades into loading its first kind.
            this._allOptionKinds = await OptionKindClass.Getinstance().GetOptionKindList();
            this.InitExchange();
        }
        /// <summary>
        /// Fills the exchange box from _marketKindDic, only while it is empty, so repeated
        /// refreshes add no duplicates.
        /// </summary>
        private void InitExchange()
        {
            if (this.cmbExchange.Items.Count == 0)
            {
                foreach (var key in this._marketKindDic)
                {
                    this.cmbExchange.Items.Add(key.Key);
                }
            }
            // Going to -1 then 0 makes SelectionChanged fire even when the index was already 0, as
            // on a refresh.
            this.cmbExchange.SelectedIndex = -1;
            this.cmbExchange.SelectedIndex = 0;

        }
        /// <summary>
        /// Rebuilds cmbKind from the current exchange's kinds, skipping blank display names, and
        /// leaves nothing selected.
        /// </summary>
        private void InitKind()
        {
            this.cmbKind.Items.Clear();
            foreach (var option in this._optionKinds)
            {
                if (!string.IsNullOrWhiteSpace(option.display_name))
                {
                    this.cmbKind.Items.Add(option.display_name);
                }
            }
            this.cmbKind.SelectedIndex = -1;
        }

        /// <summary>
        /// Makes a SecurityGrid widget in the in-layout cast group with the given group type; the
        /// caller then assigns its own function value and block.
        /// </summary>
        private Widget CreatOptionSecurityGrid(WidgetGroupType groupType)
        {
            Widget security_grid = ModuleHost.GetViewableModule(WidgetKeys.SecurityGrid).CreateWidget();
            (security_grid as IFunctionSettable).weldalio_func = weldalio_function.F0_EH2_FUNC_DEFINE_F_I_0;
            security_grid.CastGroup = WidgetGroups.InLayout;
            security_grid.CastGroupType = groupType;

            (security_grid as IFunctionSettable).weldalio_func = weldalio_function.F1_EH2_FUNC_DEFINE_F_I_0;
            security_grid.Name = "期权";
            return security_grid;
        }
        /// <summary>
        /// Makes the underlying grid, hands it back through the ref argument and returns it wrapped
        /// in a Border with the given brush key.
        /// </summary>
        private Border CreatQuamevikSecurityGrid(ref Widget security_grid, string brushkey, Thickness thickness, WidgetGroupType groupType)
        {
            Widget grid = ModuleHost.GetViewableModule(WidgetKeys.SecurityGrid).CreateWidget();
            grid.CastGroup = WidgetGroups.InLayout;
            grid.CastGroupType = groupType;
            (grid as IFunctionSettable).weldalio_func = weldalio_function.F1_EH2_FUNC_DEFINE_F_I_0;
            grid.Name = "期权标的";

            Border securitygridBorder = new Border() { BorderThickness = thickness };
            securitygridBorder.SetBorderBrushKey(brushkey);
            securitygridBorder.BorderThickness = new Thickness(1);
            securitygridBorder.Child = grid;
            security_grid = grid;
            return securitygridBorder;
        }

        /// <summary>
        /// Wraps a chart widget in a bordered frame, placed in the in-layout cast group.
        /// </summary>
        private Border MakeTrendChart()
        {
            Border chartborder = new Border() { BorderThickness = new Thickness(1) };
            chartborder.SetBorderBrushKey(BrushKeys.L2);
            Widget chartindividual = Helpers.MakeChartNumber01(ChartGroupBarTypes.NumberAlwaysVisibleOnly);
            chartindividual.CastGroup = WidgetGroups.InLayout;
            chartborder.Child = chartindividual;
            return chartborder;
        }
        /// <summary>
        /// True while InitcmdExpireData selects the first label, so CmbExpire_SelectionChanged does
        /// not fill the grids a second time.
        /// </summary>
        bool _isInitingcmdExpireData = false;
        /// <summary>
        /// Fills cmbExpire from the sorted expiry labels cached for the underlying and selects the
        /// first one; on the futures path, or with no labels, the box stays empty.
        /// </summary>
        private void InitcmdExpireData(Security selectSecurity)
        {
            this.cmbExpire.Items.Clear();
            if (this._selectOption==null)
            {
                return;
            }
            if (this._selectOption.is_futures != "1")
            {
                if (this._etfExpireDayDic.ContainsKey(selectSecurity))
                {
                    _isInitingcmdExpireData = true;
                    foreach (var item in this._etfExpireDayDic[selectSecurity])
                    {
                        this.cmbExpire.Items.Add(item);
                    }
                    this.cmbExpire.SelectedIndex = 0;
                    _isInitingcmdExpireData = false;
                }
            }
        }
        /// <summary>
        /// 切换标的 清除之前订阅
        /// </summary>
        private void ClearData()
        {
            // Stops pushes and resets the selection, name, exercise list, expiry box and the three
            // option grids. gridSecurity and all cached option data are kept.
            this.PushStop();
            this._lastPrice = -1;
            this._selectSecurity = Security.BadSecurity;
            this.securyNameLable.Content = "";
            this._currentCodeExeList.Clear();

            this.cmbExpire.Items.Clear();
            (this.gridExercisePrice as ILocalSecuritiesSettable).local_securities = new List<Security>();
            (this.gridCallOptions as ILocalSecuritiesSettable).local_securities = new List<Security>();
            (this.gridPutOptions as ILocalSecuritiesSettable).local_securities = new List<Security>();
        }
        /// <summary>
        /// 分类标的
        /// </summary>
        /// <param name="selectSecurity"></param>
        /// <param name="securies"></param>
        /// <returns></returns>
        private async Task ClassifySecurity(Security selectSecurity, List<Security> securies)
        {
            // An empty or null list writes nothing to any cache.
            if (securies == null || securies.Count == 0)
            {
                return;
            }
            // Local maps for this underlying, stored in the caches only at the end.
            Dictionary<string, Dictionary<Security, double>> etfCallExePriceDic = new Dictionary<string, Dictionary<Security, double>>();
            Dictionary<string, List<Security>> etfCallDic = new Dictionary<string, List<Security>>();
            Dictionary<string, List<Security>> etfPutDic = new Dictionary<string, List<Security>>();
            List<string> expireDayList = new List<string>();

            Dictionary<Security, double> callExePriceDic = new Dictionary<Security, double>();
            Dictionary<Security, double> putExePriceDic = new Dictionary<Security, double>();
            List<Security> callList = new List<Security>();
            List<Security> putList = new List<Security>();
            // One request covers all candidate securities with _optionFieldsList.
            var response = await DataCenterExtension.RequestRealtimeV2(NewProtocol.DataCenter, securies, _optionFieldsList);
            RealtimeReplyData data = new RealtimeReplyData(response);
            response.Reset();
            foreach (var security in securies)
            {
                if (data.data.ContainsKey(security))
                {
                    var tmpdata = data.data[security];
                    // Securities without the call/put flag or the exercise price are skipped.
                    if (tmpdata.Keys.Contains(QuoteFields.option_callput_flag) && tmpdata.Keys.Contains(QuoteFields.option_exercise_price))
                    {
                        if(this._selectOption==null)
                        {
                            // Returning here, or at the checks below, ends the whole method, so
                            // nothing from this call is cached.
                            return;
                        }
                        //期权特有字段的缺失，可判断是否为标的期权  
                        if (this._selectOption.is_futures != "1")
                        {
                            // On the spot path, a security missing its expiry field (exercise day
                            // for IndexOption, expire day otherwise), or missing option_info in
                            // SHANGFOption or SHENFOption, ends classification with nothing
                            // cached.
                            if (
                                    (security.Market.Equals(Markets.IndexOption) && !tmpdata.ContainsKey(QuoteFields.option_exercise_day)) ||
                                    (!security.Market.Equals(Markets.IndexOption) && !tmpdata.ContainsKey(QuoteFields.option_expire_day))
                                )
                            {
                                return;
                            }
                            if (security.Market.IsOneOf(Markets.SHANGFOption, Markets.SHENFOption) && !tmpdata.ContainsKey(QuoteFields.option_info))
                            {
                                return;
                            }
                        }
                        var exerprice = tmpdata[QuoteFields.option_exercise_price].ValueAsDouble();
                        // double.Equals treats NaN as equal to NaN, so securities with a NaN
                        // exercise price are skipped.
                        if (!exerprice.Equals(double.NaN))
                        {
                            // "C" marks a call; any other flag value counts as a put.
                            if (tmpdata[QuoteFields.option_callput_flag].ValueAsString().Equals("C"))
                            {
                                callList.Add(security);
                                callExePriceDic.TryAdd(security, exerprice);
                            }
                            else
                            {
                                putList.Add(security);
                                putExePriceDic.TryAdd(security, exerprice);
                            }
                            if (this._selectOption.is_futures != "1")
                            {
                                // The expiry text is read as yyyyMMdd and parsed to count the days
                                // left until expiry.
                                string expireday = security.Market.Equals(Markets.IndexOption) ? tmpdata[QuoteFields.option_exercise_day].ValueAsString() : tmpdata[QuoteFields.option_expire_day].ValueAsString();
                                DateTime dt = DateTime.Today;
                                DateTime.TryParseExact(expireday, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dt);
                                if (security.Market.IsOneOf(Markets.SHANGFOption, Markets.SHENFOption))
                                {
                                    string option_info = tmpdata[QuoteFields.option_info].ValueAsString();
                                    // Label for SHANGF/SHENF options: if option_info is longer
                                    // than 11 characters, its characters 7–10, a space and
                                    // character 11; otherwise characters 2–5 of the expiry text
                                    // (two-digit year and month) plus " M". Both then get " (N天）",
                                    // where N is the days from today. If neither case holds, the
                                    // raw text is the label.
                                    if (option_info.Length > 11 || (option_info.Length <= 11 && expireday.Length >= 6))
                                    {
                                        expireday = option_info.Length > 11 ? option_info.Substring(7, 4) + " " + option_info.Substring(11, 1) : expireday.Substring(2, 4) + " M";
                                        expireday = expireday + " (" + dt.Subtract(DateTime.Today).Days.ToString() + "天）";
                                    }
                                }
                                else if (security.Market.IsOneOf(Markets.IndexOption))
                                {
                                    // Index option labels are the link_name of the kind whose
                                    // display_name matches cmbKind, or "IO" when none matches,
                                    // followed by yyMM and the day count.
                                    OptionKind kind = this._allOptionKinds.Find(p => p.display_name == this.cmbKind.SelectedItem.ToString());
                                    if (expireday.Length >= 6)
                                    {
                                        string optionName = kind != null ? kind.link_name : "IO";
                                        expireday = optionName + expireday.Substring(2, 4) + " (" + dt.Subtract(DateTime.Today).Days.ToString() + "天）";
                                    }
                                }
                                // Options sharing a label are grouped under it, and the label is
                                // listed once.
                                if (!expireDayList.Contains(expireday))
                                {
                                    expireDayList.Add(expireday);
                                }
                                if (tmpdata[QuoteFields.option_callput_flag].ValueAsString().Equals("C"))
                                {
                                    if (etfCallDic.ContainsKey(expireday))
                                    {
                                        etfCallDic[expireday].Add(security);
                                    }
                                    else
                                    {
                                        etfCallDic.Add(expireday, new List<Security>() { security });
                                    }

                                    //行权价
                                    if (etfCallExePriceDic.ContainsKey(expireday))
                                    {
                                        if (!etfCallExePriceDic[expireday].ContainsKey(security))
                                        {
                                            etfCallExePriceDic[expireday].Add(security, exerprice);
                                        }
                                    }
                                    else
                                    {
                                        Dictionary<Security, double> exe = new Dictionary<Security, double>() { { security, exerprice } };
                                        etfCallExePriceDic.Add(expireday, exe);
                                    }
                                }
                                else
                                {
                                    if (etfPutDic.ContainsKey(expireday))
                                    {
                                        etfPutDic[expireday].Add(security);
                                    }
                                    else
                                    {
                                        etfPutDic.Add(expireday, new List<Security>() { security });
                                    }
                                }
                            }

                        }
                    }
                }
            }
            // Labels are sorted as strings, so labels of the same format come out in year-month
            // order.
            if (expireDayList.Count > 0)
            {
                expireDayList = expireDayList.OrderBy(x => x).ToList();
                this._etfExpireDayDic[selectSecurity] = expireDayList;
            }
            // Each cache is written only when it has entries. An underlying with no puts or no
            // calls gets no ETF entry for that side, so it misses the spot cache test in
            // SelectSecurityHandle and is fetched again next time.
            if (etfPutDic.Count > 0)
            {
                this._etfPutSecurityDic[selectSecurity] = etfPutDic;
            }
            // The ETF call list is stored together with its price map, which grows in step with
            // it.
            if (etfCallExePriceDic.Count > 0)
            {
                this._etfCallExercisePriceDic[selectSecurity] = etfCallExePriceDic;
                this._etfCallSecurityDic[selectSecurity] = etfCallDic;
            }
            if (callExePriceDic.Count > 0)
            {
                this._callExercisePriceDic[selectSecurity] = callExePriceDic;
                this._callSecurityDic[selectSecurity] = callList;
            }
            if (putExePriceDic.Count > 0)
            {
                this._putExercisePriceDic[selectSecurity] = putExePriceDic;
                this._putSecurityDic[selectSecurity] = putList;
            }
        }
        /// <summary>
        /// 填充表格数据
        /// </summary>
        /// <param name="selectSecurity"></param>
        private void FillGridData(Security selectSecurity)
        {
            // Collects the exercise prices of the calls on show, used to rebuild
            // _currentCodeExeList.
            Dictionary<Security, double> dic = new Dictionary<Security, double>();
            // Recolours with the current _lastPrice first, from this underlying's flat
            // exercise-price caches.
            this.SetBackgroundColor(this._lastPrice, false);
            if (this._selectOption==null)
            {
                return;
            }
            // Spot path: the lists are looked up by the expiry label selected in cmbExpire.
            if (this._selectOption.is_futures != "1")
            {
                if (this.cmbExpire.SelectedItem == null)
                {
                    return;
                }
                if (!string.IsNullOrWhiteSpace(this.cmbExpire.SelectedItem.ToString()))
                {
                    if (this._etfCallSecurityDic.ContainsKey(selectSecurity) && this._etfCallSecurityDic[selectSecurity].ContainsKey(this.cmbExpire.SelectedItem.ToString()))
                    {
                        if (this._etfCallExercisePriceDic.ContainsKey(selectSecurity) && this._etfCallExercisePriceDic[selectSecurity].ContainsKey(this.cmbExpire.SelectedItem.ToString()))
                        {
                            var exerpriceAndSecurity = this._etfCallExercisePriceDic[selectSecurity][this.cmbExpire.SelectedItem.ToString()];
                            // The exercise grid gets the call securities as rows and a LocalData
                            // of their prices, so each row shows its call's exercise price.
                            var exerData = this.InitExerciseData(exerpriceAndSecurity);
                            (this.gridExercisePrice as ILocalDataSettable).LocalData = exerData;
                            dic = this._etfCallExercisePriceDic[selectSecurity][this.cmbExpire.SelectedItem.ToString()];
                        }
                        (this.gridExercisePrice as ILocalSecuritiesSettable).local_securities = this._etfCallSecurityDic[selectSecurity][this.cmbExpire.SelectedItem.ToString()];
                        (this.gridCallOptions as ILocalSecuritiesSettable).local_securities = this._etfCallSecurityDic[selectSecurity][this.cmbExpire.SelectedItem.ToString()];

                    }
                    // If the label has no puts, the put grid is not changed here.
                    if (this._etfPutSecurityDic.ContainsKey(selectSecurity) && this._etfPutSecurityDic[selectSecurity].ContainsKey(this.cmbExpire.SelectedItem.ToString()))
                    {
                        (this.gridPutOptions as ILocalSecuritiesSettable).local_securities = this._etfPutSecurityDic[selectSecurity][this.cmbExpire.SelectedItem.ToString()];

                    }
                }
            }
            else
            {
                // Futures path: the full call and put lists are shown without expiry grouping.
                if (this._callSecurityDic.ContainsKey(selectSecurity))
                {
                    //行权价
                    if (this._callExercisePriceDic.ContainsKey(selectSecurity))
                    {
                        var exerpriceAndSecurity = this._callExercisePriceDic[selectSecurity];
                        var exerData = this.InitExerciseData(exerpriceAndSecurity);
                        (this.gridExercisePrice as ILocalDataSettable).LocalData = exerData;
                        dic = this._callExercisePriceDic[selectSecurity];

                    }

                    (this.gridExercisePrice as ILocalSecuritiesSettable).local_securities = this._callSecurityDic[selectSecurity];
                    (this.gridCallOptions as ILocalSecuritiesSettable).local_securities = this._callSecurityDic[selectSecurity];

                }
                if (this._putSecurityDic.ContainsKey(selectSecurity))
                {
                    (this.gridPutOptions as ILocalSecuritiesSettable).local_securities = this._putSecurityDic[selectSecurity];
                }
            }
            // Updated only when calls were shown; otherwise the list keeps its value, which
            // ClearData empties when the selection changes.
            if (dic.Count > 0)
            {
                // Sorted ascending, because DoSubScribeReply compares neighbouring prices.
                _currentCodeExeList = dic.Values.ToList().OrderBy(x => x).ToList();
            }
        }
        /// <summary>
        /// 初始化行权价格品种
        /// </summary>
        /// <param name="exerciseList"></param>
        /// <returns></returns>
        private Dictionary<Security, Dictionary<Field, object>> InitExerciseData(Dictionary<Security, double> exerciseList)
        {
            // Wraps each exercise price as a one-field row, so {S1: 2.5} becomes {S1:
            // {exerciseprice: 2.5}}.
            Dictionary<Security, Dictionary<Field, object>> exerPrices = new Dictionary<Security, Dictionary<Field, object>>();
            foreach (var item in exerciseList)
            {
                Dictionary<Field, object> tmpdic = new Dictionary<Field, object>();
                tmpdic.Add(QuoteFields.exerciseprice, item.Value);
                exerPrices.Add(item.Key, tmpdic);
            }
            return exerPrices;
        }
        /// <summary>
        /// 更新最新价
        /// </summary>
        private void Subscribe()
        {
            // Subscribes to date_time and latest for the current underlying; each push goes to
            // DoSubScribeReply.
            var pushJob = DataCenterExtension.SubscribeRealtimeV2(NewProtocol.DataCenter, this._selectSecurity, this._subScribeFields);
            pushJob.Pushed += this.DoSubScribeReply;
            this._pushJobs.Add(pushJob);
        }

        /// <summary>
        /// Detaches the handler from each job before stopping and clearing them all, so a late push
        /// reaches no handler.
        /// </summary>
        private void PushStop()
        {
            foreach (var job in this._pushJobs)
            {
                job.Pushed -= this.DoSubScribeReply;
            }
            this._pushJobs.Stop();
            this._pushJobs.Clear();
        }
        /// <summary>
        /// Recolours rows only when the latest price moves into a different place among the sorted
        /// exercise prices. That place is a single price when the price equals one, or a pair when
        /// it lies between two.
        /// </summary>
        private void DoSubScribeReply(DataPushJob push_job, DataResponse rsp)
        {
            if (this._currentCodeExeList.Count == 0)
            {
                return;
            }
            // Pushes that do not touch the selected underlying are ignored.
            if (!(rsp as DataResponseV2).AsPushChanged().ContainsKey(this._selectSecurity))
            {
                return;
            }
            var tmpdata = new GenericSubscribePushData(rsp as DataResponseV2, _subScribeFields).find_data_by_security(this._selectSecurity);
            if (tmpdata == null || !tmpdata.ContainsKey(QuoteFields.latest))
            {
                return;
            }
            var lastpri = tmpdata[QuoteFields.latest].ValueAsDouble();
            if (this._lastPrice != lastpri)
            {
                string lastPriKey = string.Empty, CurrentPriKey = string.Empty;

                // Later matches overwrite earlier ones, and with one exercise price the loop does
                // not run, so both keys stay empty. Example with prices [2.5, 2.6, 2.7]: old 2.55
                // gives "2.5,2.6" and new 2.6 gives "2.6"; they differ, so rows are recoloured. A
                // price below 2.5 or above 2.7 gives an empty key.
                for (int i = 0; i < this._currentCodeExeList.Count - 1; i++)
                {
                    if (this._lastPrice == this._currentCodeExeList[i])
                    {
                        lastPriKey = this._currentCodeExeList[i].ToString();

                    }
                    else if (this._lastPrice == this._currentCodeExeList[i + 1])
                    {
                        lastPriKey = this._currentCodeExeList[i + 1].ToString();

                    }
                    else if (this._lastPrice > this._currentCodeExeList[i] && this._lastPrice < this._currentCodeExeList[i + 1])
                    {
                        lastPriKey = this._currentCodeExeList[i].ToString() + "," + this._currentCodeExeList[i + 1].ToString();

                    }

                    if (lastpri == this._currentCodeExeList[i])
                    {
                        CurrentPriKey = this._currentCodeExeList[i].ToString();
                    }
                    else if (lastpri == this._currentCodeExeList[i + 1])
                    {
                        CurrentPriKey = this._currentCodeExeList[i + 1].ToString();
                    }
                    else if (lastpri > this._currentCodeExeList[i] && lastpri < this._currentCodeExeList[i + 1])
                    {
                        CurrentPriKey = this._currentCodeExeList[i].ToString() + "," + this._currentCodeExeList[i + 1].ToString();
                    }

                }
                // Stored before the comparison result is used, so the next push is measured from
                // this price.
                this._lastPrice = lastpri;
                if (!CurrentPriKey.Equals(lastPriKey))
                {
                    this.SetBackgroundColor(lastpri, true);
                }
            }
        }
        /// <summary>
        /// Colours call rows Red2 when the latest price is above their exercise price, Green2 when
        /// below and Transparent when equal; put rows are the other way round. For example, at 2.55
        /// the 2.5 call is red, the 2.6 call green and the 2.6 put red.
        /// </summary>
        private void SetBackgroundColor(double lastPrice, bool refreshNow)
        {
            Dictionary<Security, string> callDic = new Dictionary<Security, string>();
            Dictionary<Security, string> putDic = new Dictionary<Security, string>();
            if (this._callExercisePriceDic.ContainsKey(this._selectSecurity))
            {
                foreach (var item in this._callExercisePriceDic[this._selectSecurity])
                {
                    callDic[item.Key] = lastPrice > item.Value ? BrushKeys.Red2 : lastPrice < item.Value ? BrushKeys.Green2 : BrushKeys.Transparent;
                }
                (this.gridCallOptions as IGridConf).SetBackgroundColor(callDic, refreshNow);
            }
            if (this._putExercisePriceDic.ContainsKey(this._selectSecurity))
            {
                foreach (var item in this._putExercisePriceDic[this._selectSecurity])
                {
                    putDic[item.Key] = lastPrice < item.Value ? BrushKeys.Red2 : lastPrice > item.Value ? BrushKeys.Green2 : BrushKeys.Transparent;
                }
                (this.gridPutOptions as IGridConf).SetBackgroundColor(putDic, refreshNow);
            }
        }

        /// <summary>
        /// 主题修改行背景色
        /// </summary>
        public void HandleThemeColorChanged()
        {
            // Repaints only when a price is known, and logs errors instead of throwing.
            try
            {
                if (this._lastPrice >= 0)
                {
                    this.SetBackgroundColor(this._lastPrice, true);
                }
            }
            catch (Exception err)
            {
                Logger.Error(err.Message);
            }
        }
        /// <summary>
        /// 切换语言
        /// </summary>
        /// <param name="managerType"></param>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            // The repaint runs on a thread-pool task, and the method returns true at once.
            Task.Run(() =>
            {
                if (this._lastPrice >= 0)
                {
                    try
                    {
                        this.SetBackgroundColor(this._lastPrice, true);
                    }
                    catch (Exception err)
                    {
                        Logger.Error(err.Message);
                    }
                }
            });
            return true;
        }
        /// <summary>
        /// 修改市场代码的交易时间
        /// </summary>
        /// <param name="market"></param>
        public async void MarketChanged(string market)
        {
            // Only two-character market codes are considered.
            if (market.Length != 2)
            {
                return;
            }
            bool isGo = false;
            foreach (var key in this._marketKindDic)
            {
                // A market matches when the code appears at index 1 of a Market's text, so a text
                // "xAB…" matches "AB".
                if (key.Value.ToString().IndexOf(market) == 1)
                {
                    isGo = true;
                    break;
                }
            }
            if (!isGo)
            {
                return;
            }
            var now = DateTime.Now;
            var subTime = now.Subtract(this._lastMarketChangedTime);
            // Less than one whole hour since the last accepted call means nothing is reloaded.
            if (subTime.Days * 24 + subTime.Hours < 1)
            {
                return;
            }
            this._lastMarketChangedTime = now;
            // Reloads the stock links, the new stock links and the option kinds in that order,
            // then refreshes the page from them.
            await StockLinkClass.instance.RequestStockLink();
            await NewStockLinkClass.Instance.RequestNewStockLink();
            await OptionKindClass.Getinstance().ReInitOptionKind();
            await this.RefreshPage();
        }
    }
}

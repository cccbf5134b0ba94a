/*
 * Shows expected-profit figures for an option or option strategy: a strip of labelled values above
 * an embedded profit chart. StartDataFeed loads the strategy legs and passes them to the chart. It
 * then requests quotes, merges each reply into _dataCache and combines the legs into one set of
 * values with OptionStrategySecurityHelper. Last, it subscribes to pushes of the latest price and
 * starts a 4-second timer that refreshes theory price, implied volatility, time value and inner
 * value. Push, timer and initial request all end in UpdateItem, which writes text into the bound
 * FuturePositionItem rows. How many rows show depends on the widget width and the shared expand
 * flag.
 */
namespace Weldalio.Widgets
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Collections.Concurrent;
    using System.Net.NetworkInformation;
    using System.Security.Cryptography;
    using System.Windows.Threading;
    using System.Buffers.Text;
    using System.Globalization;

    using Weldalio.Core;
    using Weldalio.Core.DataModel;
    using Weldalio.Core.Extension;
    using Weldalio.Core.Protocols;
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.Sdk.OptionStrategy;
    using Weldalio.UI;
    using Weldalio.UI.Controls;
    using Weldalio.Util;
    using Jalsavan.Sdk;
    using Weldalio.BusinessModule;
    using Weldalio.CompositeControl.OptionControl;
    using Weldalio.Interface;
    using Weldalio.Api.Quotes;

    public class OptionExpectProfitWidget : Widget, IOptionStrategySecuritiesSettable, ISecuritySettable
    {
        WeldalioIcon bottomIcon = new WeldalioIcon("GeometryGroup.BottomPanel") { Width = 12, Height = 12 };
        WeldalioIcon topIcon = new WeldalioIcon("GeometryGroup.TopPanel") { Width = 12, Height = 12 };
        Label lblMoreTag;
        private Grid _mainGrid = new Grid() { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch, Margin = new Thickness(0, 5, 0, 0) };
        private ItemsControl _itemsControl;
        private ObservableCollection<FuturePositionItem> _itemsCollection = new ObservableCollection<FuturePositionItem>();
        private const double DOCKPANELWIDTH = 125;
        /// <summary>
        /// Static, so every instance of this widget shares the expanded or collapsed state. The
        /// visibility handler copies it into the arrow icon each time a widget becomes visible.
        /// </summary>
        private static bool _isShowAll = false;

        private OptionStrategy _optionStrategy = OptionStrategyManage.Instance.NoneStrategy;
        private List<OptionStrategySelectModel> _selectModels = new List<OptionStrategySelectModel>();
        private Widget profitChart;
        /// <summary>
        /// Only the latest price is subscribed for pushes. The other fields come from the one-off
        /// request in StartDataFeed or from the timer refresh.
        /// </summary>
        private List<QuoteField> _subFields = new List<QuoteField>() { QuoteFields.latest };
        private List<QuoteField> _requestFields = new List<QuoteField>() { QuoteFields.option_exercise_day, QuoteFields.option_exercise_price, QuoteFields.latest, QuoteFields.time_value, QuoteFields.inner_value };
        /// <summary>
        /// Theory price and implied volatility are fetched through RequestOptionArg in
        /// HandleOptionArgData, not through the realtime request.
        /// </summary>
        private List<QuoteField> _optionCalFields = new List<QuoteField>() { QuoteFields.theory_price, QuoteFields.implied_volatility };
        private List<QuoteField> _commonCalFields = new List<QuoteField> { QuoteFields.time_value, QuoteFields.inner_value };
        private List<DataPushJob> _pushobs = new List<DataPushJob>();
        private Weldalio.Core.Security _security;
        /// <summary>
        /// Raised on each StartDataFeed that has a security. When an awaited strategy lookup
        /// finishes after a newer call has started, its version no longer matches, and the stale
        /// result is dropped.
        /// </summary>
        private int _fetchVersion;
        /// <summary>
        /// Latest known field values for each leg security, merged from requests and pushes. A push
        /// carries only the latest price, so the push handler combines it with earlier cached
        /// values.
        /// </summary>
        private Dictionary<Weldalio.Core.Security, Dictionary<Field, object>> _dataCache = new Dictionary<Weldalio.Core.Security, Dictionary<Field, object>>();
        System.Timers.Timer _timer = new System.Timers.Timer();
        public override bool isLogicSealMember { get { return true; } set { } }

        public ObservableCollection<FuturePositionItem> ItemsCollection { get => _itemsCollection; set => _itemsCollection = value; }

        public OptionStrategy CurOptionStrategy
        {
            get
            {
                return _optionStrategy;
            }
            set
            {
                _optionStrategy = value;

            }
        }

        private double dockPanelHeight = 20;
        List<Security> _securities = new List<Security>();

        /// <summary>
        /// Setting this also rebuilds _securities from each model's OptionSecurity. Every request
        /// and subscription uses that list, so the two must be assigned together through this
        /// setter.
        /// </summary>
        public List<OptionStrategySelectModel> SelectModelList
        {
            get
            {
                return _selectModels;
            }
            set
            {
                _selectModels = value;
                _securities = value.Select(item => item.OptionSecurity).ToList();
            }
        }

        /// <summary>
        /// Bound as the height of every item panel in the template built by GetItems, with this
        /// widget as the binding source.
        /// </summary>
        public double DockPanelHeight
        {
            get { return dockPanelHeight; }
            set { dockPanelHeight = value; }
        }

        /// <summary>
        /// Resizes and restarts the feed only while visible. A hidden widget just stores the
        /// security, and the feed starts later, when StartDataFeed is called again.
        /// </summary>
        public Weldalio.Core.Security security
        {
            get { return _security; }
            set
            {
                _security = value;
                if (!this.IsVisible)
                    return;
                ChangeSize(this.ActualWidth, this.ActualHeight, true);
                StartDataFeed();
            }
        }

        /// <summary>
        /// When a security is set and it is a strategy market or the strategy has one leg, the leg
        /// models are reloaded before the chart pack receives the strategy. The quote steps run
        /// only when visible and at least one model exists.
        /// </summary>
        public override async void StartDataFeed()
        {
            var chartpack = (profitChart as IChartPackGettable)?.GetChartPack<OptionProfitChartPack>();
            if (chartpack != null)
            {
                if (_security != null)
                {
                    int version = ++_fetchVersion;
                    if (_security.Market == Markets.OptionStrategy || CurOptionStrategy?.LegCount == 1)
                    {
                        var models = await OptionCommon.GetOptionStrategyModelsAsync(_security, CurOptionStrategy);
                        // A newer StartDataFeed began while this one awaited. That call owns
                        // SelectModelList now, so this one exits.
                        if (version != _fetchVersion)
                        {
                            return;
                        }
                        SelectModelList = models;
                        // On the tab with this header text, a single-leg strategy with one model
                        // is shown from the selling side by flipping IsBuy to false.
                        if (this.Parent is TabItem tabItem)
                            if (tabItem.Header.Equals("卖出收益图"))
                                if (CurOptionStrategy?.LegCount == 1 && SelectModelList.Count == 1)
                                    SelectModelList[0].IsBuy = false;
                    }
                }
                (chartpack as OptionProfitChartPack).ChangeOptionStrategy(CurOptionStrategy, SelectModelList);
            }

            if (!this.IsVisible || SelectModelList == null || SelectModelList.Count == 0)
                return;
            // Stops the old timer and subscriptions and clears the cache, so values from a
            // previous security cannot mix with the new request.
            StopDataFeed();
            var responses = await DataCenterWrap.RequestRealtimeV2(_securities, _requestFields);
            Dictionary<Field, string> reply = new Dictionary<Field, string>();
            var replyData = new RealtimeReplyData(responses, _requestFields);
            responses.Reset();

            string raiseFallBrushKey = BrushKeys.DataUnchanged;
            Dictionary<Field, object> valueDic = new Dictionary<Field, object>();
            List<string> operates = _optionStrategy.GetOperates();
            // The reply is cached first, so the later option-argument pass and pushes can combine
            // it with their own fields.
            UpdateSecurityDataCache(replyData.data);
            OptionStrategySecurityHelper.CaculateListGroupSecurityData(SelectModelList, operates, _requestFields, replyData.data, ref valueDic);
            HandleRealTimeData(valueDic, reply, false, out raiseFallBrushKey);
            // Adds theory price and implied volatility to the same reply dictionary, so one
            // UpdateItem call writes all fields.
            await HandleOptionArgData(reply);
            UpdateItem(reply, raiseFallBrushKey);
            if (reply.ContainsKey(QuoteFields.option_exercise_day))
            {
                DateTime dt;
                if (DateTime.TryParseExact(reply[QuoteFields.option_exercise_day], "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
                {
                    // Whole days from today to the exercise date, such as 30 for a date 30 days
                    // ahead. The parse needs an exact yyyyMMdd string; anything else shows "--".
                    var days = dt.Subtract(DateTime.Today).Days;
                    UpdateOtherItem("剩余时间", days.ToString());
                }
                else
                {
                    UpdateOtherItem("剩余时间", "--");
                }
            }          
            // Not awaited, so StartDataFeed returns while the subscription request is still in
            // flight.
            SubscribQuotation();

        }

        public OptionExpectProfitWidget()
        {
            this.InitView();
            InitData();
            _timer.Elapsed += Timer_Elapsed;
            // Only the interval is set here. The timer starts in SubscribQuotation and stops in
            // StopDataFeed.
            _timer.Interval = 4000;
        }
        private void InitView()
        {
            this._itemsControl = GetItems(ItemsCollection);
            this.lblMoreTag = new Label
            {
                Content = _isShowAll ? topIcon : bottomIcon,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Width = 12,
                Height = 12
            };
            lblMoreTag.MouseDown += LblMore_MouseDown;
            var itemGrid = new Grid() { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch };
            // A star row for the items and a fixed 14-pixel row for the expand arrow below them.
            itemGrid.AddRows(new GridLength(1, GridUnitType.Star), new GridLength(14, GridUnitType.Pixel));
            itemGrid.AddChild(_itemsControl, 0, 0);
            itemGrid.AddChild(lblMoreTag, 0, 1);
            _mainGrid.AddRows(GridLength.Auto, new GridLength(1, GridUnitType.Star));

            // The profit chart is a separate DataAnalysis widget limited to the Profit analysis
            // type. StartDataFeed reaches its OptionProfitChartPack through IChartPackGettable.
            profitChart = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis);
            profitChart.MinHeight = 155;
            (profitChart as IDataAnalysisConfigurable).DataAnalysisTypes = new[] { Weldalio.Interface.DataAnalysis.Profit };

            _mainGrid.AddChild(itemGrid, 0, 0);
            _mainGrid.AddChild(profitChart, 0, 1);
            this.Child = _mainGrid;
            this.SizeChanged += OnSizeChanged;
            this.IsVisibleChanged += OptionExpectProfitWidget_IsVisibleChanged;
        }

        /// <summary>
        /// Builds a wrap-panel ItemsControl. Each item is a DockPanel with its label text docked
        /// left and its number docked right. Width, visibility, text, number, colour key and font
        /// size are bound to the FuturePositionItem, while the height is bound to this widget.
        /// </summary>
        private ItemsControl GetItems(ObservableCollection<FuturePositionItem> itemsCollection)
        {
            var items = new ItemsControl();
            items.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C2);
            items.ItemsSource = itemsCollection;
            var template = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            items.ItemsPanel = template;

            var dataTemplate = new DataTemplate();
            var panelFactory = new FrameworkElementFactory(typeof(DockPanel));
            panelFactory.SetBinding(DockPanel.WidthProperty, new Binding("DockPanelWidth"));
            panelFactory.SetBinding(DockPanel.VisibilityProperty, new Binding("ItemVis"));
            panelFactory.SetBinding(DockPanel.HeightProperty, new Binding("DockPanelHeight") { Source = this });
            panelFactory.SetValue(DockPanel.LastChildFillProperty, false);
            var textFactory = new FrameworkElementFactory(typeof(TextBlock));
            textFactory.SetValue(DockPanel.DockProperty, System.Windows.Controls.Dock.Left);
            textFactory.SetValue(DockPanel.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Stretch);
            textFactory.SetValue(DockPanel.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
            textFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            textFactory.SetValue(TextBlock.PaddingProperty, new Thickness(3));
            textFactory.SetValue(TextBlock.MarginProperty, new Thickness(3, 0, 0, 0));
            textFactory.SetBinding(TextBlock.TextProperty, new Binding("Text"));
            textFactory.SetBinding(DockPanel.VisibilityProperty, new Binding("TextVis"));
            textFactory.SetResourceReference(TextBlock.FontSizeProperty, "FontSize.Smaller");
            var numberFactory = new FrameworkElementFactory(typeof(TextBlock));
            numberFactory.SetValue(DockPanel.DockProperty, System.Windows.Controls.Dock.Right);
            numberFactory.SetValue(DockPanel.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Stretch);
            numberFactory.SetValue(DockPanel.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
            numberFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            numberFactory.SetValue(TextBlock.PaddingProperty, new Thickness(3));
            numberFactory.SetValue(TextBlock.MarginProperty, new Thickness(0, 0, 8, 0));
            numberFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            numberFactory.SetValue(TextBlock.ToolTipProperty, new Binding("Number"));
            numberFactory.SetBinding(TextBlock.TextProperty, new Binding("Number"));
            // The number's colour is set through a resource key held by the item, not a brush, so
            // UpdateItem assigns BrushKeys values.
            numberFactory.SetBinding(TextBlockForegroundHelper.SourceResourceKeyProperty, new Binding("NumberForeground"));
            numberFactory.SetBinding(TextBlock.FontSizeProperty, new Binding("NumberFontSize"));
            panelFactory.AppendChild(textFactory);
            panelFactory.AppendChild(numberFactory);
            dataTemplate.VisualTree = panelFactory;
            items.ItemTemplate = dataTemplate;
            items.SetBackgroundKey(BrushKeys.F1);
            return items;
        }

        /// <summary>
        /// The order matters: the collapsed view shows the first N items by position, so items
        /// earlier in the list stay visible at smaller widths.
        /// </summary>
        void InitData()
        {
            ItemsCollection.Add(new FuturePositionItem(QuoteFields.latest, isNeedColor: true));
            ItemsCollection.Add(new FuturePositionItem(QuoteFields.implied_volatility, isNeedColor: true));    //隐含波动率
            ItemsCollection.Add(new FuturePositionItem(QuoteFields.option_exercise_price, isNeedColor: true));    //行权价
            ItemsCollection.Add(new FuturePositionItem(QuoteFields.option_exercise_day, isNeedColor: true));    //行权日
            ItemsCollection.Add(new FuturePositionItem(QuoteFields.theory_price, isNeedColor: true));    //理论价
            // This item has no Field, so UpdateItem skips it. UpdateOtherItem finds it by matching
            // its localized text.
            ItemsCollection.Add(new FuturePositionItem() { Text = Theme.Languages.GetCurrentLanguageText("剩余时间", false) });      //剩余时间
            ItemsCollection.Add(new FuturePositionItem(QuoteFields.inner_value, isNeedColor: true));    //内在价值
            ItemsCollection.Add(new FuturePositionItem(QuoteFields.time_value, isNeedColor: true));     //时间价值               
        }

        /// <summary>
        /// Flips the shared expand flag and swaps the arrow icon, then reapplies visibility using
        /// the current width.
        /// </summary>
        private void LblMore_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_isShowAll)
            {
                lblMoreTag.Content = bottomIcon;
                _isShowAll = false;
            }
            else
            {
                lblMoreTag.Content = topIcon;
                _isShowAll = true;
            }
            SetItemsVisible();
        }

        private void OptionExpectProfitWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsVisible)
                return;

            this.lblMoreTag.Content = _isShowAll ? topIcon : bottomIcon;
            SetItemsVisible();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ChangeSize((sender as OptionExpectProfitWidget).ActualWidth, (sender as OptionExpectProfitWidget).ActualHeight);
        }

        /// <summary>
        /// Divides the width minus 2 into 125-pixel slots, then stretches the slots evenly. For
        /// width 500: 498 / 125 gives 3 slots, and each is 498 / 3 = 166 pixels wide. Zero width or
        /// height, as before layout, is ignored.
        /// </summary>
        private void ChangeSize(double width, double height, bool needCollapsedCount = true)
        {
            if (width == 0 || height == 0)
                return;
            double leftWidth = width - 2;
            int visibleNumber = (int)(leftWidth / DOCKPANELWIDTH);
            // Below 127 pixels, visibleNumber is 0. Math.Max keeps the divisor at 1, so the panels
            // get the full width but none is shown in collapsed mode.
            int dockPanelWidth = (int)(leftWidth / Math.Max(visibleNumber, 1));
            foreach (var item in ItemsCollection)
            {
                item.SetDockPanelWidth(dockPanelWidth);
            }
            if (_isShowAll)
            {
                SetVisibleFuturePositionItems(ItemsCollection.Count);
            }
            else
            {
                SetVisibleFuturePositionItems(visibleNumber);
            }
        }

        private void SetItemsVisible()
        {
            if (_isShowAll)
            {
                SetVisibleFuturePositionItems(ItemsCollection.Count);

            }
            else
            {
                int visibleNumber = (int)((this.ActualWidth - 2) / DOCKPANELWIDTH);
                SetVisibleFuturePositionItems(visibleNumber);
            }
        }

        /// <summary>
        /// Shows the first count items and collapses the rest. When more than one leg model exists,
        /// fields listed in NotSupportFields are collapsed and do not use up a slot, so the next
        /// supported item takes their place.
        /// </summary>
        private void SetVisibleFuturePositionItems(int count)
        {
            int index = 0;
            foreach (var item in ItemsCollection)
            {
                if (index < count)
                {
                    if (SelectModelList.Count > 1 && OptionStrategySecurityHelper.NotSupportFields.Contains(item.Field))
                    {
                        item.ItemVis = Visibility.Collapsed;
                        // Skips index++ on purpose, so a hidden unsupported field does not count
                        // toward the visible count.
                        continue;
                    }
                    else
                        item.ItemVis = Visibility.Visible;
                }
                else
                {
                    item.ItemVis = Visibility.Collapsed;
                }
                index++;
            }
        }

        /// <summary>
        /// Ignores market codes that are not exactly two characters long. The feed restarts only if
        /// the code appears starting at the second character of some leg's market text.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length != 2)
                return;
            foreach (var sec in _securities)
            {
                if (sec.Market.ToString().IndexOf(market) == 1)
                {
                    this.StartDataFeed();
                    return;
                }
            }
        }

        /// <summary>
        /// Replaces any earlier subscriptions with one for the current leg list. The refresh timer
        /// starts even when the widget is hidden and no subscription is made.
        /// </summary>
        private async Task SubscribQuotation()
        {
            _pushobs?.Stop();
            _pushobs.Clear();
            if (this.IsVisible)
            {
                var pushobs = await DataCenterWrap.SubscribeRealtimeV2(_securities, _subFields);
                foreach (var item in pushobs)
                    item.Pushed += QuotationPushed;
                this._pushobs.AddRange(pushobs);
            }
            _timer.Start();
        }

        private async void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The Timers.Timer fires on a pool thread, so the handler re-runs itself on the
            // dispatcher, where the awaits below also resume.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.InvokeAsync(() => Timer_Elapsed(sender, e));
                return;
            }
            Dictionary<Field, string> replyInfo = new Dictionary<Field, string>();//推送数据
            // Snapshot of the leg list before the awaits, used to notice whether a new selection
            // replaced it meanwhile.
            List<Security> tempList = new List<Security>(_securities);
            await HandleOptionArgData(replyInfo);
            var calResponse = await DataCenterWrap.RequestRealtimeV2(_securities, _commonCalFields);
            // Checked once after the network round trip. The rest runs on the UI thread without
            // an await, so the list cannot change before the update below.
            if (!_securities.SequenceEqual(tempList))
                return;
            var replyData = new RealtimeReplyData(calResponse, _commonCalFields);
            calResponse.Reset();
            // When the request returns nothing, this tick skips the update, so even the freshly
            // fetched theory price and volatility are not shown until a later tick.
            if (replyData.data.Count == 0)
                return;
            string raiseFallBrushKey = BrushKeys.DataUnchanged;
            Dictionary<Field, object> data = new Dictionary<Field, object>();
            List<string> operates = _optionStrategy.GetOperates();
            UpdateSecurityDataCache(replyData.data);
            OptionStrategySecurityHelper.CaculateListGroupSecurityData(SelectModelList, operates, _commonCalFields, replyData.data, ref data);
            HandleRealTimeData(data, replyInfo, false, out raiseFallBrushKey);
            UpdateItem(replyInfo, raiseFallBrushKey);
        }

        /// <summary>
        /// Handles a latest-price push. It returns early when no pushed security is one of this
        /// widget's legs. Otherwise it merges the pushed values into the cache, recombines the legs
        /// from the whole cache and updates the items on the dispatcher.
        /// </summary>
        private void QuotationPushed(DataPushJob push_job, DataResponse rsp_v2)
        {
            if ((rsp_v2 as DataResponseV2).AsPushChanged().Where(sec => _securities.Contains(sec.Key)).Count() == 0)
                return;
            var pushData = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _subFields);
            Dictionary<Field, string> replyInfo = new Dictionary<Field, string>();//仅推送数据
            string raiseFallBrushKey = BrushKeys.DataUnchanged;
            Dictionary<Field, object> data = new Dictionary<Field, object>();
            List<string> operates = _optionStrategy.GetOperates();
            foreach (Dictionary<Field, object> dict in pushData.data)
            {
                // Each pushed row carries its security under full_code, which is the cache key.
                Security sec = (Security)dict[QuoteFields.full_code];
                UpdateSecurityDataCache(sec, dict);
            }
            OptionStrategySecurityHelper.CaculateListGroupSecurityData(SelectModelList, operates, _subFields, _dataCache, ref data);
            HandleRealTimeData(data, replyInfo, true, out raiseFallBrushKey);
            Dispatcher.InvokeAsync(() =>
            {
                UpdateItem(replyInfo, raiseFallBrushKey, true);
            });
        }

        /// <summary>
        /// Copies the combined values into display strings. Exercise day, exercise price, time
        /// value and inner value are copied as text. The latest price is formatted with two
        /// decimals and its rise or fall colour key is worked out. For a push whose latest value
        /// marks no change, it returns before that step, leaving the colour key as DataUnchanged
        /// and the latest price out of the reply.
        /// </summary>
        private void HandleRealTimeData(Dictionary<Field, object> data, Dictionary<Field, string> replyinfo, bool ispush, out string raiseFallBrushKey)
        {
            raiseFallBrushKey = BrushKeys.DataUnchanged;
            if (data.ContainsKey(QuoteFields.option_exercise_day))
            {
                replyinfo[QuoteFields.option_exercise_day] = data[QuoteFields.option_exercise_day].ValueAsString();
            }
            if (data.ContainsKey(QuoteFields.option_exercise_price))
            {
                // A combined strategy can yield no single exercise price. In that case, the text
                // is built from the leg models instead.
                if (data[QuoteFields.option_exercise_price] == null || double.IsNaN(data[QuoteFields.option_exercise_price].ValueAsDouble()))
                    replyinfo[QuoteFields.option_exercise_price] = OptionStrategySecurityHelper.GetOptionGroupSecurityExercisePrice(SelectModelList);
                else
                    replyinfo[QuoteFields.option_exercise_price] = data[QuoteFields.option_exercise_price].ValueAsString();
            }
            if (data.ContainsKey(QuoteFields.time_value))
            {
                replyinfo[QuoteFields.time_value] = data[QuoteFields.time_value].ValueAsString();
            }
            if (data.ContainsKey(QuoteFields.inner_value))
            {
                replyinfo[QuoteFields.inner_value] = data[QuoteFields.inner_value].ValueAsString();
            }
            if (data.ContainsKey(QuoteFields.latest))
            {
                if (ispush && data[QuoteFields.latest].ValueAsDouble().IsPushNoUpdate())
                    return;
                var optionSec = _securities.FirstOrDefault();
                // With several legs, the colour and format rules come from the strategy's group
                // security. With one leg, they come from that leg.
                if (_securities.Count > 1)
                    optionSec = OptionStrategySecurityHelper.GetOptionGroupSecurity(_securities, _optionStrategy);
                if (optionSec != null)
                {
                    raiseFallBrushKey = FieldColorKeyCoverter.Convert(optionSec, QuoteFields.latest, data, InstField.Constraint.Data);
                    replyinfo[QuoteFields.latest] = FieldTextConverter.Convert(optionSec, QuoteFields.latest, data, FieldValueFormat.decimal2);
                }
            }
        }

        /// <summary>
        /// Requests theory price and implied volatility one security at a time, awaiting each in
        /// turn, and caches each reply. It then combines all legs and writes both values as text
        /// formatted against the first leg.
        /// </summary>
        private async Task HandleOptionArgData(Dictionary<Field, string> replyinfo)
        {
            foreach (Security security in _securities)
            {
                var responses = await DataCenterWrap.RequestOptionArg(new List<Security>() { security }, _optionCalFields);
                var replyData = new SensitiveParameterReplyData(responses, new List<Security>() { security }, _optionCalFields);
                UpdateSecurityDataCache(replyData.data);
            }
            Dictionary<Field, object> valueDic = new Dictionary<Field, object>();
            List<string> operates = _optionStrategy.GetOperates();
            OptionStrategySecurityHelper.CaculateListGroupSecurityData(SelectModelList, operates, _optionCalFields, _dataCache, ref valueDic);
            string theoryText = FieldTextConverter.Convert(_securities.FirstOrDefault(), QuoteFields.theory_price, valueDic, FieldValueFormat.decimal2);
            // Volatility is shown as a percentage with two decimals, unlike theory price's plain
            // two decimals.
            string voltText = FieldTextConverter.Convert(_securities.FirstOrDefault(), QuoteFields.implied_volatility, valueDic, FieldValueFormat.percent2);
            replyinfo[QuoteFields.theory_price] = theoryText;
            replyinfo[QuoteFields.implied_volatility] = voltText;
        }

        /// <summary>
        /// Updates only items whose Field appears in the reply, so fields missing from a push keep
        /// their last text.
        /// </summary>
        private void UpdateItem(Dictionary<Field, string> data, string brush, bool isPush = false)
        {
            foreach (var item in ItemsCollection)
            {
                if (item.Field != null && data.ContainsKey(item.Field))
                {
                    // Time and inner value are reformatted with the current security's decimal
                    // count, or two decimals when there is none. For example, "1.5" becomes
                    // "1.50". Text that does not parse shows "--".
                    if (item.Field.FieldID == QuoteFields.time_value.FieldID || item.Field.FieldID == QuoteFields.inner_value.FieldID)
                    {
                        decimal dAge;
                        if (decimal.TryParse(data[item.Field], out dAge))
                        {
                            if (security == null)
                            {
                                item.Number = dAge.ToString("F2");
                            }
                            else
                                item.Number = dAge.ToString("F" + security.GetCodeDecimal());
                        }
                        else
                        {
                            item.Number = "--";
                        }
                    }
                    else
                        item.Number = String.IsNullOrWhiteSpace(data[item.Field]) ? "--" : data[item.Field];
                    // Text of seven or more characters switches to the smallest font size so it
                    // fits the 125-pixel slot.
                    item.NumberFontSize = Theme.Doubles[item.Number.Length >= 7 ? "FontSize.Smallest" : "FontSize.Smaller"];
                    // Only price and change fields take the rise or fall colour key. Every other
                    // value uses the neutral data colour.
                    if (item.Field.Equals(QuoteFields.latest) || item.Field.Equals(QuoteFields.rise_percentage) || item.Field.Equals(QuoteFields.futures_rise_percentage) || item.Field.Equals(QuoteFields.rise_percentage_byOpen))
                        item.NumberForeground = brush;
                    else
                        item.NumberForeground = BrushKeys.DataFieldValue;
                }
            }
        }

        /// <summary>
        /// Sets the number on an item found by its localized label. For the remaining-time item,
        /// the day suffix is added to the text, so "30" becomes "30天".
        /// </summary>
        private void UpdateOtherItem(string itemName, string text)
        {
            string itemText = Theme.Languages.GetCurrentLanguageText(itemName, false);
            foreach (var item in ItemsCollection)
            {
                if (item.Text == itemText)
                {
                    if(itemName =="剩余时间")
                    {
                        item.Number = text + "天";
                    }
                    else
                    {
                        item.Number = text;
                    }
                    item.NumberFontSize = Theme.Doubles[item.Number.Length >= 7 ? "FontSize.Smallest" : "FontSize.Smaller"];
                    return;
                }
            }
        }

        protected void UpdateSecurityDataCache(Dictionary<Security, Dictionary<Field, Object>> data)
        {
            foreach (KeyValuePair<Security, Dictionary<Field, Object>> secPair in data)
            {
                Security security = secPair.Key;
                Dictionary<Field, Object> dataDic = secPair.Value;
                UpdateSecurityDataCache(security, dataDic);
            }
        }

        /// <summary>
        /// On first sight of a security, the given dictionary instance itself is stored. After
        /// that, new fields are written into the stored one, and existing keys are overwritten by
        /// the newer value.
        /// </summary>
        protected void UpdateSecurityDataCache(Security security, Dictionary<Field, Object> dataDic)
        {
            Dictionary<Field, Object> private_dataDic;
            if (_dataCache.TryGetValue(security, out private_dataDic))
            {
                foreach (var fieldPair in dataDic)
                    private_dataDic[fieldPair.Key] = fieldPair.Value;
            }
            else
            {
                _dataCache[security] = dataDic;
            }
        }

        public override void StopDataFeed()
        {
            _timer.Stop();
            _pushobs?.Stop();
            _pushobs.Clear();
            // Clearing the cache means the next combination uses only data fetched after the
            // restart.
            _dataCache.Clear();
        }

        /// <summary>
        /// Stores the strategy, but on tabs whose header matches either OptionCommon constant, the
        /// first basic strategy is used instead. Nothing is reloaded here; the new strategy takes
        /// effect on the next StartDataFeed.
        /// </summary>
        public void ChangeOptionStrategy(OptionStrategy strategy)
        {
            CurOptionStrategy = strategy;
            if (this.Parent is TabItem tabItem)
                if (tabItem.Header.Equals(OptionCommon.MRSY) || tabItem.Header.Equals(OptionCommon.MCSY))
                    CurOptionStrategy = OptionStrategyManage.Instance.ListBasicStrategies.First();
        }

        public void ChangeSelectedModelList(List<OptionStrategySelectModel> selectModelList)
        {
            SelectModelList = selectModelList;
        }

        /// <summary>
        /// Reruns the whole feed, reloading the leg models and the chart from the current strategy
        /// and security.
        /// </summary>
        public void CancleOrChangeSelectedMoedl()
        {
            StartDataFeed();
        }
    }
}

/*
 * Shows two lists side by side for the current Security: the left from MRIteams with bid prices
 * and counts, the right from MCIteams with ask ones. Becoming visible or getting a valid Security
 * fetches prev_close until it succeeds. It then runs Init, whose one-shot realtime request fills
 * four price and count string lists under _listsLock. The reply is split by HkManger into two
 * dictionaries, and each goes with this widget to HkSeatsHelper. Each MRIteams or MCIteams
 * assignment builds view models on a pool thread from a snapshot of those lists and PrevClose,
 * then sets ItemsSource on the dispatcher unless a newer assignment came in. A realtime
 * subscription refreshes the lists at most once a second and rebuilds a side only after that
 * side's previous result has reached the screen.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    /// <summary>
    /// MRIteams and MCIteams may be assigned from any thread, because their setters move the
    /// ItemsSource update onto the widget's Dispatcher.
    /// </summary>
    public class HKSeatsWidget : Widget, ISecuritySettable, ISetHKIteams
    {
        public override bool isLogicSealMember { get => true; set { } }

        public Grid rootPanel = new();
        public DockPanel LeftDock = new() { LastChildFill = false };
        public DockPanel RightDock = new() { LastChildFill = false };
        /// <summary>
        /// Year 1 marks that no push has been accepted yet, so Push_jobs_Pushed skips its timing
        /// check until this is overwritten.
        /// </summary>
        private DateTime last_push_time = new(1, 1, 1);
        private Security _security = Security.BadSecurity;
        public ListBox LeftBox = new HKSeatsListBox();

        public ListBox RightBox = new HKSeatsListBox();

        /// <summary>
        /// These hold the latest assigned lists, and the getters return them at once even while the
        /// matching view models are still being built.
        /// </summary>
        private IImmutableList<HKSeatsItem> _hkMCIteams = ImmutableList.Create<HKSeatsItem>();
        private IImmutableList<HKSeatsItem> _hkMRIteams = ImmutableList.Create<HKSeatsItem>();
        /// <summary>
        /// Index i of each of these four lists is level i+1; GotListByDic keeps this order, so
        /// BuyPriceList[0] comes from bid_price_1 and BuyPriceList[9] from bid_price_10.
        /// </summary>
        private readonly List<QuoteField> req_BuyPrices = new() {
            QuoteFields.bid_price_1,
            QuoteFields.bid_price_2,
            QuoteFields.bid_price_3,
            QuoteFields.bid_price_4,
            QuoteFields.bid_price_5,
            QuoteFields.bid_price_6,
            QuoteFields.bid_price_7,
            QuoteFields.bid_price_8,
            QuoteFields.bid_price_9,
            QuoteFields.bid_price_10
        };
        private readonly List<QuoteField> req_BuyCounts = new() {
            QuoteFields.bid_count_1,
            QuoteFields.bid_count_2,
            QuoteFields.bid_count_3,
            QuoteFields.bid_count_4,
            QuoteFields.bid_count_5,
            QuoteFields.bid_count_6,
            QuoteFields.bid_count_7,
            QuoteFields.bid_count_8,
            QuoteFields.bid_count_9,
            QuoteFields.bid_count_10
        };
        private readonly List<QuoteField> req_SellCounts = new() {
            QuoteFields.ask_count_1,
            QuoteFields.ask_count_2,
            QuoteFields.ask_count_3,
            QuoteFields.ask_count_4,
            QuoteFields.ask_count_5,
            QuoteFields.ask_count_6,
            QuoteFields.ask_count_7,
            QuoteFields.ask_count_8,
            QuoteFields.ask_count_9,
            QuoteFields.ask_count_10
        };
        private readonly List<QuoteField> req_SellPrices = new() {
            QuoteFields.ask_price_1,
            QuoteFields.ask_price_2,
            QuoteFields.ask_price_3,
            QuoteFields.ask_price_4,
            QuoteFields.ask_price_5,
            QuoteFields.ask_price_6,
            QuoteFields.ask_price_7,
            QuoteFields.ask_price_8,
            QuoteFields.ask_price_9,
            QuoteFields.ask_price_10
        };
        /// <summary>
        /// Empty until GotPrevClose succeeds and cleared by the Security setter; each setter reads
        /// it when creating its HKSeatsPresenter, so an assignment made before the reply arrives
        /// passes an empty string.
        /// </summary>
        private string PrevClose = string.Empty;
        private List<string> BuyPriceList = new();
        private List<string> BuyCountList = new();
        private List<string> SellPriceList = new();
        private List<string> SellCountList = new();
        /// <summary>
        /// Guards the four string lists, which the push handler and RequestHeatsData rewrite while
        /// the MRIteams and MCIteams tasks copy them on pool threads.
        /// </summary>
        private readonly object _listsLock = new();
        /// <summary>
        /// Set on the dispatcher once a side's view models are shown after the one-shot request,
        /// and cleared by the push handler when it rebuilds that side; a push that finds it false
        /// leaves that side unchanged.
        /// </summary>
        private bool IsMrPushed;
        private bool IsMcPushed;
        /// <summary>
        /// Becomes true after the first RequestHeatsData reply for the current Security and is not
        /// cleared anywhere in this class, so the push flags can be armed only after that.
        /// </summary>
        private bool IsRequested;
        /// <summary>
        /// Incremented on each MRIteams or MCIteams assignment; a task compares its captured value
        /// with the current one to drop results that a later assignment has superseded.
        /// </summary>
        private long _hkMRSequence;
        private long _hkMCSequence;
        public HKSeatsWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            this.Child = CreateDefaultLayout();
            WidgetKey = WidgetKeys.HkSeats;
            IsVisibleChanged += SeatWidgetVisualChangedEvent;
            // Two equal star columns split the width evenly, with LeftBox in column 0 and RightBox
            // in column 1.
            GridExtension.AddColumns(rootPanel, new GridLength(50, GridUnitType.Star)
                                              , new GridLength(50, GridUnitType.Star));
            rootPanel.Children.Add(LeftDock);
            rootPanel.Children.Add(RightDock);
            Grid.SetColumn(LeftDock, 0);
            Grid.SetColumn(RightDock, 1);
            RightDock.Children.Add(RightBox);
            LeftDock.Children.Add(LeftBox);
            // With horizontal scrolling disabled, rows are measured to the column width, and
            // CanContentScroll false scrolls by pixels rather than by whole items.
            ScrollViewer.SetHorizontalScrollBarVisibility(RightBox, ScrollBarVisibility.Disabled);
            ScrollViewer.SetHorizontalScrollBarVisibility(LeftBox, ScrollBarVisibility.Disabled);
            ScrollViewer.SetCanContentScroll(LeftBox, false);
            ScrollViewer.SetCanContentScroll(RightBox, false);
        }
        /// <summary>
        /// Only do_subscriptionAsync assigns this; StopDataFeed closes it but keeps the reference.
        /// </summary>
        private IPushWrapper<IRealtimeSubScribeData>? pushWrapper { get; set; }
        /// <summary>
        /// Read from the shared context on each access, and callers dereference it with the
        /// null-forgiving operator, so they need a context that has a DataAccessor.
        /// </summary>
        private static IDataAccessor? DataAccessor => WeldalioContextHelper.WeldalioContext?.DataAccessor;

        private void do_subscriptionAsync()
        {
            // Closing first keeps at most one subscription feeding Push_jobs_Pushed; while hidden,
            // the old one is closed and nothing replaces it.
            pushWrapper?.Close();

            if (IsVisible is true)
            {
                // Subscribes for _security with the static req_hk_xw_fields, which unlike the
                // one-shot request leave out m_nflag.
                IRealtimeQuoteParameters req = DataAccessor!.ParameterFactory.Realtime.Create(_security, req_hk_xw_fields);
                pushWrapper = DataAccessor.SubscribeRealtime(req);
                pushWrapper.ParseDataPushed += Push_jobs_Pushed;
            }
        }



        private void Push_jobs_Pushed(IPushWrapper<IRealtimeSubScribeData> pushWrapper, IRealtimeSubScribeData subScribeData)
        {

            // 10,000,000 ticks is one second: pushes 0.4 s apart give s = 4,000,000, which divides
            // to 0, so the push is dropped, while 1.2 s divides to 1 and is kept. Dropped pushes
            // are not replayed.
            if (last_push_time.Year != 1)
            {
                long s = (DateTime.Now.Ticks - last_push_time.Ticks);

                if (((s / 10000000) < 1))
                {
                    return;
                }
            }
            // The time is stamped before the data checks, so a push that is then rejected for
            // lacking this Security or HKMR1 still starts a new one-second window.
            last_push_time = DateTime.Now;

            // Only the entry for the current Security is used, so pushes still keyed to a previous
            // Security are ignored.
            if (subScribeData.Data.TryGetValue(Security, out var datas) is false)
            {
                return;
            }
            if (datas.ContainsKey(QuoteFields.HKMR1) is false)
            {
                return;
            }
            //主动更新数据
            GotListColllectionByDic(datas);

            // The lists are refreshed just above, before any rebuild, so an MRIteams or MCIteams
            // assignment that follows copies this push's levels.
            Dictionary<QuoteField, object?> SeatsData = GetSeatsData(datas);

            // IsMrPushed is a one-shot pass: clearing it here makes later pushes skip the buy side
            // until the MRIteams setter has shown a result and set it again.
            if (IsMrPushed)
            {
                IsMrPushed = false;
                // Keys are cast from QuoteField to Field because the HkManger helpers take
                // Field-keyed dictionaries.
                new HkSeatsHelper(HkManger.GetData(HkManger.GetMaiRuDic(SeatsData.ToDictionary(p => (Field)p.Key, p => p.Value))), TradingType.Buy, this);
            }

            if (IsMcPushed)
            {
                IsMcPushed = false;
                new HkSeatsHelper(HkManger.GetData(HkManger.GetMaiChuDic(SeatsData.ToDictionary(p => (Field)p.Key, p => p.Value))), TradingType.Sell, this);
            }
        }

        private void SeatWidgetVisualChangedEvent(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becoming visible repeats the prev_close fetch if needed and the one-shot request,
            // but does not resubscribe; hiding does nothing here.
            if (this.IsVisible is true)
            {
                GotPrevClose(); Init();
            }
        }
        public UserControl CreateDefaultLayout()
        {
            UserControl uc = new UserControl();
            uc.Content = rootPanel;
            uc.SetDefaultFontConfig();
            return uc;
        }

        public Security Security
        {
            get => _security;
            // Clearing IsGotPrevClose and PrevClose first makes GotPrevClose fetch again for the
            // new security even if the setter returns early; a hidden widget later runs
            // GotPrevClose and Init on becoming visible, but not the subscription.
            set
            {
                _security = value;
                IsGotPrevClose = false;
                PrevClose = string.Empty;
                if (Security.IsNullOrBad(_security)) return;
                if (IsVisible is false) { return; }
                GotPrevClose();
                Init();
                do_subscriptionAsync();
            }
        }
        public IImmutableList<HKSeatsItem> MRIteams
        {
            get => _hkMRIteams;
            set
            {
                _hkMRIteams = value;
                // Increment returns the new count: after two quick assignments the first task
                // holds 1, finds 2 current and returns, leaving the second's view models on
                // screen.
                var currentSequence = Interlocked.Increment(ref _hkMRSequence);
                _ = Task.Run(async () =>
                {
                    HKSeatsPresenter b = new(this.Security, TradingType.Buy, PrevClose);
                    List<string> prices, counts;
                    // The lists are copied under the lock, so conversion works on a stable
                    // snapshot while pushes rewrite the originals.
                    lock (_listsLock)
                    {
                        prices = BuyPriceList.ToList();
                        counts = BuyCountList.ToList();
                    }
                    ObservableCollection<HKSeatsItemViewModel> viewModels = b.ConvertToViewModels(value, prices, counts);

                    // This check skips the dispatcher hop for a result that is already superseded;
                    // the check inside the callback covers an assignment made in the meantime.
                    if (currentSequence != _hkMRSequence)
                    {
                        return;
                    }
                    await Dispatcher.InvokeAsync(() =>
                    {
                        if (currentSequence != Interlocked.Read(ref _hkMRSequence)) { return; }
                        LeftBox.ItemsSource = viewModels;
                        // Showing a result re-arms IsMrPushed only after the one-shot request has
                        // succeeded, which lets the next accepted push rebuild the buy side.
                        if (IsRequested.Equals(true)) { IsMrPushed = true; }
                    });

                });
            }
        }
        /// <summary>
        /// Mirrors MRIteams for the sell side, with SellPriceList, SellCountList, TradingType.Sell,
        /// RightBox and its own sequence counter.
        /// </summary>
        public IImmutableList<HKSeatsItem> MCIteams
        {
            get => _hkMCIteams;
            set
            {
                _hkMCIteams = value;
                var currentSequence = Interlocked.Increment(ref _hkMCSequence);
                _ = Task.Run(async () =>
                {
                    HKSeatsPresenter b = new(this.Security, TradingType.Sell, PrevClose);
                    List<string> prices, counts;
                    lock (_listsLock)
                    {
                        prices = SellPriceList.ToList();
                        counts = SellCountList.ToList();
                    }
                    ObservableCollection<HKSeatsItemViewModel> viewModels = b.ConvertToViewModels(value, prices, counts);

                    if (currentSequence != _hkMCSequence)
                    {
                        return;
                    }
                    await Dispatcher.InvokeAsync(() =>
                    {
                        if (currentSequence != Interlocked.Read(ref _hkMCSequence)) { return; }
                        RightBox.ItemsSource = viewModels;
                        if (IsRequested.Equals(true)) { IsMcPushed = true; }
                    });
                });
            }
        }
        private bool IsGotPrevClose;
        /// <summary>
        /// Being async void, it does not hold up its callers, so Init and the setters can run
        /// before PrevClose arrives. IsGotPrevClose is set only for a non-empty value, so an empty
        /// or missing reply leaves it false and the next call tries again.
        /// </summary>
        private async void GotPrevClose()
        {
            if (IsGotPrevClose)
            {
                return;
            }

            var prev_close = DataAccessor!.ParameterFactory.Realtime.Create(Security, new QuoteField[] {
                                                                                  QuoteFields.prev_close
                                                                                  });

            var quote_data_detail_reply = await DataAccessor.RequestRealtimeDataAsync(prev_close);
            var data = quote_data_detail_reply.Data;

            if (data != null && data.TryGetValue(Security, out var r))
            {
                PrevClose = r[QuoteFields.prev_close].ValueAsString();
                if (string.IsNullOrEmpty(PrevClose) is false)
                {
                    IsGotPrevClose = true;
                }
            }
        }

        /// <summary>
        /// Fields for the push subscription: the twenty HKMR and HKMC fields first, then ten levels
        /// each of bid price, bid count, ask price and ask count.
        /// </summary>
        private static readonly List<QuoteField> req_hk_xw_fields = new() {
                                                                                  QuoteFields.HKMR1,QuoteFields.HKMR2,QuoteFields.HKMR3,QuoteFields.HKMR4,QuoteFields.HKMR5,
                                                                                  QuoteFields.HKMR6,QuoteFields.HKMR7,QuoteFields.HKMR8,QuoteFields.HKMR9,QuoteFields.HKMR10,
                                                                                  QuoteFields.HKMC1,QuoteFields.HKMC2,QuoteFields.HKMC3,QuoteFields.HKMC4,QuoteFields.HKMC5,
                                                                                  QuoteFields.HKMC6,QuoteFields.HKMC7,QuoteFields.HKMC8,QuoteFields.HKMC9,QuoteFields.HKMC10,

                                                                                  QuoteFields.bid_price_1,QuoteFields.bid_price_2,QuoteFields.bid_price_3,QuoteFields.bid_price_4,QuoteFields.bid_price_5,QuoteFields.bid_price_6,QuoteFields.bid_price_7,QuoteFields.bid_price_8,QuoteFields.bid_price_9,QuoteFields.bid_price_10,
                                                                                  QuoteFields.bid_count_1,QuoteFields.bid_count_2,QuoteFields.bid_count_3,QuoteFields.bid_count_4,QuoteFields.bid_count_5,QuoteFields.bid_count_6,QuoteFields.bid_count_7,QuoteFields.bid_count_8,QuoteFields.bid_count_9,QuoteFields.bid_count_10,
                                                                                  QuoteFields.ask_price_1,QuoteFields.ask_price_2,QuoteFields.ask_price_3,QuoteFields.ask_price_4,QuoteFields.ask_price_5,QuoteFields.ask_price_6,QuoteFields.ask_price_7,QuoteFields.ask_price_8,QuoteFields.ask_price_9,QuoteFields.ask_price_10,
                                                                                  QuoteFields.ask_count_1,QuoteFields.ask_count_2,QuoteFields.ask_count_3,QuoteFields.ask_count_4,QuoteFields.ask_count_5,QuoteFields.ask_count_6,QuoteFields.ask_count_7,QuoteFields.ask_count_8,QuoteFields.ask_count_9,QuoteFields.ask_count_10
                                                                                  };

        /// <summary>
        /// Makes a one-shot request for the same fields plus m_nflag. On a reply for the current
        /// Security it sets IsRequested, fills the four lists and rebuilds both sides at once,
        /// without the one-second throttle.
        /// </summary>
        private async void RequestHeatsData()
        {
            List<QuoteField> req_hk_xw_fields1 = new() {
                                                                                QuoteFields.HKMR1,QuoteFields.HKMR2,QuoteFields.HKMR3,QuoteFields.HKMR4,QuoteFields.HKMR5,
                                                                                QuoteFields.HKMR6,QuoteFields.HKMR7,QuoteFields.HKMR8,QuoteFields.HKMR9,QuoteFields.HKMR10,
                                                                                QuoteFields.HKMC1,QuoteFields.HKMC2,QuoteFields.HKMC3,QuoteFields.HKMC4,QuoteFields.HKMC5,
                                                                                QuoteFields.HKMC6,QuoteFields.HKMC7,QuoteFields.HKMC8,QuoteFields.HKMC9,QuoteFields.HKMC10,

                                                                                QuoteFields.bid_price_1,QuoteFields.bid_price_2,QuoteFields.bid_price_3,QuoteFields.bid_price_4,QuoteFields.bid_price_5,QuoteFields.bid_price_6,QuoteFields.bid_price_7,QuoteFields.bid_price_8,QuoteFields.bid_price_9,QuoteFields.bid_price_10,
                                                                                QuoteFields.bid_count_1,QuoteFields.bid_count_2,QuoteFields.bid_count_3,QuoteFields.bid_count_4,QuoteFields.bid_count_5,QuoteFields.bid_count_6,QuoteFields.bid_count_7,QuoteFields.bid_count_8,QuoteFields.bid_count_9,QuoteFields.bid_count_10,
                                                                                QuoteFields.ask_price_1,QuoteFields.ask_price_2,QuoteFields.ask_price_3,QuoteFields.ask_price_4,QuoteFields.ask_price_5,QuoteFields.ask_price_6,QuoteFields.ask_price_7,QuoteFields.ask_price_8,QuoteFields.ask_price_9,QuoteFields.ask_price_10,
                                                                                QuoteFields.ask_count_1,QuoteFields.ask_count_2,QuoteFields.ask_count_3,QuoteFields.ask_count_4,QuoteFields.ask_count_5,QuoteFields.ask_count_6,QuoteFields.ask_count_7,QuoteFields.ask_count_8,QuoteFields.ask_count_9,QuoteFields.ask_count_10
                                                                                  ,QuoteFields.m_nflag
                                                                                  };
            var xw_params = DataAccessor!.ParameterFactory.Realtime.Create(Security, req_hk_xw_fields1);
            IRealtimeReplyData quote_data_xw_reply = await DataAccessor.RequestRealtimeDataAsync(xw_params);
            var data = quote_data_xw_reply.Data;

            if (data != null && data.TryGetValue(Security, out IDictionary<QuoteField, object?>? quote_data_xw))
            {
                // full_code is removed from the reply before the HkManger dictionaries are built
                // from it.
                quote_data_xw.Remove(QuoteFields.full_code);
                IsRequested = true;

                lock (_listsLock)
                {
                    GotListByDic(quote_data_xw, req_BuyCounts, BuyCountList);
                    GotListByDic(quote_data_xw, req_BuyPrices, BuyPriceList);
                    GotListByDic(quote_data_xw, req_SellCounts, SellCountList);
                    GotListByDic(quote_data_xw, req_SellPrices, SellPriceList);
                }

                // Both sides are built from the whole reply, whereas the push path first narrows
                // it to the twenty entries from GetSeatsData.
                Dictionary<Field, object?> maiRuDic = HkManger.GetMaiRuDic(quote_data_xw.ToDictionary(p => (Field)p.Key, p => p.Value));
                Dictionary<Field, object?> maiChuDic = HkManger.GetMaiChuDic(quote_data_xw.ToDictionary(p => (Field)p.Key, p => p.Value));

                new HkSeatsHelper(HkManger.GetData(maiRuDic), TradingType.Buy, this);
                new HkSeatsHelper(HkManger.GetData(maiChuDic), TradingType.Sell, this);


            }
        }
        /// <summary>
        /// Runs each time the widget becomes visible or gets a new Security while visible;
        /// RequestHeatsData is started without being awaited.
        /// </summary>
        private void Init()
        {
            HkManger.Request(null);
            RequestHeatsData();
        }
        /// <summary>
        /// Takes twenty entries in the source's enumeration order, starting at HKMR1, so it yields
        /// HKMR1 to HKMC10 only when they are stored together in that order. The caller has already
        /// checked that HKMR1 is present, so the index is not -1.
        /// </summary>
        private static Dictionary<QuoteField, object?> GetSeatsData(IDictionary<QuoteField, object?> dataSource)
        {
            Dictionary<QuoteField, object?> datas = new();
            int index = dataSource.Keys.ToList().IndexOf(QuoteFields.HKMR1);
            datas = dataSource.Skip(index).Take(20).ToDictionary(it => it.Key, its => its.Value);
            return datas;
        }

        private void GotListColllectionByDic(IDictionary<QuoteField, object?> dict)
        {
            // All four lists are rewritten inside one lock, so a setter's copy of a price list and
            // a count list always comes from the same update.
            lock (_listsLock)
            {
                GotListByDic(dict, req_BuyCounts, BuyCountList);
                GotListByDic(dict, req_BuyPrices, BuyPriceList);
                GotListByDic(dict, req_SellCounts, SellCountList);
                GotListByDic(dict, req_SellPrices, SellPriceList);
            }
        }

        /// <summary>
        /// Clears needSetList, then appends one string per field in the order of args. Every field
        /// must be in dic, because the indexer throws on a missing key after the clear and leaves
        /// the list partly filled.
        /// </summary>
        private static void GotListByDic(IDictionary<QuoteField, object?> dic, List<QuoteField> args, List<string> needSetList)
        {
            needSetList.Clear();
            int quoteCnt = args.Count;
            for (int i = 0; i < quoteCnt; i++)
            {
                needSetList.Add(dic[args[i]].ValueAsString());
            }
        }
        /// <summary>
        /// Market changes are ignored; the widget follows only Security.
        /// </summary>
        public override void MarketChanged(string market)
        {

        }
        /// <summary>
        /// Subscribes only while the widget is visible, replacing any earlier subscription.
        /// </summary>
        public override void StartDataFeed()
        {
            do_subscriptionAsync();
        }

        public override void StopDataFeed()
        {
            // The closed wrapper stays in pushWrapper until the next do_subscriptionAsync replaces
            // it.
            pushWrapper?.Close();
        }
    }
}

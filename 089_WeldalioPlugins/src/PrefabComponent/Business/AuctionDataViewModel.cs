using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrefabComponent.Base;
using PrefabComponent.Interfaces;
using PrefabComponent.ViewModel;
using Weldalio.Api.Quotes.Protocols.Factory;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.Plugins;
using Weldalio.Sdk;

namespace PrefabComponent.Business
{
    /// <summary>
    /// 竞价数据: the opening call auction of the followed security, tick by tick, as the SDK's call-auction
    /// request gives it. SelectedIndex picks what the chart shows: the matched price (a line), the matched
    /// volume, the unmatched volume (buy side positive, sell side negative) or the matched amount (bars).
    /// The auction is asked on start and on a new security; while it is on, again every three seconds
    /// while the plug-in is shown (IsPluginVisible).
    /// </summary>
    public class AuctionDataViewModel : RefreshingViewModel, ILanguageChangedInterface
    {
        private static readonly QuoteField[] RequestFields =
        {
            QuoteFields.latest, QuoteFields.latest_transaction_volume, QuoteFields.QZXCJL,
            QuoteFields.bid_count_2, QuoteFields.ask_count_2, QuoteFields.ZPWPPL,
        };

        private Security _security = Security.BadSecurity;
        private int _selectedIndex;
        private List<AuctionTick> _ticks = new List<AuctionTick>();
        private TradeTimeSpan _auctionSpan;

        /// <param name="settings">The plug-in's group settings; the group's casts reach the plug-in, which sets Security.</param>
        public AuctionDataViewModel(AuctionDataMTGeneralSettings settings) : base(TimeSpan.FromSeconds(3))
        {
        }

        public Func<bool> IsPluginVisible { get; set; }

        /// <summary>Called after the texts follow a new UI language (the plug-in renames its menu items).</summary>
        public Action OnLanguageChanged { get; set; }

        /// <summary>The boards' titles, in SelectedIndex order (the view shows them in the current language).</summary>
        public IReadOnlyList<string> Tabs { get; } = new[] { "竞价价格", "匹配量", "未匹配量", "竞价金额" };

        public BarChartViewModel BarChartViewModel { get; } = new BarChartViewModel();

        public Security Security
        {
            get => _security;
            set
            {
                if (SetProperty(ref _security, value))
                {
                    _ticks = new List<AuctionTick>();
                    Draw();
                    _ = RefreshAsync();
                }
            }
        }

        /// <summary>The board shown; out-of-range indexes are held to the first or last board.</summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (SetProperty(ref _selectedIndex, Math.Max(0, Math.Min(Tabs.Count - 1, value))))
                {
                    Draw();
                }
            }
        }

        public void LanguageChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(Tabs));
            Draw();
            OnLanguageChanged?.Invoke();
        }

        /// <summary>Asks the followed security's opening auction (running, shown, and a security with an auction only).</summary>
        public override async Task RefreshAsync()
        {
            var security = Security;
            if (!IsRunning || Security.IsNullOrBad(security) || IsPluginVisible?.Invoke() == false || !security.IsAuctionSupportedBySecurity())
            {
                return;
            }
            var span = time_zone_market_info_service.instance.GetAuctionTimeSpan(security);
            if (span == null)
            {
                return;
            }
            _auctionSpan = span;
            var range = ParamFactory.Builders.CreateTimeRange().From(span.start).To(span.stop).Build();
            var parameters = DataCenter.DataAccessor.ParameterFactory.CallAuction.CreateOpeningAuction(security, RequestFields, range);
            var reply = await DataCenter.DataAccessor.RequestCallAuctionDataAsync(parameters);
            if (reply != null && reply.ErrorCode == BussinessResponseCode.Succeeded)
            {
                ShowAuction(reply);
            }
        }

        /// <summary>Takes a call-auction reply of the followed security (others are ignored) and shows it.</summary>
        public void ShowAuction(ICallAuctionReplyData reply)
        {
            if (reply?.ListDictionary == null || !Equals(reply.Security, Security))
            {
                return;
            }
            _ticks = reply.ListDictionary.Where(row => row.ContainsKey(QuoteFields.date_time)).Select(AuctionTick.FromRow).OrderBy(tick => tick.Time).ToList();
            Draw();
        }

        /// <summary>A tick asks again only while the auction is on.</summary>
        protected override void OnTimer()
        {
            var now = DateTime.Now;
            if (_auctionSpan != null && now >= _auctionSpan.start && now <= _auctionSpan.stop + RefreshInterval)
            {
                base.OnTimer();
            }
        }

        private void Draw()
        {
            Func<AuctionTick, double> value;
            switch (SelectedIndex)
            {
                case 0: value = tick => tick.Price; break;
                case 1: value = tick => tick.Volume; break;
                case 2: value = tick => tick.Unmatched; break;
                default: value = tick => tick.Price * tick.Volume; break;
            }
            var shown = _ticks.Where(tick => !double.IsNaN(value(tick))).ToList();
            var labels = shown.Select(tick => tick.Time.ToString("HH:mm:ss")).ToList();
            var values = shown.Select(value).ToList();
            if (SelectedIndex == 0)
            {
                BarChartViewModel.ShowLine(Tabs[SelectedIndex], labels, values, "F2");
            }
            else
            {
                BarChartViewModel.ShowBars(Tabs[SelectedIndex], labels, values, "F0");
            }
        }

        /// <summary>One tick of the auction; a field the reply lacks is NaN.</summary>
        private sealed class AuctionTick
        {
            public DateTime Time;
            public double Price;
            public double Volume;
            public double Unmatched;

            /// <summary>
            /// The volume is the matched volume (QZXCJL where the market gives that); the unmatched volume is
            /// ZPWPPL where given, else the level-2 (then level-1) unmatched buy less sell, as the trend
            /// chart's auction bars read them.
            /// </summary>
            public static AuctionTick FromRow(Dictionary<Field, object> row)
            {
                double Get(QuoteField field) => row.TryGetValue(field, out var v) ? (v is FieldValue fv ? (fv.IsBad ? double.NaN : fv.ValueAsDouble()) : v.ValueAsDouble()) : double.NaN;
                double Net(QuoteField buy, QuoteField sell) => row.ContainsKey(buy) || row.ContainsKey(sell)
                    ? (double.IsNaN(Get(buy)) ? 0 : Get(buy)) - (double.IsNaN(Get(sell)) ? 0 : Get(sell)) : double.NaN;
                var time = row[QuoteFields.date_time];
                var volume = Get(QuoteFields.latest_transaction_volume);
                var unmatched = Get(QuoteFields.ZPWPPL);
                return new AuctionTick
                {
                    Time = (time is FieldValue fieldTime ? fieldTime.ValueAsInt64() : time.ValueAsInt64()).UnixTimeStampToDateTime(),
                    Price = Get(QuoteFields.latest),
                    Volume = double.IsNaN(volume) ? Get(QuoteFields.QZXCJL) : volume,
                    Unmatched = !double.IsNaN(unmatched) ? unmatched
                        : !double.IsNaN(Net(QuoteFields.bid_count_2, QuoteFields.ask_count_2)) ? Net(QuoteFields.bid_count_2, QuoteFields.ask_count_2)
                        : Net(QuoteFields.bid_count_1, QuoteFields.ask_count_1),
                };
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using OxyPlot;
using PrefabComponent.Base;
using PrefabComponent.ViewModel;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.DataModel.Business;
using Weldalio.Plugins;
using Weldalio.Sdk;
using static Weldalio.UI.Theme;

namespace PrefabComponent.Business
{
    /// <summary>
    /// The 大肉大面 plug-in's view models: while running, every minute of the auction and the trading sessions of
    /// a trading day, all Shanghai/Shenzhen/Beijing A shares (全部A股) are asked as one realtime request, counted by
    /// MassiveGainOrLossRule and kept in the record; then the chart is drawn from the record.
    /// </summary>
    public abstract class MassiveGainOrLossViewModelBase : RefreshingViewModel
    {
        /// <summary>More than the A shares there are, so that the sort hands all of them.</summary>
        private const int ShareCount = 10000;
        private static readonly QuoteField[] Fields = { QuoteFields.rise_percentage, QuoteFields.latest, QuoteFields.high, QuoteFields.low, QuoteFields.upperlim, QuoteFields.lowerlim };
        private static readonly string RecordPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "MassiveGainOrLoss.json");
        private static MassiveGainOrLossRecord _record;
        private static DateTime _checkedDay;
        private static bool _isTradeDay;

        protected MassiveGainOrLossViewModelBase() : base(TimeSpan.FromMinutes(1))
        {
        }

        protected static MassiveGainOrLossRecord Record => _record ?? (_record = MassiveGainOrLossRecord.Load(RecordPath));

        public LineChartModel ChartModel { get; } = new LineChartModel();

        public override async Task RefreshAsync()
        {
            if (!IsRunning)
            {
                return;
            }
            DateTime now = DataCenter.Current.ServerTimeV2;
            if (MassiveGainOrLossRule.IsCounted(now.TimeOfDay) && await IsTradeDayAsync(now))
            {
                var shares = await RequestTopAsync(Blocks.sh_sz_bj, QuoteFields.rise_percentage, ShareCount);
                var reply = shares.Count > 0 ? await RequestQuotesAsync(shares, Fields) : null;
                if (reply != null)
                {
                    var (gain, loss) = CountShares(shares, reply, MassiveGainOrLossRule.IsAuction(now.TimeOfDay));
                    Record.Add(now, gain, loss);
                    Record.Save(RecordPath);
                }
            }
            if (IsRunning)
            {
                Show(Record, DataCenter.Current.ServerTimeV2.TimeOfDay);
            }
        }

        /// <summary>Draws the chart again in the new language.</summary>
        public void LanguageChanged(object sender, EventArgs e) => Show(Record, DataCenter.Current.ServerTimeV2.TimeOfDay);

        /// <summary>Draws the chart of the record at the time of day.</summary>
        public abstract void Show(MassiveGainOrLossRecord record, TimeSpan now);

        protected static string Text(string key) => Languages.GetCurrentLanguageText(key, false, false);

        /// <summary>The 大肉 and 大面 counts of the shares in a realtime reply (a share not replied is not counted).</summary>
        public static (int Gain, int Loss) CountShares(IEnumerable<Security> shares, IQuerySecurityData reply, bool auction)
        {
            return MassiveGainOrLossRule.Count(shares.Where(reply.IsExists).Select(share => Quote(reply, share)), auction);
        }

        private static MassiveGainOrLossQuote Quote(IQuerySecurityData reply, Security share)
        {
            return new MassiveGainOrLossQuote
            {
                MainBoard = MassiveGainOrLossRule.IsMainBoard(share),
                Rise = reply.GetDoubleValue(share, QuoteFields.rise_percentage),
                Latest = reply.GetDoubleValue(share, QuoteFields.latest),
                High = reply.GetDoubleValue(share, QuoteFields.high),
                Low = reply.GetDoubleValue(share, QuoteFields.low),
                UpperLimit = reply.GetDoubleValue(share, QuoteFields.upperlim),
                LowerLimit = reply.GetDoubleValue(share, QuoteFields.lowerlim),
            };
        }

        /// <summary>Whether the day is a trading day of the Shanghai index (asked once a day); a weekday where no calendar service is.</summary>
        private static async Task<bool> IsTradeDayAsync(DateTime now)
        {
            if (_checkedDay != now.Date)
            {
                var service = WeldalioContextHelper.WeldalioContext?.GetInterface<IStockStatusQueryService>();
                _isTradeDay = service == null
                    ? now.DayOfWeek != DayOfWeek.Saturday && now.DayOfWeek != DayOfWeek.Sunday
                    : (await service.GetTradeDaysAsync(releated_securites.sh_index, now, 0, 1)).Any(day => day.Date == now.Date);
                _checkedDay = now.Date;
            }
            return _isTradeDay;
        }
    }

    /// <summary>当日: the latest trading day's and the day before's counts by minute.</summary>
    public class MassiveGainOrLossRealTimeViewModel : MassiveGainOrLossViewModelBase
    {
        private bool _isAutoAuction;
        private MassiveGainOrLossRecord _shown;
        private TimeSpan _shownAt;

        /// <summary>竞价期间显示: the auction's minutes are shown only while the auction runs (else always).</summary>
        public bool IsAutoAuction
        {
            get => _isAutoAuction;
            set
            {
                if (SetProperty(ref _isAutoAuction, value) && _shown != null)
                {
                    Show(_shown, _shownAt);
                }
            }
        }

        public override void Show(MassiveGainOrLossRecord record, TimeSpan now)
        {
            _shown = record;
            _shownAt = now;
            var labels = MassiveGainOrLossRule.TimeLabels(!IsAutoAuction || MassiveGainOrLossRule.IsAuction(now));
            ChartModel.Show(labels, new[]
            {
                Line("MassiveGainToday", "今日大肉", true, false, record.Latest, labels, point => point.Gain),
                Line("MassiveGainYesterday", "昨日大肉", true, true, record.Previous, labels, point => point.Gain),
                Line("MassiveLossToday", "今日大面", false, false, record.Latest, labels, point => point.Loss),
                Line("MassiveLossYesterday", "昨日大面", false, true, record.Previous, labels, point => point.Loss),
            }, "0");
        }

        private static ChartLine Line(string tag, string title, bool rising, bool dashed, IEnumerable<MassiveGainOrLossPoint> points, List<string> labels, Func<MassiveGainOrLossPoint, int> value)
        {
            var line = new ChartLine { Tag = tag, Title = Text(title), Rising = rising, Dashed = dashed };
            foreach (var point in points)
            {
                int index = labels.IndexOf(point.Time);
                if (index >= 0)
                {
                    line.Points.Add(new DataPoint(index, value(point)));
                }
            }
            return line;
        }
    }

    /// <summary>历史: each recorded trading day's last counts.</summary>
    public class MassiveGainOrLossHistoryViewModel : MassiveGainOrLossViewModelBase
    {
        public override void Show(MassiveGainOrLossRecord record, TimeSpan now)
        {
            var days = record.Days.Where(day => day.Value.Count > 0).ToList();
            var labels = days.Select(day => day.Key.Substring(5)).ToList();
            var gain = new ChartLine { Tag = "MassiveGainHistory", Title = Text("大肉数量"), Rising = true };
            var loss = new ChartLine { Tag = "MassiveLossHistory", Title = Text("大面数量"), Rising = false };
            for (int i = 0; i < days.Count; i++)
            {
                gain.Points.Add(new DataPoint(i, days[i].Value.Last().Gain));
                loss.Points.Add(new DataPoint(i, days[i].Value.Last().Loss));
            }
            ChartModel.Show(labels, new[] { gain, loss }, "0");
        }
    }
}

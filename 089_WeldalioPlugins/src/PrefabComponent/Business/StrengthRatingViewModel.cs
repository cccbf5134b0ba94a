using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalvoLin;
using GalvoLin.Charting;
using OxyPlot;
using PrefabComponent.Base;
using PrefabComponent.ViewModel;
using Weldalio.Core;
using Weldalio.Plugins;
using Weldalio.Widgets;
using Weldalio.Widgets.SeriesPacks;

namespace PrefabComponent.Business
{
    /// <summary>
    /// The strength-rating (强弱评级) plug-in's view model: the trading day's counts of stocks at the rise limit, at
    /// the fall limit and at a rise limit that is not one-word, minute by minute, as 108's MarketStrengthPack asks
    /// them (the three lines of 051's StrengthPack: rise limit in the rise colour, fall limit in the fall colour,
    /// the non-one-word rise limit dashed); asked on start and every minute while running.
    /// </summary>
    public class StrengthRatingViewModel : RefreshingViewModel
    {
        private static readonly (QuoteField Field, string Title, bool Rising, bool Dashed)[] Lines =
        {
            (QuoteFields.rise_limit_count, "涨停家数", true, false),
            (QuoteFields.fall_limit_count, "跌停家数", false, false),
            (QuoteFields.fyz_rise_limit_count, "非一字涨停家数", true, true),
        };

        /// <summary>The pack that asks the counts, made on the first ask with one series a line (it takes no empty list).</summary>
        private MarketStrengthPack _pack;

        /// <summary>The plug-in hands its group settings; the rating has no setting of its own.</summary>
        public StrengthRatingViewModel(StrengthRatingMTGeneralSettings settings) : base(TimeSpan.FromMinutes(1))
        {
        }

        public LineChartModel ChartViewModel { get; } = new LineChartModel();

        public override async Task RefreshAsync()
        {
            if (!IsRunning)
            {
                return;
            }
            _pack ??= new MarketStrengthPack(Lines.Select(item => new PolyLineSeriesVisual { Name = item.Title, SeriesType = item.Field }).ToArray());
            _pack.Datetime = await BusinessDataExtension.RequestTradeTime();
            var reply = await _pack.DoRequest(CancellationToken.None) as MultiReplyData<DateTime>;
            if (!reply.IsBad() && IsRunning)
            {
                Show(reply);
            }
        }

        /// <summary>Draws the reply's minutes in time order; a minute without a count leaves a gap in that line.</summary>
        public void Show(MultiReplyData<DateTime> reply)
        {
            reply.SyncRoot.EnterReadLock();
            try
            {
                var times = reply.Data.Keys.OrderBy(time => time).ToList();
                var lines = Lines.Select(item =>
                {
                    var line = new ChartLine { Tag = item.Field.ToString(), Title = item.Title, Rising = item.Rising, Dashed = item.Dashed };
                    for (int i = 0; i < times.Count; i++)
                    {
                        if (reply.Data[times[i]].TryGetValue(item.Field, out double count))
                        {
                            line.Points.Add(new DataPoint(i, count));
                        }
                    }
                    return line;
                }).ToList();
                ChartViewModel.Show(times.Select(time => time.ToString("HH:mm")).ToList(), lines, "F0");
            }
            finally
            {
                reply.SyncRoot.ExitReadLock();
            }
        }
    }
}

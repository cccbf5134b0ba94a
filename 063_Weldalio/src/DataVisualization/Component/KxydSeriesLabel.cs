using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// K线异动: the candle chart's abnormal-move labels. While KXYDMenuItem's state is checked (KXYDStateInstance, told
    /// through ConsoleCommands.KXYDCommand) and the chart shows day candles, the security's K-line notices
    /// (InfoType.QTSJ_GPGGK, as 108's CandlePack asks them) are put as KXYDLabels over the shown candles of their days.
    /// </summary>
    public class KxydSeriesLabel : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.KLineChange;
        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }
        public bool IsNeedReverseNotify { get; set; }
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>
        {
            EventType.SecurityChanged,
            EventType.YRangeChanged,
            EventType.MasterChartSizeChanged,
            EventType.CandleReplotNotify,
            EventType.CandlePushTypeNotify,
        };

        private readonly List<KXYDLabel> _labels = new List<KXYDLabel>();
        private Security _security = Security.BadSecurity;
        private Security _requested = Security.BadSecurity;
        private SortedDictionary<DateTime, KxydSeriesPoint> _notices = new SortedDictionary<DateTime, KxydSeriesPoint>();

        public KxydSeriesLabel()
        {
            ConsoleCommands.KXYDCommand.command_binding.Executed += OnKxydCommand;
        }

        private void OnKxydCommand(object sender, ExecutedRoutedEventArgs e)
        {
            _ = RefreshAsync();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                _security = (e as SecurityChangedArgs)?.NewSecurity ?? Security.BadSecurity;
                _notices = new SortedDictionary<DateTime, KxydSeriesPoint>();
                _requested = Security.BadSecurity;
            }
            _ = RefreshAsync();
        }

        private bool IsShown()
        {
            Period period = DataProvider?.candleDataCollection?.KlinePeriod;
            return KXYDStateInstance.Instance().HasChecked && !Security.IsNullOrBad(_security) && period != null && period.Key == Periods.day.Key;
        }

        private async Task RefreshAsync()
        {
            if (IsShown() && _requested != _security)
            {
                Security security = _requested = _security;
                InfoReplyData reply = await NewsCenter.Instanse.RequestSecurityInfoNews(InfoType.QTSJ_GPGGK, security);
                if (security != _security)
                {
                    return;
                }
                _notices = KxydNotices.ByDay(reply?.data ?? new List<InfoReplyDataItem>());
            }
            Place();
        }

        /// <summary>A label over each shown day candle with a notice, just above its high.</summary>
        private void Place()
        {
            Canvas canvas = Containers?.GetComponentsContainer()?.AsCanvas();
            if (canvas == null)
            {
                return;
            }
            _labels.ForEach(label => canvas.Children.Remove(label));
            _labels.Clear();
            ICandleOuterDataProvider candles = DataProvider?.candleDataCollection;
            if (!IsShown() || candles == null || _notices.Count == 0)
            {
                return;
            }
            var all = candles.GetAllCandleCacheData(out int begin, out int end);
            var plotArea = Containers.GetPlotAreaData().GetPlotArea();
            foreach (var candle in all.Skip(Math.Max(0, begin)).Take(Math.Max(0, end - begin + 1)))
            {
                if (!_notices.TryGetValue(candle.Key.Date, out KxydSeriesPoint notice) || !candle.Value.TryGetValue(QuoteFields.high, out FieldValue high)
                    || !candles.GetMouseYbyYValue(high.ValueAsDouble(), out double top))
                {
                    continue;
                }
                var label = new KXYDLabel { timeText = notice.date_time, titleString = notice.titile, ToolTip = notice.titile };
                label.SetDefaultLayout();
                double x = candles.GetMouseXByDatetime(candle.Key) - label.CWidth / 2;
                Canvas.SetLeft(label, Math.Max(plotArea.Left, Math.Min(x, plotArea.Right - label.CWidth)));
                Canvas.SetTop(label, Math.Max(plotArea.Top, top - label.CHeight - 4));
                canvas.Children.Add(label);
                _labels.Add(label);
            }
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {
            Place();
        }

        public void RemoveComponent()
        {
            ConsoleCommands.KXYDCommand.command_binding.Executed -= OnKxydCommand;
            _notices = new SortedDictionary<DateTime, KxydSeriesPoint>();
            Place();
        }
    }

    /// <summary>
    /// The K-line notices by day: a day's first notice (in the reply's order) stands for the day, with its title, link
    /// and summary; notices without a title are left out.
    /// </summary>
    public static class KxydNotices
    {
        public static SortedDictionary<DateTime, KxydSeriesPoint> ByDay(IEnumerable<InfoReplyDataItem> items)
        {
            var days = new SortedDictionary<DateTime, KxydSeriesPoint>();
            foreach (InfoReplyDataItem item in items)
            {
                if (string.IsNullOrEmpty(item.title) || days.ContainsKey(item.time.Date))
                {
                    continue;
                }
                days[item.time.Date] = new KxydSeriesPoint { date_time = item.time, titile = item.title, url = item.url ?? string.Empty, Summary = item.summary ?? string.Empty };
            }
            return days;
        }
    }
}

namespace Weldalio.DataVisualization.Component
{
    using Flight.Base;
    using Weldalio.Core;
    using Weldalio.Core.Extension;
    using Weldalio.Interface;
    using Weldalio.DataVisualization.Interface;
    using Weldalio.Sdk;
    using Jalsavan.Sdk;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// 日K成交点标注: on the daily candle chart, a badge over each candle on which the main broker account
    /// traded the security (HistoryTransactionDataCenter's marks of the shown days), while the account's
    /// switch (ChartShowConfig.CandleBSMarkSwitchs) is on. The badge sits over the candle's high with a
    /// short line, and goes under its low where it would leave the plot area (BuySellMark's placement).
    /// </summary>
    internal class CandleBuySellMarkFunction : BuySellMark, IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public bool IsNeedReverseNotify { get; set; }

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public Canvas ParentPanel { get { return Containers.MasterChart.GetElementMask().AsCanvas(); } }

        protected override Rect PlotArea { get { return Containers.MasterChart.GetPlotAreaData().GetPlotArea(); } }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public ComponentType componentType { get; } = ComponentType.NormalComponentType_CandleBuySellMark;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>
        {
            EventType.SecurityChanged,
            EventType.PeriodChanged,
            EventType.CandleReplotNotify,
            EventType.YRangeChanged,
            EventType.MasterChartSizeChanged,
        };

        private Security _security = Security.BadSecurity;

        // A load that finishes after a newer one started is dropped.
        private int _loadVersion;

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                _security = (e as SecurityChangedArgs)?.NewSecurity ?? Security.BadSecurity;
            }
            ReloadBSMarks();
        }

        public void RegistComponent()
        {
            RemoveComponent();
            var callers = AppService.GetService<ITradeCallerManagerService>();
            if (callers != null)
            {
                callers.TraderChanged += OnTraderChanged;
            }
        }

        public void RemoveComponent()
        {
            ClearMark();
            var callers = AppService.GetService<ITradeCallerManagerService>();
            if (callers != null)
            {
                callers.TraderChanged -= OnTraderChanged;
            }
        }

        private void OnTraderChanged(BrokerAccount account, bool isMain)
        {
            ReloadBSMarks();
        }

        protected override void ClearMark()
        {
            foreach (var element in _markLineList.Cast<UIElement>().Concat(_markPointList).Concat(_markTextList))
            {
                ParentPanel.Children.Remove(element);
            }
            // The badges go back to the pool that GetCandleMarkText takes them from.
            foreach (var text in _markTextList.OfType<Border>())
            {
                _borderPool.Enqueue(text);
            }
            foreach (var line in _markLineList)
            {
                _linePool.Enqueue(line);
            }
            _markLineList.Clear();
            _markPointList.Clear();
            _markTextList.Clear();
            _markArgList.Clear();
        }

        /// <summary>
        /// Each guard returns without drawing: a daily candle chart, a security, a main broker account
        /// with its switch on, and marks on the shown days.
        /// </summary>
        protected override async Task LoadBSMark()
        {
            int version = ++_loadVersion;
            if (DataProvider?.candleDataCollection == null || !DataProvider.IsCandle || Security.IsNullOrBad(_security))
                return;
            if (!Periods.day.Equals(DataProvider.candleDataCollection.KlinePeriod))
                return;
            var account = AppService.GetService<ITradeCallerManagerService>()?.GetMainBrokerAccount();
            if (account == null)
                return;
            var switchs = AppService.ConfigAccessor.Get<ChartShowConfig>().CandleBSMarkSwitchs;
            if (switchs == null || !switchs.TryGetValue(account.AccountID, out bool isOn) || !isOn)
                return;
            var candles = DataProvider.candleDataCollection.GetPartialCacheData();
            if (candles == null || candles.Count == 0)
                return;
            var marks = await HistoryTransactionDataCenter.GetBSMarks(account, candles.Keys.Min(), candles.Keys.Max());
            if (version != _loadVersion)
                return;
            foreach (var pair in CandleBSMarks.MatchToCandles(candles.Keys, marks, _security))
            {
                AddMark(pair.Key, candles[pair.Key], pair.Value);
            }
        }

        /// <summary>
        /// One badge per candle, over its high (its low as the other anchor), for the candle's first mark's
        /// kind; none where the base's placement finds no room.
        /// </summary>
        private void AddMark(DateTime candleTime, Dictionary<Field, FieldValue> candle, BSMarkModel mark)
        {
            if (!candle.TryGetValue(QuoteFields.high, out FieldValue high) || !candle.TryGetValue(QuoteFields.low, out FieldValue low))
                return;
            var collection = DataProvider.candleDataCollection;
            if (!collection.GetMouseYbyYValue(high.ValueAsDouble(), out double highY) || !collection.GetMouseYbyYValue(low.ValueAsDouble(), out double lowY))
                return;
            double x = collection.GetMouseXByDatetime(candleTime);
            var arg = new MarkPositionArg
            {
                XPosition = x,
                LineYPosition = highY,
                LineYPositionTop = highY,
                LineYPositionBottom = lowY,
                MarkTextXPosition = x - MARKTEXTWIDTH / 2,
                MarkTextHeight = MARKTEXTWIDTH,
                PlacementMode = PlacementMode.Top,
            };
            if (IsOutLeftBound(x) || IsOutRightBound(x) || !TryGetAdjustPositionArg(ref arg))
                return;
            var markText = GetCandleMarkText(mark);
            var markLine = GetMarkLine(mark, true);
            markLine.X1 = x;
            markLine.X2 = x;
            if (arg.PlacementMode == PlacementMode.Top)
            {
                markLine.Y1 = arg.LineYPosition;
                markLine.Y2 = arg.LineYPosition - arg.LineLength;
                Canvas.SetTop(markText, arg.LineYPosition - arg.LineLength - arg.MarkTextHeight);
            }
            else
            {
                markLine.Y1 = arg.LineYPosition;
                markLine.Y2 = arg.LineYPosition + arg.LineLength;
                Canvas.SetTop(markText, arg.LineYPosition + arg.LineLength);
            }
            Canvas.SetLeft(markText, arg.MarkTextXPosition);
            ParentPanel.Children.Add(markLine);
            ParentPanel.Children.Add(markText);
            _markLineList.Add(markLine);
            _markTextList.Add(markText);
            _markArgList.Add(arg);
        }
    }

    /// <summary>
    /// CandleBuySellMarkFunction's rule (no WPF): which candle each trade mark stands on.
    /// </summary>
    public static class CandleBSMarks
    {
        /// <summary>
        /// The security's marks by the daily candle of their trade day (the mark's ExactTime's date), the
        /// first mark of a day standing for it; marks of days with no candle shown are left out.
        /// </summary>
        public static Dictionary<DateTime, BSMarkModel> MatchToCandles(IEnumerable<DateTime> candleTimes, IEnumerable<BSMarkModel> marks, Security security)
        {
            var candleByDay = new Dictionary<DateTime, DateTime>();
            foreach (var time in candleTimes)
            {
                candleByDay[time.Date] = time;
            }
            var result = new Dictionary<DateTime, BSMarkModel>();
            foreach (var mark in marks ?? Enumerable.Empty<BSMarkModel>())
            {
                if (mark != null && mark.Security == security && candleByDay.TryGetValue(mark.ExactTime.Date, out var candleTime) && !result.ContainsKey(candleTime))
                {
                    result[candleTime] = mark;
                }
            }
            return result;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// An ETF's real-time valuation line on the trend chart: the fund's minute valuations (QuoteFields.YJLX, the value
    /// the premium calculators read as the fund's IOPV) drawn on the price axis, while the trend setting
    /// "show_valuation_line_trend" is on; RealTimeValuationLineMenuItem toggles it through ShowValuationLineCommand.
    /// </summary>
    public class RealTimeValuationLine : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        private const string ShowKey = "function_set/information/show_valuation_line_trend";
        private static readonly List<QuoteField> ValuationFields = new List<QuoteField> { QuoteFields.YJLX };

        public ComponentType componentType => ComponentType.ValuationLine;
        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }
        public bool IsNeedReverseNotify { get; set; } = true;
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>
        {
            EventType.SecurityChanged,
            EventType.IsVisibleChanged,
            EventType.QuotesFeedFinished,
            EventType.YGridPositioningFinish,
            EventType.DataRequestAbolished
        };

        private readonly PolyLineVisual _visual = new PolyLineVisual { IsDrawSkipLine = false };
        private Security _security = Security.BadSecurity;
        private List<TrendReplyDataItem> _items = new List<TrendReplyDataItem>();
        private DataPushJob _pushJob;
        private bool _isInit;
        private bool _isShow;

        public RealTimeValuationLine()
        {
            ConsoleCommands.ShowValuationLineCommand.command_binding.Executed += OnShowCommand;
        }

        /// <summary>
        /// Whether the security's auction is on now (the main chart's auction range at the server's time) and, when it
        /// is, the start of the auction (opening or closing) of the security that holds the server's time; the trend
        /// points after it are not drawn.
        /// </summary>
        public static void GetAuctionStart(IOuterDataProvider dataProvider, Security security, ref bool isInAuctionRange, ref DateTime auctionStart)
        {
            isInAuctionRange = dataProvider?.trendDataCollection != null && dataProvider.trendDataCollection.IsInAuctionDuration(0);
            if (!isInAuctionRange || Security.IsNullOrBad(security))
            {
                return;
            }
            DateTime now = NewProtocol.DataCenter.ServerTimeV2;
            foreach (bool isClose in new[] { false, true })
            {
                TradeTimeSpan span = time_zone_market_info_service.instance.GetAuctionTimeSpan(security, isClose);
                if (span != null && now >= span.start && now <= span.stop)
                {
                    auctionStart = span.start;
                    return;
                }
            }
        }

        private void OnShowCommand(object sender, ExecutedRoutedEventArgs e)
        {
            _isShow = IsShowSet();
            if (_isShow && IsSupported())
            {
                _ = RequestAsync();
            }
            else
            {
                _pushJob?.Stop();
                Plot();
            }
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                _security = (e as SecurityChangedArgs)?.NewSecurity ?? Security.BadSecurity;
                Reset();
            }
            if (!IsSupported())
            {
                return;
            }
            switch (type)
            {
                case EventType.IsVisibleChanged:
                    if ((e as IsVisibleChangedArgs)?.IsVisible == true)
                    {
                        InitVisual();
                    }
                    break;
                case EventType.QuotesFeedFinished:
                    InitVisual();
                    if (_isShow)
                    {
                        _ = RequestAsync();
                    }
                    break;
                case EventType.YGridPositioningFinish:
                    Plot();
                    break;
                case EventType.DataRequestAbolished:
                    _pushJob?.Stop();
                    break;
            }
        }

        private static bool IsShowSet()
        {
            // "bad_value" (no stored value) counts as shown, as the menu item reads it.
            string value = personal_center.instance.GetValue(ShowKey);
            return value == "true" || value == "bad_value";
        }

        private bool IsSupported()
        {
            return !Security.IsNullOrBad(_security) && _security.Market.IsOneOfFund() && SecurityToBlock.instance.IsETFSecurity(_security);
        }

        private void InitVisual()
        {
            if (_isInit)
            {
                return;
            }
            Containers.AdjustVisuals(_visual, VisualType.Grid, CurdType.Add);
            _isShow = IsShowSet();
            _isInit = true;
        }

        private void Reset()
        {
            _pushJob?.Stop();
            _pushJob = null;
            _items = new List<TrendReplyDataItem>();
            _visual.listParameter.Clear();
            _visual.DoPlot();
        }

        private async Task RequestAsync()
        {
            Security security = _security;
            DataResponseV2 response = await NewProtocol.DataCenter.RequestTrendV2(207, security, "0", ValuationFields, true);
            if (response == null || response.IsBad || security != _security)
            {
                return;
            }
            _items = new TrendReplyData(response, security.GetTimeConvertArg(false, security)).data ?? new List<TrendReplyDataItem>();
            Plot();
            _pushJob?.Stop();
            _pushJob = NewProtocol.DataCenter.SubscribeTrendV2("trend_push", security, new HashSet<QuoteField>(ValuationFields) { QuoteFields.date_time });
            if (_pushJob != null)
            {
                _pushJob.Pushed += OnPushed;
            }
        }

        private void OnPushed(DataPushJob pushJob, DataResponse response)
        {
            TrendPushDataV2 reply = new TrendPushDataV2(response as DataResponseV2, new ConvertTimeArg());
            if (reply.data.Count == 0 || reply.FullCode != _security)
            {
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (TrendPushDataItemV2 item in reply.data)
                {
                    ValuationLinePoints.Merge(_items, item.date_time, item.field_values);
                }
                Plot();
            }), DispatcherPriority.ApplicationIdle);
        }

        private void Plot()
        {
            _visual.listParameter.Clear();
            if (_isShow && _isInit && IsSupported() && DataProvider?.trendDataCollection != null)
            {
                bool isInAuctionRange = false;
                DateTime auctionStart = default(DateTime);
                GetAuctionStart(DataProvider, _security, ref isInAuctionRange, ref auctionStart);
                PolyLineDataSet points = ValuationLinePoints.From(_items, isInAuctionRange, auctionStart);
                if (!points.IsEmpty)
                {
                    _visual.listParameter.Add(new PolylineParameter
                    {
                        series_pen = Theme.Pens.MakePen(BrushKeys.Gray8),
                        plot_area = Containers.GetPlotAreaData().GetPlotArea(),
                        series_data = points,
                        axis_x = DataProvider.trendDataCollection.GetXAxis(),
                        axis_y = DataProvider.trendDataCollection.GetYAxis()
                    });
                }
            }
            _visual.DoPlot();
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>(ValuationFields);
        }

        public void RegistComponent()
        {
            InitVisual();
        }

        public void RemoveComponent()
        {
            _pushJob?.Stop();
            ConsoleCommands.ShowValuationLineCommand.command_binding.Executed -= OnShowCommand;
            if (_isInit)
            {
                Containers.AdjustVisuals(_visual, VisualType.Grid, CurdType.Remove);
                _isInit = false;
            }
        }
    }

    /// <summary>
    /// The valuation line's points: one per minute with a valuation (no value, NaN or 0 is no valuation); while the
    /// auction is on, the minutes after its start are left out, as the underlying-stock line does.
    /// </summary>
    public static class ValuationLinePoints
    {
        public static PolyLineDataSet From(IEnumerable<TrendReplyDataItem> items, bool isInAuctionRange, DateTime auctionStart)
        {
            var set = new PolyLineDataSet();
            foreach (TrendReplyDataItem item in items.OrderBy(it => it.date_time))
            {
                if (isInAuctionRange && auctionStart != DateTime.MinValue && item.date_time > auctionStart)
                {
                    continue;
                }
                double value = Value(item.field_values);
                if (!double.IsNaN(value))
                {
                    set.Points.Add(new PolyLinePoint(value, item.date_time));
                }
            }
            return set;
        }

        /// <summary>A pushed valuation goes to its minute (the push's time without seconds): a new minute is added, a held one updated.</summary>
        public static void Merge(List<TrendReplyDataItem> items, DateTime time, Dictionary<QuoteField, FieldValue> values)
        {
            if (double.IsNaN(Value(values)))
            {
                return;
            }
            DateTime minute = time.AddSeconds(-time.Second).AddMilliseconds(-time.Millisecond);
            TrendReplyDataItem held = items.FirstOrDefault(it => it.date_time == minute);
            if (held == null)
            {
                items.Add(new TrendReplyDataItem(minute, new Dictionary<QuoteField, FieldValue>(values), true));
            }
            else
            {
                held.field_values[QuoteFields.YJLX] = values[QuoteFields.YJLX];
            }
        }

        private static double Value(Dictionary<QuoteField, FieldValue> values)
        {
            if (values == null || !values.TryGetValue(QuoteFields.YJLX, out FieldValue field))
            {
                return double.NaN;
            }
            double value = field.ValueAsDouble();
            return value == 0 || value == double.MinValue ? double.NaN : value;
        }
    }
}

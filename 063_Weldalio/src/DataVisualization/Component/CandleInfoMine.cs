using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 信息地雷 on the candle chart: the security's news days (the info-mine history) marked as small
    /// diamonds along the top of the plot area over their day's candle; a click fetches the visible days'
    /// pages once and opens the clicked day's page. Shown while the candle info-mine setting is on.
    /// </summary>
    public class CandleInfoMine : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        private const string ShowSettingKey = "function_set/information/show_informine_candle";

        public ComponentType componentType { get; } = ComponentType.CandleInfoMine;

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public bool IsNeedReverseNotify { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.SecurityChanged,
            EventType.PeriodChanged,
            EventType.YRangeChanged,
            EventType.MasterChartSizeChanged,
            EventType.CandleReplotNotify,
        };

        private Security security = Security.BadSecurity;

        /// <summary>
        /// The news days of the security (null until asked), each with its page once the details came.
        /// </summary>
        private Dictionary<DateTime, string> mineDays;

        private bool detailsLoaded;

        private readonly List<Rectangle> markers = new List<Rectangle>();

        private bool isShown;

        public CandleInfoMine()
        {
            isShown = personal_center.instance.GetValue(ShowSettingKey) == "true";
            ModuleHost.SettingsApplied += OnSettingsApplied;
        }

        private void OnSettingsApplied()
        {
            isShown = personal_center.instance.GetValue(ShowSettingKey) == "true";
            _ = RefreshAsync();
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                if (e is SecurityChangedArgs args && args.NewSecurity != security)
                {
                    security = args.NewSecurity;
                    mineDays = null;
                    detailsLoaded = false;
                }
                ClearMarkers();
                return;
            }
            _ = RefreshAsync();
        }

        private async Task RefreshAsync()
        {
            ClearMarkers();
            if (!isShown || Security.IsNullOrBad(security) || Containers == null || DataProvider?.candleDataCollection == null)
            {
                return;
            }
            if (mineDays == null)
            {
                var asked = security;
                DataResponseV2 response = await NewProtocol.DataCenter.RequestRealtimeInfoMinesHistoryV2(asked);
                if (asked != security || response == null || response.IsBad)
                {
                    return;
                }
                mineDays = new Dictionary<DateTime, string>();
                foreach (var item in new InfoMineReplyData(response).data)
                {
                    mineDays[item.time.Date] = item.url;
                }
                ClearMarkers();
            }
            DrawMarkers();
        }

        private void DrawMarkers()
        {
            var candleData = DataProvider.candleDataCollection;
            var canvas = Containers.GetElementMask().AsCanvas();
            var plot = Containers.GetPlotAreaData();
            var plotArea = plot.GetPlotArea();
            foreach (var day in candleData.GetAllCandleCacheData().Keys.Select(t => t.Date).Distinct().Where(mineDays.ContainsKey))
            {
                double x = candleData.GetMouseXByDatetime(day);
                if (x < plotArea.Left || x > plotArea.Right)
                {
                    continue;
                }
                var marker = new Rectangle
                {
                    Height = 7,
                    Width = 7,
                    Tag = day,
                    RenderTransformOrigin = new System.Windows.Point(0.5, 0.5),
                    RenderTransform = new RotateTransform { Angle = 45 }
                };
                marker.SetResourceReference(Shape.FillProperty, BrushKeys.Cyan6);
                marker.PreviewMouseLeftButtonDown += Marker_PreviewMouseLeftButtonDown;
                Canvas.SetLeft(marker, x + candleData.stickWidth / 2 - marker.Width / 2);
                Canvas.SetTop(marker, plot.TitleBarHeight + 2);
                canvas.Children.Add(marker);
                markers.Add(marker);
            }
        }

        private async void Marker_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (!((sender as Rectangle)?.Tag is DateTime day) || mineDays == null)
            {
                return;
            }
            if (!detailsLoaded)
            {
                var days = DataProvider.candleDataCollection.GetAllCandleCacheData().Keys;
                if (days.Count == 0)
                {
                    return;
                }
                DataResponseV2 response = await NewProtocol.DataCenter.RequestInfoMinesHistoryDetailV2(security, days.First(), days.Last());
                if (response == null || response.IsBad)
                {
                    return;
                }
                foreach (var item in new InfoMineReplyData(response).data)
                {
                    mineDays[item.time.Date] = item.url;
                }
                detailsLoaded = true;
            }
            if (mineDays.TryGetValue(day, out string url) && !string.IsNullOrEmpty(url))
            {
                web_windows_show.trend_informine_instance.show_window(Containers.GetElementMask().AsCanvas(), url, 900, 620);
            }
        }

        private void ClearMarkers()
        {
            var canvas = Containers?.GetElementMask()?.AsCanvas();
            foreach (var marker in markers)
            {
                marker.PreviewMouseLeftButtonDown -= Marker_PreviewMouseLeftButtonDown;
                canvas?.Children.Remove(marker);
            }
            markers.Clear();
        }

        public void RegistComponent()
        {
            ClearMarkers();
        }

        public void RemoveComponent()
        {
            ClearMarkers();
            ModuleHost.SettingsApplied -= OnSettingsApplied;
        }
    }
}

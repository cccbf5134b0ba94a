using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 业绩趋势 plug-in (id PerformanceTrendMT): the daily trend of one figure of the followed security (its P/E, its
    /// price-to-book ratio or its net profit's growth on the year before, <see cref="PerformanceTrendMetric"/>), drawn
    /// as a line over the last <see cref="PerformanceTrendData.DayCount"/> daily candles, with the set the pane stands
    /// for, the figure's name and its last value above it. 076's finance layout sets the set and the figure of each
    /// pane (<see cref="CurPerformanceTrendCategory"/>, <see cref="CurPerformanceTrendMetric"/>). It has
    /// the form of the other one-security plug-ins.
    /// </summary>
    public class PerformanceTrendMTPlugin : MTPluginBase<PerformanceTrendMTOptions, PerformanceTrendMTGeneralSettings, PerformanceTrendMTSecureSettings>, ISecuritySettable
    {
        private readonly TextBlock _header = new TextBlock { Margin = new Thickness(8, 4, 8, 4) };
        private readonly Canvas _canvas = new Canvas { ClipToBounds = true, Margin = new Thickness(8, 0, 8, 4) };
        private readonly Polyline _line = new Polyline { StrokeThickness = 1 };
        private List<KeyValuePair<DateTime, double>> _points = new List<KeyValuePair<DateTime, double>>();
        private Security _security = Security.BadSecurity;
        /// <summary>Counts the requests, so that a reply that a newer request or a stop overtook is dropped.</summary>
        private int _request;

        public override bool isLogicSealMember { get; set; } = true;

        public PerformanceTrendMTPlugin(PluginDirectorBase director, string pluginGuid = "")
            : base(director, pluginGuid)
        {
            _header.SetForegroundKey(BrushKeys.Text);
            _line.SetResourceReference(Shape.StrokeProperty, BrushKeys.DataTrendLine);
            _canvas.Children.Add(_line);
            _canvas.SizeChanged += (s, e) => DrawLine();
            var panel = new DockPanel();
            DockPanel.SetDock(_header, Dock.Top);
            panel.Children.Add(_header);
            panel.Children.Add(_canvas);
            MTPluginContent = panel;
        }

        public PerformanceTrendCategory CurPerformanceTrendCategory
        {
            get => MTOptions.GeneralSettings.Category;
            set
            {
                MTOptions.GeneralSettings.Category = value;
                ShowHeader();
            }
        }

        public PerformanceTrendMetric CurPerformanceTrendMetric
        {
            get => MTOptions.GeneralSettings.Metric;
            set
            {
                if (MTOptions.GeneralSettings.Metric == value)
                {
                    return;
                }
                MTOptions.GeneralSettings.Metric = value;
                RequestTrend();
            }
        }

        public Security Security
        {
            get => _security;
            set
            {
                if (Security.IsNullOrBad(value) || value.Equals(_security))
                {
                    return;
                }
                _security = value;
                RequestTrend();
            }
        }

        public override void StartDataFeed()
        {
            RequestTrend();
        }

        /// <summary>A reply still on its way is dropped.</summary>
        public override void StopDataFeed()
        {
            _request++;
        }

        public override void MarketChanged(string market)
        {
            RequestTrend();
        }

        public override void CastMessage(PluginMessageArgs args)
        {
            if (args is PluginSecurityArgs)
            {
                PluginsManagerCenter.CastToAllBusinesses(args);
            }
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
            if (args is PluginSecurityArgs securityArgs)
            {
                Security = securityArgs.CastSecurity;
            }
        }

        /// <summary>
        /// The figure's daily values come with the security's daily candles (the candle request takes any quote field),
        /// unadjusted, ending today.
        /// </summary>
        private async void RequestTrend()
        {
            var request = ++_request;
            var security = _security;
            var metric = CurPerformanceTrendMetric;
            if (Security.IsNullOrBad(security))
            {
                ShowTrend(new List<KeyValuePair<DateTime, double>>());
                return;
            }
            var field = PerformanceTrendData.FieldOf(metric);
            var replies = await NewProtocol.DataCenter.RequestCandleV2(security, Periods.day, PerformanceTrendData.DayCount, "0",
                new List<QuoteField> { QuoteFields.date_time, field }, new RightArgs { Status = RightStatus.None });
            if (request != _request)
            {
                return;
            }
            ShowTrend(PerformanceTrendData.Points(new CandleReplyDataV2(replies, Periods.day).data, metric));
        }

        private void ShowTrend(List<KeyValuePair<DateTime, double>> points)
        {
            _points = points;
            ShowHeader();
            DrawLine();
        }

        /// <summary>The set's name, the figure's name, and its last value with its day.</summary>
        private void ShowHeader()
        {
            var text = CurPerformanceTrendCategory + "  " + PerformanceTrendData.FieldOf(CurPerformanceTrendMetric).DisplayName;
            if (_points.Count > 0)
            {
                var last = _points[_points.Count - 1];
                text += string.Format("  {0:0.##}  {1:yyyy-MM-dd}", last.Value, last.Key);
            }
            _header.Text = text;
        }

        /// <summary>
        /// The days spread evenly across the width; the lowest value at the bottom, the highest at the top (a flat
        /// trend runs through the middle).
        /// </summary>
        private void DrawLine()
        {
            var line = new PointCollection();
            double width = _canvas.ActualWidth, height = _canvas.ActualHeight;
            if (_points.Count > 0 && width > 0 && height > 0)
            {
                double min = _points.Min(p => p.Value), max = _points.Max(p => p.Value);
                double step = _points.Count > 1 ? width / (_points.Count - 1) : 0;
                for (int i = 0; i < _points.Count; i++)
                {
                    double y = max > min ? height - (_points[i].Value - min) / (max - min) * height : height / 2;
                    line.Add(new Point(i * step, y));
                }
            }
            _line.Points = line;
        }
    }
}

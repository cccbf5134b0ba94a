using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The history trend (历史分时) that 041's NewHistoryTrendManager opens in its window
    /// (WidgetKeys.NewHistoryTrend) when a day candle is double-clicked: that day's intraday trend
    /// of the security, drawn by a trend chart group asked for the day (IHistoryTrendOverlap), with
    /// the manager's indicators. Page Up and Page Down step through the chart's days (AllDates).
    /// </summary>
    public class NewHistoryTrendWidget : Widget, ISecuritySettable, ITrendPlaybackDate, INewHistoryTrendDate, INewHistoryTrendOverlap
    {
        private readonly TrendChartGroup _chart_group;
        private readonly TextBlock _title = new TextBlock { Margin = new Thickness(10, 4, 10, 4) };
        private List<DateTime> _all_dates = new List<DateTime>();
        private Security _security = Security.BadSecurity;
        private DateTime _play_date;
        private bool _show_pending;

        public NewHistoryTrendWidget(ViewableModule module) : base(module)
        {
            _chart_group = new TrendChartGroup(module);
            _chart_group.InitFloatMask();
            _chart_group.is_have_cross_line = true;
            _chart_group.InitializeLayout();
            _chart_group.AllIndicatorKeys = NewHistoryTrendManager.Instance.AllIndicatorKeys;
            _chart_group.ShowIndicatorKeys = NewHistoryTrendManager.Instance.SelectedIndicators.ToHashSet();
            _title.SetForegroundKey(BrushKeys.Gray8);

            var dock = new DockPanel();
            dock.AddChild(_title, Dock.Top);
            dock.Children.Add(_chart_group);
            Content = dock;
            PreviewKeyDown += OnPreviewKeyDown;
        }

        /// <summary>
        /// The security shown; a bad security is not shown.
        /// </summary>
        public Security Security
        {
            get => _security;
            set
            {
                if (Security.IsNullOrBad(value))
                    return;
                _security = value;
                ScheduleShow();
            }
        }

        /// <summary>
        /// The day shown.
        /// </summary>
        public DateTime PlayDate
        {
            get => _play_date;
            set
            {
                _play_date = value.Date;
                ScheduleShow();
            }
        }

        /// <summary>
        /// The days that Page Up and Page Down step through.
        /// </summary>
        public List<DateTime> AllDates
        {
            get => _all_dates;
            set => _all_dates = value ?? new List<DateTime>();
        }

        /// <summary>
        /// An overlap on the stock or futures chart: the chart group switches its day average and
        /// five-day lines.
        /// </summary>
        public void RaiseOverlapEvent(EventArgs e)
        {
            _chart_group.RaiseNotifyCustomizedEvent(EventType.HistoryTrendOverlapNotify, e);
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            int step = e.Key == Key.PageUp ? -1 : e.Key == Key.PageDown ? 1 : 0;
            if (step == 0)
                return;
            e.Handled = true;
            var day = NewHistoryTrendDates.Step(_all_dates, _play_date, step);
            if (day != _play_date)
                PlayDate = day;
        }

        /// <summary>
        /// The manager sets the security, day and days one after another: they are shown once.
        /// </summary>
        private void ScheduleShow()
        {
            if (_show_pending)
                return;
            _show_pending = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _show_pending = false;
                Show();
            }));
        }

        private void Show()
        {
            if (Security.IsNullOrBad(_security) || _play_date == default(DateTime))
                return;
            _title.Text = Languages.GetCurrentLanguageText("历史分时") + " - " + _play_date.ToString(@"yyyy\/MM\/dd") + " "
                + CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(_play_date.DayOfWeek) + "  PageUp/PageDown";
            _chart_group.OnHistoryStatusChanged(new HistoryTrendEventArgs
            {
                IsHistoryTrend = true,
                HistoryDate = _play_date,
                CurrentSecurity = _security,
                IsLatestDay = _all_dates.Count > 0 && _all_dates.Max().Date == _play_date
            });
            if (Equals(_chart_group.Security, _security))
                _chart_group.RestartDataFeed();
            else
                _chart_group.Security = _security;
        }
    }
}

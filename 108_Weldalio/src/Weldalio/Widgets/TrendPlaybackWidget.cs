using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context.Misc;
using Weldalio.Core;
using TradeHistroyDataItem = Weldalio.Context.Misc.TradeHistroyDataItem;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The trend playback that TrendPlaybackManager opens in its window (WidgetKeys.TrendPlayback):
    /// a security's trading day played back in time. The progress bar (TrendPlaybackProgressBar)
    /// runs the play time over the day's sessions; the widget fetches the day's trend details
    /// (TrendDetailsDataCache) when the bar asks, and shows the price, volume and order book as
    /// they stood at the play time.
    /// </summary>
    public class TrendPlaybackWidget : Widget, ISecuritySettable, ITrendPlaybackDate
    {
        private const string BratenorName = "分时回放";
        private readonly TrendPlaybackProgressBar _progress_bar;
        private readonly TextBlock _title = new TextBlock { Margin = new Thickness(10, 6, 10, 6) };
        private readonly Dictionary<QuoteField, TextBlock> _values = new Dictionary<QuoteField, TextBlock>();
        private IList<TradeHistroyDataItem> _data = new List<TradeHistroyDataItem>();
        private Security _security = Security.BadSecurity;
        private DateTime _play_date;
        private int _request_count;

        public TrendPlaybackWidget(ViewableModule module) : base(module)
        {
            _progress_bar = new TrendPlaybackProgressBar(TrendPlaybackManager.Instance.State, BratenorName)
            {
                IsShowAution = TrendPlaybackManager.Instance.State.IsShowAution
            };
            _progress_bar.RequestTrendDetailsData += status => RequestData(status);
            _progress_bar.CurTimeChanged += (sender, code, time) => ShowAt(time);
            _title.SetForegroundKey(BrushKeys.Gray8);

            var grid = new Grid { Margin = new Thickness(10, 0, 10, 6) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            foreach (var row in TrendPlaybackSnapshot.Rows)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var label = new TextBlock { Text = GetCurrentLanguageText(row.Value), Margin = new Thickness(0, 2, 20, 2) };
                label.SetForegroundKey(BrushKeys.Gray8);
                var value = new TextBlock { Margin = new Thickness(0, 2, 0, 2), HorizontalAlignment = HorizontalAlignment.Right };
                value.SetForegroundKey(BrushKeys.Text);
                grid.AddChild(label, 0, grid.RowDefinitions.Count - 1);
                grid.AddChild(value, 1, grid.RowDefinitions.Count - 1);
                _values[row.Key] = value;
            }

            var dock = new DockPanel();
            dock.AddChild(_progress_bar, Dock.Bottom);
            dock.AddChild(_title, Dock.Top);
            dock.Children.Add(new ScrollViewer { Content = grid, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = dock;
        }

        /// <summary>
        /// Another security plays the same date; a bad security is not played.
        /// </summary>
        public Security Security
        {
            get => _security;
            set
            {
                if (value == null || value == Security.BadSecurity || value == _security)
                    return;
                _security = value;
                _progress_bar.Security = value;
                Reload();
            }
        }

        /// <summary>
        /// The day played; DateTime.MinValue (a new window from the chart's menu) plays the
        /// security's current trade date.
        /// </summary>
        public DateTime PlayDate
        {
            get => _play_date;
            set
            {
                var date = value == DateTime.MinValue && _security != Security.BadSecurity
                    ? TrendDetailsDataCache.instance.GetDateTime(_security, string.Empty)
                    : value.Date;
                if (date == DateTime.MinValue || date == _play_date)
                    return;
                _play_date = date;
                _progress_bar.PlayDate = date;
                Reload();
            }
        }

        /// <summary>
        /// A new security or date: the old day's details go and the new day's are fetched to show.
        /// </summary>
        private void Reload()
        {
            _data = new List<TradeHistroyDataItem>();
            _progress_bar.ClearLastDataTime();
            ShowAt(DateTime.MinValue);
            RequestData(TrendDataReplyStatus.NomalRequest);
        }

        /// <summary>
        /// Fetches the play date's trend details; the bar waits in the given state until they come,
        /// then plays on to the last detail (or says that the date has none). A reply to an
        /// earlier security or date is dropped.
        /// </summary>
        private async void RequestData(TrendDataReplyStatus status)
        {
            if (_security == Security.BadSecurity || _play_date == default(DateTime))
                return;
            int request = ++_request_count;
            _progress_bar.UpdateEnabled(status);
            var reply = await TrendDetailsDataCache.instance.RequestData(_security, _play_date);
            if (request != _request_count)
                return;
            _data = reply?.data ?? new List<TradeHistroyDataItem>();
            if (_data.Count == 0)
            {
                _progress_bar.UpdateEnabled(TrendDataReplyStatus.NoResult);
                return;
            }
            _progress_bar.LastDataTime = _data[_data.Count - 1].date_time;
            _progress_bar.UpdateEnabled(TrendDataReplyStatus.AllReady);
        }

        private void ShowAt(DateTime time)
        {
            var item = TrendPlaybackSnapshot.At(_data, time);
            _title.Text = _security == Security.BadSecurity ? string.Empty
                : _security.Code + "  " + (item != null ? item.date_time : time).ToString("yyyy-MM-dd HH:mm:ss");
            foreach (var pair in _values)
                pair.Value.Text = TrendPlaybackSnapshot.Text(item, pair.Key);
        }

        public override void Dispose()
        {
            _request_count++;
            _progress_bar.StopPlay();
            base.Dispose();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Weldalio.Core;
using Weldalio.DataVisualization;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The K-line tab of the data-export dialog that DataExportWidget opens for the chart's export
    /// command: the candles of the security, period and price adjustment the chart showed, between
    /// two dates (at first the chart's first and last candle), written to a CSV or text file.
    /// </summary>
    public class CandleDataExportControl : UserControl
    {
        public Security Security { get; set; } = Security.BadSecurity;

        public string SecurityName { get; set; }

        public Period KLinePeriod { get; set; }

        public DateTime FirstKLine { get; set; }

        public DateTime LastKLine { get; set; }

        public RightArgs RightOpt { get; set; }

        private readonly TextBlock _title = new TextBlock { Margin = new Thickness(10, 10, 10, 0) };
        private readonly DatePicker _begin = new DatePicker { Width = 140, Margin = new Thickness(5, 0, 15, 0) };
        private readonly DatePicker _end = new DatePicker { Width = 140, Margin = new Thickness(5, 0, 5, 0) };
        private readonly TextBlock _status = new TextBlock { Margin = new Thickness(10), TextWrapping = TextWrapping.Wrap };

        public CandleDataExportControl()
        {
            var range = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(10) };
            range.Children.Add(new TextBlock { VerticalAlignment = VerticalAlignment.Center, Text = Languages.GetCurrentLanguageText("起始时间") });
            range.Children.Add(_begin);
            range.Children.Add(new TextBlock { VerticalAlignment = VerticalAlignment.Center, Text = Languages.GetCurrentLanguageText("结束时间") });
            range.Children.Add(_end);
            var export = new Button { Content = Languages.GetCurrentLanguageText("导出"), Width = 80, Height = 26, Margin = new Thickness(10, 0, 10, 0), HorizontalAlignment = HorizontalAlignment.Left };
            export.Click += OnExportClick;
            var panel = new StackPanel();
            panel.Children.Add(_title);
            panel.Children.Add(range);
            panel.Children.Add(export);
            panel.Children.Add(_status);
            Content = panel;
            // The caller sets the properties after the constructor, so the view takes them when shown.
            Loaded += (sender, e) =>
            {
                _title.Text = $"{SecurityName} {Security?.Code}";
                _begin.SelectedDate = FirstKLine.Date;
                _end.SelectedDate = LastKLine.Date;
            };
        }

        private async void OnExportClick(object sender, RoutedEventArgs e)
        {
            var begin = _begin.SelectedDate ?? FirstKLine.Date;
            var end = (_end.SelectedDate ?? LastKLine.Date).AddDays(1).AddTicks(-1);
            if (Security.IsNullOrBad(Security) || begin > end)
            {
                _status.Text = Languages.GetCurrentLanguageText("没有可导出的数据");
                return;
            }
            var dialog = new SaveFileDialog
            {
                Filter = "CSV (*.csv)|*.csv|TXT (*.txt)|*.txt",
                FileName = $"{Security.Code}_{begin:yyyyMMdd}_{end:yyyyMMdd}",
            };
            if (dialog.ShowDialog(Window.GetWindow(this)) != true)
            {
                return;
            }
            var handler = new CandleDataHandler { curSecurity = Security, KlinePeriod = KLinePeriod };
            if (RightOpt != null)
            {
                handler.RightOpt = RightOpt;
            }
            await handler.RequestFrontCandleData(Security, begin);
            var separator = dialog.FilterIndex == 2 ? "\t" : ",";
            var lines = CandleDataExport.ToLines(handler.GetAllCandleCacheData(), begin, end, separator, text => Languages.GetCurrentLanguageText(text));
            File.WriteAllLines(dialog.FileName, lines, Encoding.UTF8);
            _status.Text = $"{Languages.GetCurrentLanguageText("已导出")} {lines.Count - 1}: {dialog.FileName}";
        }
    }

    /// <summary>
    /// The lines of a K-line export: a header, then one line per candle between begin and end (in
    /// date order): its time, open, high, low, close, volume and amount; a value the reply lacks
    /// stays empty.
    /// </summary>
    public static class CandleDataExport
    {
        private static readonly QuoteField[] Columns =
        {
            QuoteFields.open, QuoteFields.high, QuoteFields.low, QuoteFields.close,
            QuoteFields.transaction_volume, QuoteFields.transaction_amount
        };

        private static readonly string[] Headers = { "时间", "开盘", "最高", "最低", "收盘", "成交量", "成交额" };

        public static List<string> ToLines(IDictionary<DateTime, Dictionary<Field, FieldValue>> rows, DateTime begin, DateTime end, string separator, Func<string, string> translate)
        {
            var lines = new List<string> { string.Join(separator, Headers.Select(translate)) };
            foreach (var row in rows.Where(r => r.Key >= begin && r.Key <= end).OrderBy(r => r.Key))
            {
                // Day and longer candles carry no time of day.
                var time = row.Key.ToString(row.Key.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                var values = Columns.Select(field => row.Value.TryGetValue(field, out var value) && !value.IsBad
                    ? value.ValueAsDouble().ToString(CultureInfo.InvariantCulture) : "");
                lines.Add(time + separator + string.Join(separator, values));
            }
            return lines;
        }
    }
}

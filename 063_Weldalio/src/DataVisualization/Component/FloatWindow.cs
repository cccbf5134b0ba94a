using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Jalsavan.Sdk.AppService;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 十字光标浮窗: while the cross line stands on the chart, a small window over the chart group shows
    /// the values at the cross line's time (the candle's open, high, low, close, volume and amount; on the
    /// trend chart the minute's price, change, average, volume and amount), on the side away from the
    /// mouse. It shows while the chart settings' cross float (CrossFloat) is on; where dragging is allowed
    /// (the constructor's flag and the drag menu item's setting), the window can be dragged to stay put.
    /// </summary>
    public class FloatWindow : IChartFunction, IFloatWindow
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.FloatWindow;

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public bool IsNeedReverseNotify { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// The family of the chart the window floats over.
        /// </summary>
        public ChartFamily ChartFamily { get; set; }

        public List<EventType> NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.CrossTimeChanged,
            EventType.HideCrossLine,
            EventType.MouseLeave,
            EventType.SecurityChanged,
            EventType.AllowFloatWinDragSetNotify,
            EventType.AllowFloatWinIinDragSetNotify,
        };

        private readonly bool isAllowDragFloat;

        private Grid parentGrid;

        private readonly StackPanel rows = new StackPanel() { Margin = new Thickness(4) };

        private readonly Border window = new Border() { BorderThickness = new Thickness(1), Visibility = Visibility.Collapsed, VerticalAlignment = VerticalAlignment.Top };

        /// <summary>
        /// The window was dragged: it stays where it was put until the chart's security changes.
        /// </summary>
        private bool isPlaced;

        private Point dragStart;

        public FloatWindow(bool isAllowDragFloat)
        {
            this.isAllowDragFloat = isAllowDragFloat;
            window.Child = rows;
            window.SetBackgroundKey(BrushKeys.F1);
            window.SetBorderBrushKey(BrushKeys.L3);
            window.MouseLeftButtonDown += Window_MouseLeftButtonDown;
            window.MouseMove += Window_MouseMove;
            window.MouseLeftButtonUp += (s, e) => window.ReleaseMouseCapture();
        }

        public Grid ParentGrid
        {
            set
            {
                parentGrid?.Children.Remove(window);
                parentGrid = value;
                parentGrid?.Children.Add(window);
            }
        }

        public Canvas CrossLineMaskCanvas { set; private get; }

        private bool CanDrag => isAllowDragFloat && TrendConfig.DragFloatWindow;

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            switch (type)
            {
                case EventType.CrossTimeChanged:
                    if (e is CrossDateChangedArgs args)
                    {
                        Show(args);
                    }
                    break;
                case EventType.AllowFloatWinDragSetNotify:
                case EventType.AllowFloatWinIinDragSetNotify:
                    if (e is BoolArgs boolArgs && !boolArgs.IsTrue)
                    {
                        isPlaced = false;
                    }
                    break;
                case EventType.SecurityChanged:
                    isPlaced = false;
                    window.Visibility = Visibility.Collapsed;
                    break;
                default:
                    window.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private void Show(CrossDateChangedArgs args)
        {
            if (parentGrid == null || DataProvider == null || !ConfigAccessor.Get<ChartShowConfig>().CrossFloat.CrossFloatStatus)
            {
                window.Visibility = Visibility.Collapsed;
                return;
            }
            var values = GetValues(args.time);
            if (values.Count == 0)
            {
                window.Visibility = Visibility.Collapsed;
                return;
            }
            rows.Children.Clear();
            AddRow(string.Empty, args.time.ToString(DataProvider.IsCandle ? "yyyy-MM-dd" : "HH:mm"));
            foreach (var pair in values)
            {
                AddRow(pair.Key.GetFieldDisplayName(), pair.Value);
            }
            if (!isPlaced)
            {
                // The window stands on the side away from the mouse, so it does not cover the cross line.
                bool mouseOnLeft = args.MouseX < parentGrid.ActualWidth / 2;
                window.HorizontalAlignment = mouseOnLeft ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                window.Margin = new Thickness(4, Containers?.GetPlotAreaData()?.TitleBarHeight ?? 0, 4, 0);
            }
            window.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The shown values at the time: the candle's, else the trend minute's.
        /// </summary>
        private List<KeyValuePair<Field, string>> GetValues(DateTime time)
        {
            var values = new List<KeyValuePair<Field, string>>();
            if (DataProvider.candleDataCollection != null)
            {
                string digit = DataProvider.candleDataCollection.GetDigit();
                if (DataProvider.candleDataCollection.GetAllCandleCacheData().TryGetValue(time, out var candle))
                {
                    foreach (var field in new[] { QuoteFields.open, QuoteFields.high, QuoteFields.low, QuoteFields.close })
                    {
                        values.Add(new KeyValuePair<Field, string>(field, Format(candle, field, digit)));
                    }
                    values.Add(new KeyValuePair<Field, string>(QuoteFields.transaction_volume, Format(candle, QuoteFields.transaction_volume, "F0")));
                    values.Add(new KeyValuePair<Field, string>(QuoteFields.transaction_amount, Format(candle, QuoteFields.transaction_amount, "F0")));
                }
            }
            else if (DataProvider.trendDataCollection != null && DataProvider.trendDataCollection.GetFloatWindowDic() is Dictionary<DateTime, FloatWindowDataSet> dic
                && dic.TryGetValue(time, out var minute))
            {
                string digit = DataProvider.trendDataCollection.GetDigit();
                values.Add(new KeyValuePair<Field, string>(QuoteFields.latest, minute.lastest_price.ToString(digit)));
                values.Add(new KeyValuePair<Field, string>(QuoteFields.rise_amount, minute.rise_and_fall.ToString(digit)));
                values.Add(new KeyValuePair<Field, string>(QuoteFields.rise_percentage, minute.rise_precent.ToString("F2") + "%"));
                values.Add(new KeyValuePair<Field, string>(QuoteFields.average_price, minute.average_price.ToString(digit)));
                values.Add(new KeyValuePair<Field, string>(QuoteFields.transaction_volume, minute.transaction_volume.ToString("F0")));
                values.Add(new KeyValuePair<Field, string>(QuoteFields.transaction_amount, minute.transaction_amount.ToString("F0")));
            }
            return values;
        }

        private static string Format(Dictionary<Field, FieldValue> row, QuoteField field, string format)
        {
            return row.TryGetValue(field, out FieldValue value) && !value.IsBad ? value.ValueAsDouble().ToString(format) : "--";
        }

        private void AddRow(string name, string value)
        {
            var row = new DockPanel() { LastChildFill = true };
            var label = new TextBlock() { Text = name, Margin = new Thickness(0, 0, 8, 0) };
            label.SetForegroundKey(BrushKeys.C3);
            var text = new TextBlock() { Text = value, TextAlignment = TextAlignment.Right };
            text.SetForegroundKey(BrushKeys.C1);
            row.Children.Add(label);
            row.Children.Add(text);
            rows.Children.Add(row);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!CanDrag || parentGrid == null)
            {
                return;
            }
            dragStart = e.GetPosition(parentGrid);
            window.CaptureMouse();
            e.Handled = true;
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (!window.IsMouseCaptured || parentGrid == null)
            {
                return;
            }
            var point = e.GetPosition(parentGrid);
            var margin = window.Margin;
            double dx = point.X - dragStart.X;
            // A right-aligned window moves by its right margin.
            window.Margin = window.HorizontalAlignment == HorizontalAlignment.Right
                ? new Thickness(margin.Left, margin.Top + point.Y - dragStart.Y, margin.Right - dx, margin.Bottom)
                : new Thickness(margin.Left + dx, margin.Top + point.Y - dragStart.Y, margin.Right, margin.Bottom);
            dragStart = point;
            isPlaced = true;
        }

        public void RegistComponent()
        {
            isPlaced = false;
            window.Visibility = Visibility.Collapsed;
        }

        public void RemoveComponent()
        {
            window.Visibility = Visibility.Collapsed;
            ParentGrid = null;
        }
    }
}

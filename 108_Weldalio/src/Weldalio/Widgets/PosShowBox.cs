/*
 * Builds a small themed box of labels that sums up one futures position, resting order or stop
 * order on the chart. One of the three Init methods fills the text and stores the group's main
 * chart. Only after that can SetShowBoxLeftMargin place the box inside the plot area; SetTopMargin
 * sets its vertical position. The box starts hidden. Its width follows the labels' measured
 * widths, and the right-side placement relies on that width.
 */
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using Keys = Weldalio.UI.BrushKeys;


namespace Weldalio.Widgets
{


    class PosShowBox : UserControl
    {
        private Chart _linkChart;

        private StackPanel panel;
        private Label detailLabel;
        private Label profitLabel;
        private Label labelMoNi;

        internal PosShowBox()
        {
            panel = new StackPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Orientation = Orientation.Horizontal,
            };
            detailLabel = new Label()
            {
                Padding = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Stretch,
            };
            profitLabel = new Label()
            {
                Padding = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Stretch,
            };
            // Shown only for items whose IsMoNi flag is set; otherwise collapsed and left out of
            // the width.
            labelMoNi = new Label()
            {
                Content = "模拟 ",
                Visibility = Visibility.Collapsed,
                Padding = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Stretch,
            };

            BorderThickness = new Thickness(1);
            ContentControlExtension.SetBorderBrushKey(this, Keys.L2);
            UserControlExtension.SetBackgroundKey(this, Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(Keys.F2, Weldalio.UI.OpacityKeys.Opacity7));
            ContentControlExtension.SetForegroundKey(this, Keys.C2);

            Content = panel;

            detailLabel.FontSize = 10;
            profitLabel.FontSize = 10;
            labelMoNi.FontSize = 10;

            ContentControlExtension.SetBackgroundKey(detailLabel, Keys.Transparent);
            ContentControlExtension.SetBackgroundKey(profitLabel, Keys.Transparent);
            ContentControlExtension.SetBackgroundKey(labelMoNi, Keys.Transparent);

            labelMoNi.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#27C2EF"));

            panel.Children.Add(labelMoNi);
            panel.Children.Add(detailLabel);
            panel.Children.Add(profitLabel);

            Visibility = Visibility.Hidden;
            Focusable = false;

            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;

            // These sizes hold only until the labels are first measured; fitWidth then replaces
            // Width.
            Height = 16;
            Width = 180;

            SizeChangedEventHandler fitWidth = (sender, e) =>
            {
                // Sums the visible labels plus 2 for the 1-pixel border on each side. For example,
                // 120 + 40 with the MoNi label collapsed gives 162.
                Width = detailLabel.ActualWidth + profitLabel.ActualWidth + (labelMoNi.Visibility == Visibility.Visible ? labelMoNi.ActualWidth : 0) + 2;
            };
            detailLabel.SizeChanged += fitWidth;
            profitLabel.SizeChanged += fitWidth;
            labelMoNi.SizeChanged += fitWidth;

        }

        /// <summary>
        /// PosSide "L" selects the first side label and any other value the second. Cost and
        /// floating profit are rounded to 3 decimals, so 12.34567 shows as 12.346.
        /// </summary>
        public void InitPosition(FuturePosition position, ChartGroupWidget chartGroup)
        {
            _linkChart = chartGroup.get_main_chart as Chart;

            labelMoNi.Visibility = position.IsMoNi ? Visibility.Visible : Visibility.Collapsed;

            detailLabel.Content = string.Format("{0}手{1}单  {2}", position.Volumn, position.PosSide.Equals("L") ? "多" : "空", Math.Round(position.Cost, 3));

            string type = string.Empty;
            // The profit colour follows the sign: negative uses DataFall, zero uses the neutral
            // C2, positive uses DataRise.
            if (position.ProfitFloat < 0)
            {
                type = Weldalio.UI.BrushKeys.DataFall;
            }
            else if (position.ProfitFloat == 0)
            {
                type = Weldalio.UI.BrushKeys.C2;
            }
            else if (position.ProfitFloat > 0)
            {
                type = Weldalio.UI.BrushKeys.DataRise;
            }

            ContentControlExtension.SetForegroundKey(profitLabel, type);
            profitLabel.Content = " " + Math.Round(position.ProfitFloat, 3).ToString();
        }

        /// <summary>
        /// Unlike InitPosition, this sets only the detail text; profitLabel keeps whatever it last
        /// showed.
        /// </summary>
        public void InitResting(FutureRestingOrder resting, ChartGroupWidget chartGroup)
        {
            _linkChart = chartGroup.get_main_chart as Chart;

            labelMoNi.Visibility = resting.IsMoNi ? Visibility.Visible : Visibility.Collapsed;

            string posSide = "多";
            // The displayed side depends on both fields: for Direction "K", PosSide "B" gives the
            // first label; for any other direction the mapping flips.
            if (resting.Direction.Equals("K"))
            {
                posSide = resting.PosSide.Equals("B") ? "多" : "空";
            }
            else
            {
                posSide = resting.PosSide.Equals("B") ? "空" : "多";
            }

            detailLabel.Content = string.Format("{0}手{1}{2}  {3}", resting.Volumn, resting.Direction.Equals("K") ? "开" : "平", posSide, resting.Price);
        }

        public void InitStop(FutureStopOrder stop, ChartGroupWidget chartGroup)
        {
            _linkChart = chartGroup.get_main_chart as Chart;

            labelMoNi.Visibility = stop.IsMoNi ? Visibility.Visible : Visibility.Collapsed;

            // StopType "P" selects the first label; every other type gets the second.
            detailLabel.Content = string.Format("{0}手{1}  {2}", stop.Volumn, stop.StopType.Equals("P") ? "止盈" : "止损", stop.Price);
        }

        // 设置提示框的坐标
        // 提示框的左边距(股票图表根据当前时间判断显示在左边还是右边)
        public void SetShowBoxLeftMargin(double parentWidth, chart_family family)
        {
            // Non-stock families always place the box on the left.
            bool left = true;
            if (family == chart_family.Stock)
            {

                // Convert.ToDateTime on a time-only string yields that time on today's date, so
                // the comparison uses only the local time of day.
                DateTime middayBreak = Convert.ToDateTime("11:30");
                DateTime marketClose = Convert.ToDateTime("15:00");
                // 11:30 - 15:00 显示在左侧, 其余时间显示在右侧
                left = middayBreak.CompareTo(DateTime.Now) < 0 && !(marketClose.CompareTo(DateTime.Now) < 0);
            }
            SetLeftMargin(left, parentWidth);
        }

        // 左边显示还是右边
        private void SetLeftMargin(bool left, double parentWidth)
        {
            // Before any Init call there is no chart, so the margin stays unchanged.
            if (_linkChart == null) return;
            var margin = Margin;
            // 计算左边距
            margin.Left = left ? _linkChart.canvas.plot_area.Left + 2 : _linkChart.canvas.plot_area.Right - Width - 6;

            Margin = margin;
        }

        // 设置提示框的上边坐标
        public void SetTopMargin(double mouseY)
        {
            var margin = Margin;

            // 上边框(显示在鼠标上方)
            margin.Top = mouseY - Height - 1;
            Margin = margin;
        }

    }
}

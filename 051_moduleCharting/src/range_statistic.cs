/*
 * Builds two parts of a range-statistics panel in code. One is a caption bar with a title and a
 * close button that also drags its window; the other shows the start and end of the selected range
 * plus its period count. Both lay out their children in the constructor and use theme resource
 * keys for fonts, borders and backgrounds. set_data fills the time block from a
 * base_statistic_data and picks a time format by period.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

namespace Module.Charting
{
    // 区间统计控件 标题条
    public class RangeStatisticCaptionBar : UserControl
    {
        /// <summary>
        /// Public, so the title text and the close button can be reached from outside the bar.
        /// </summary>
        public DockPanel dock_panel = new DockPanel();
        public Label title_label = new Label() { Padding = new Thickness(6, 3, 6, 3) };
        public SystemButtonGroup sys_group = new SystemButtonGroup();
        public SystemButton close_button = new SystemButton() { ButtonType = SystemButtonType.Close, MinHeight = 24, MinWidth = 24 };
        public RangeStatisticCaptionBar()
        {
            title_label.SetFontSizeKey("FontSize.Smaller");
            Height = 32;
            // With LastChildFill off, the title label, which is added last, keeps its natural
            // width instead of stretching across the bar.
            dock_panel.LastChildFill = false;
            Content = dock_panel;

            // A single space gives the empty label a line of text height before a real title is
            // set.
            title_label.Content = " ";
            close_button.SetFontSizeKey("FontSize.Normal");
            // The close button is added before the title so it docks to the right edge first.
            dock_panel.Children.Add(close_button);
            DockPanel.SetDock(close_button, Dock.Right);

            dock_panel.Children.Add(title_label);
            DockPanel.SetDock(title_label, Dock.Left);
            this.MouseDown += on_mouse_down;
        }

        /// <summary>
        /// Dragging the bar moves the window, but only when the host window is a WeldalioWindow.
        /// </summary>
        private void on_mouse_down(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is down, so other buttons are ignored.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                var window = Window.GetWindow(sender as DependencyObject) as WeldalioWindow;
                if (window != null)
                {
                    window.DragMove();
                }
            }
        }

        /// <summary>
        /// Builds a borderless, transparent, non-focusable button with the given padding and image
        /// as content.
        /// </summary>
        private Button make_system_button(Thickness padding, FrameworkElement image)
        {
            return new Button() { Padding = padding, Content = image, Background = System.Windows.Media.Brushes.Transparent
                , BorderThickness = new Thickness(0), Focusable = false };
        }
    }

    // 区间统计控件 选择区间的日期
    public class RangeStatisticTime : UserControl
    {
        System.Windows.Controls.Grid grid;
        Label start_timer;
        Label end_timer;
        Label count_result; // 共 N 个交易日
        public RangeStatisticTime()
        {
            // Labels go in column 0, the times in column 1, and the count in column 2 spanning
            // both rows; columns 0 and 1 are fixed at 65 and 89 pixels.
            grid = new System.Windows.Controls.Grid() { Margin = new Thickness(0, 3, 0, 3)};
            start_timer = new Label() { BorderThickness = new Thickness(1), Margin = new Thickness(2), VerticalContentAlignment = VerticalAlignment.Center };
            end_timer = new Label() { BorderThickness = new Thickness(1), Margin = new Thickness(2), VerticalContentAlignment = VerticalAlignment.Center };
            count_result = new Label() { Width = 74, Height = 46, BorderThickness = new Thickness(1), VerticalContentAlignment = VerticalAlignment.Center
                , HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center };
            // Only a bottom border line separates this block from what follows it.
            var border = new Border() { BorderThickness = new Thickness(0, 0, 0, 1) };
            border.SetBorderBrushKey("Brush.Bar");
            Content = border;
            grid.set_grid_column_row(3, 2);
            grid.ColumnDefinitions[0].Width = new GridLength(65, GridUnitType.Pixel);
            grid.ColumnDefinitions[1].Width = new GridLength(89, GridUnitType.Pixel);
            border.Child = grid;
            Label label_begin_time = new Label() { Content = "起始时间", Padding = new Thickness(6, 3, 6, 3) };
            label_begin_time.SetFontSizeKey("FontSize.Smaller");
            Label label_end_time = new Label() { Content = "终止时间", Padding = new Thickness(6, 3, 6, 3) };
            label_end_time.SetFontSizeKey("FontSize.Smaller");
            start_timer.SetBorderBrushKey("Brush.Bar");
            end_timer.SetBorderBrushKey("Brush.Bar");
            count_result.SetBackgroundKey("Brush.Bar");
            grid.Children.Add(label_begin_time);
            grid.Children.Add(label_end_time);
            grid.Children.Add(start_timer);
            grid.Children.Add(end_timer);
            grid.Children.Add(count_result);
            Grid.SetRow(label_end_time, 1);
            Grid.SetColumn(start_timer, 1);
            Grid.SetColumn(end_timer, 1);
            Grid.SetRow(end_timer, 1);
            Grid.SetColumn(count_result, 2);
            Grid.SetRowSpan(count_result, 2);
            start_timer.SetFontSizeKey("FontSize.Smaller");
            end_timer.SetFontSizeKey("FontSize.Smaller");
            count_result.SetFontSizeKey("FontSize.Smaller");
        }
        public void set_data(base_statistic_data data)
        {
            // Intraday data (trend or minute periods) shows month, day, hour and minute; every
            // other period shows the full year-month-day date.
            if (data.period == Periods.trend || data.period.IsMinute)
            {
                start_timer.Content = data.start_timer.ToString("MM-dd HH:mm");
                end_timer.Content = data.end_timer.ToString("MM-dd HH:mm");
            }
            else
            {
                start_timer.Content = data.start_timer.ToString("yyyy-MM-dd");
                end_timer.Content = data.end_timer.ToString("yyyy-MM-dd");
            }
            // The count goes on a second line, indented with spaces under its caption.
            count_result.Content = "周期个数:\n    " + data.count.ToString();
        }
    }
}

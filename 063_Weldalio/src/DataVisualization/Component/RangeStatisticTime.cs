/*
 * Shows a statistics range as start time, end time and number of periods, laid out in a bordered
 * grid. Captions sit in the first column, the two time boxes in the second, and the count box
 * spans both rows in the third. set_data chooses the time format from the data's period and shows
 * "--" everywhere when there is no period.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class RangeStatisticTime: UserControl
    {

        private Grid grid;
        private Label start_timer;
        private Label end_timer;
        private Label count_result;

        public RangeStatisticTime()
        {
            grid = new Grid()
            {
                Margin = new Thickness(0, 3, 0, 3),
            };
            start_timer = new Label
            {
                BorderThickness = new Thickness(1),
                Margin = new Thickness(2),
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            end_timer = new Label
            {
                BorderThickness = new Thickness(1),
                Margin = new Thickness(2),
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            count_result = new Label
            {
                Width = 74,
                Height = 46,
                BorderThickness = new Thickness(1),
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
            };
            // Only the bottom edge of the border is drawn, giving a single divider line under the
            // block.
            Border border = new Border
            {
                BorderThickness = new Thickness(0, 0, 0, 1),
                
            };
            border.SetBorderBrushKey(BrushKeys.F2);
            Content = border;
            grid.set_grid_column_row(3, 2);
            // The first two columns are fixed at 65 and 91 pixels, and the third holds the
            // 74-pixel-wide count box.
            grid.ColumnDefinitions[0].Width = new GridLength(65, GridUnitType.Pixel);
            grid.ColumnDefinitions[1].Width = new GridLength(91, GridUnitType.Pixel);
            border.Child = grid;
            Label start_timer_label = new Label
            {
                Content = "起始时间",
                Padding = new Thickness(6, 3, 6, 3),
            };
            start_timer_label.SetFontSizeKey(FontKeys.Smaller);
            Label end_timer_label = new Label
            {
                Content = "终止时间",
                Padding = new Thickness(6, 3, 6, 3),
            };
            end_timer_label.SetFontSizeKey(FontKeys.Smaller);
            start_timer.SetBorderBrushKey(BrushKeys.F2);
            end_timer.SetBorderBrushKey(BrushKeys.F2);
            count_result.SetBackgroundKey(BrushKeys.F2);
            grid.Children.Add(start_timer_label);
            grid.Children.Add(end_timer_label);
            grid.Children.Add(start_timer);
            grid.Children.Add(end_timer);
            grid.Children.Add(count_result);
            // Elements without explicit settings default to row 0 and column 0, so only the
            // second-row and right-hand positions are set.
            Grid.SetRow(end_timer_label, 1);
            Grid.SetColumn(start_timer, 1);
            Grid.SetColumn(end_timer, 1);
            Grid.SetRow(end_timer, 1);
            Grid.SetColumn(count_result, 2);
            Grid.SetRowSpan(count_result, 2);
            start_timer.SetFontSizeKey(FontKeys.Smaller);
            end_timer.SetFontSizeKey(FontKeys.Smaller);
            count_result.SetFontSizeKey(FontKeys.Smaller);
        }

        public void set_data(base_statistic_data data)
        {
            // With no period the times and the count all show "--", and the method returns before
            // reading them.
            if (data.period == null)
            {
                start_timer.Content = "--";
                end_timer.Content = "--";
                count_result.Content = "--";
                return;
            }
            else if (data.period == Periods.trend || data.period.IsMinute)
            {
                start_timer.Content = data.start_timer.ToString("MM-dd HH:mm");
                end_timer.Content = data.end_timer.ToString("MM-dd HH:mm");
            }
            else if (data.period.IsSecond)
            {
                start_timer.Content = data.start_timer.ToString("MM-dd HH:mm:ss");
                end_timer.Content = data.end_timer.ToString("MM-dd HH:mm:ss");
            }
            else
            {
                // All other periods show the full date with year and no time of day.
                start_timer.Content = data.start_timer.ToString("yyyy-MM-dd");
                end_timer.Content = data.end_timer.ToString("yyyy-MM-dd");
            }
            // The count goes on a second line after a newline and four spaces, so a count of 12
            // appears as the caption followed by an indented "12".
            count_result.Content = "周期个数:\n    " + data.count.ToString();
        }
    }
}

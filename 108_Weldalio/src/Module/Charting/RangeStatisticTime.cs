/*
 * Shows the start time, end time and period count of a selected chart range. The constructor
 * places a grid inside a border that draws only a bottom line. Captions go in column 0, the two
 * time values in column 1, and the count in column 2, spanning both rows. set_data fills the
 * labels from a base_statistic_data, choosing a time format by the period kind.
 */
using System.Windows.Controls;
using System.Windows;

using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Module.Charting
{
    public class RangeStatisticTime : UserControl
    {
        Grid grid;
        Label start_timer;
        Label end_timer;
        Label count_result;

        public RangeStatisticTime()
        {
            grid = new Grid { Margin = new Thickness(0, 3, 0, 3) };

            start_timer = new Label { BorderThickness = new Thickness(1), Margin = new Thickness(2), VerticalContentAlignment = VerticalAlignment.Center };
            end_timer = new Label { BorderThickness = new Thickness(1), Margin = new Thickness(2), VerticalContentAlignment = VerticalAlignment.Center };
            count_result = new Label { Width = 74, Height=46, BorderThickness = new Thickness(1) , VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment=HorizontalAlignment.Center };
            var border = new Border { BorderThickness = new Thickness(0, 0, 0, 1) };
            border.SetBorderBrushKey(BrushKeys.Bar);
            Content = border;
            // Later lines index ColumnDefinitions[0] and [1] and place a child in row 1 and column
            // 2, so this call must run first and create at least 3 columns and 2 rows.
            controls_helper.set_grid_column_row(grid, 3, 2);
            // Caption column is 65 px and value column is 89 px. The count label sets its own
            // width of 74 px.
            grid.ColumnDefinitions[0].Width = new GridLength(65, GridUnitType.Pixel);
            grid.ColumnDefinitions[1].Width = new GridLength(89, GridUnitType.Pixel);
            border.Child = grid;
            var s = new Label { Content = "起始时间", Padding = new Thickness(6, 3, 6, 3) };
            s.SetFontSizeKey(FontKeys.Smaller);
            var e = new Label { Content = "终止时间", Padding = new Thickness(6, 3, 6, 3) };
            e.SetFontSizeKey(FontKeys.Smaller);
            start_timer.SetBorderBrushKey(BrushKeys.Bar);
            end_timer.SetBorderBrushKey(BrushKeys.Bar);
            count_result.SetBackgroundKey(BrushKeys.Bar);
            // s needs no Grid.SetRow or Grid.SetColumn call, because both attached properties
            // default to 0, the top-left cell.
            grid.Children.Add(s);
            grid.Children.Add(e);
            grid.Children.Add(start_timer);
            grid.Children.Add(end_timer);
            grid.Children.Add(count_result);
            
            Grid.SetRow(e, 1);
            Grid.SetColumn(start_timer, 1);
            Grid.SetColumn(end_timer, 1);
            Grid.SetRow(end_timer, 1);
            Grid.SetColumn(count_result, 2);
            // Spanning both rows lets the 46-px-high count label sit beside both time labels.
            Grid.SetRowSpan(count_result, 2);
            start_timer.SetFontSizeKey(FontKeys.Smaller);
            end_timer.SetFontSizeKey(FontKeys.Smaller);
            count_result.SetFontSizeKey(FontKeys.Smaller);
        }

        public void set_data(base_statistic_data data)
        {
            // Trend and minute periods can fall within one day, so month, day, hour and minute are
            // shown without the year. All other periods show the full date without a time. A null
            // data throws NullReferenceException here.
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
            // The line break puts the number on its own line, indented four spaces under the
            // caption. A count of 120 shows "周期个数:" and then "    120".
            count_result.Content = "周期个数:\n    " + data.count.ToString();
        }
    }
}

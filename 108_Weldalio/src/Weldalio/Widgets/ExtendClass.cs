/*
 * Holds a table that maps field names to numeric ids, plain data holders for drawn lines and their
 * points, and two WPF controls for a range-statistics panel. FormulaInstance turns a name or alias
 * into an id through a shared static dictionary, and one lazily created instance is returned to
 * callers. SeriesListPoint groups SeriesPointItem entries, each carrying a time, its values and
 * its own colour, text and width. RangeStatisticCaptionBar is a title strip with a close button
 * that drags its host window. RangeStatisticTime shows the start and end of a range and its period
 * count.
 */
namespace Weldalio.Widgets
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Weldalio.Core;
    using Weldalio.UI;
    using Weldalio.UI.Controls;
    using Weldalio.Sdk;


    public class FormulaInstance
    {
        /// <summary>
        /// Holds one display name per id, while DicNameToId keeps several aliases per id and also
        /// has ids 1384 and 1385, which are absent here, so a name-to-id-to-name round trip does
        /// not hold for every entry.
        /// </summary>
        public static readonly Dictionary<uint, string> DicIdToName = new Dictionary<uint, string>()
        {
            {1,"时间"},
            {5,"代码"},
            {6,"昨收"},
            {7,"开盘价"},
            {8,"最高价"},
            {9,"最低价"},
            {10,"最新"},
            {11,"收盘价"},
            {13,"成交量"},
            {19,"成交额"},
        };

        /// <summary>
        /// Uses the default case-sensitive string comparer, so only the listed spellings match:
        /// "CLOSE", "close" and "C" all give 11, but "Close" finds nothing.
        /// </summary>
        public static readonly Dictionary<string, uint> DicNameToId = new Dictionary<string, uint>()
        {
            {"时间",1},
            {"TIME",1},
            {"代码",5},
            {"CODE",5},
            {"昨收",6},
            {"昨收价",6},
            {"PRECLOSE",6},
            {"开盘价",7},
            {"OPEN",7},
            {"open",7},
            {"O",7 },
            {"最高价",8},
            {"HIGH",8},
            {"high",8},
            {"H",8 },
            {"最低价",9},
            {"LOW",9},
            {"low",9},
            {"L",9 },
            {"最新",10},
            {"NEW",10},
            {"收盘价",11},
            {"CLOSE",11},
            {"close",11},
            {"C",11 },
            {"成交量",13},
            {"VOL",13},
            {"vol",13},
            {"VOLUME",13},
            {"volume",13 },
            {"成交额",19},
            {"AMOUNT",19},
            {"TURNOVER",19},
            {"turnover",19},
            {"MONEY",19 },
        
              {"融资余额",1384},
            {"fin_value",1384},
            {"融券余额",1385},
            {"sec_value",1385},

        };

        /// <summary>
        /// Returns 0 for a name not in the table, because TryGetValue leaves the out value at its
        /// default on a miss; no entry maps to 0, so 0 can serve as not found. A null name makes
        /// the dictionary throw ArgumentNullException.
        /// </summary>
        public  uint GetId(string name)
        {
            uint id=0;
            DicNameToId.TryGetValue(name, out id);
            return id;
        }

        static FormulaInstance instance = null;
        /// <summary>
        /// Builds the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static FormulaInstance get_instance()
        {

            if (instance == null)
            {
                instance = new FormulaInstance();
            }
            return instance;
        }

    }

    public class line_with_base_info
    {
        /// <summary>
        /// ListData holds the line's main values; ListOtherData holds the extra series drawn with
        /// it.
        /// </summary>
        public List<double> ListData = new List<double>();
        //绘制其他数据，如果是带量的K线，填Volume数据
        public List<double> ListOtherData = new List<double>();
    }

    public class LineInfo
    {
        public string LineName = "";

        /// <summary>
        /// 曲线色彩格式，RGB:格式#FFFFFFFF,Customer:使用Color字段,空则使用默认色彩
        /// </summary>
        public string ColorSechm = "";
        public string Color = "";
        public string Type = "";
        public int Width = 1;
        public bool IsShow = true;
        public string UnitType = "";
        public string demical = "";

    }

    public class formula_item_data
    {
        public double value1;
    }

    public class SeriesPointItem
    {
        public DateTime time;
        public List<double> ListData = new List<double>();
        public List<double> ListOtherData = new List<double>();

        public int width = 1;
        public string Color = "";
        public string Text = "";
        public SeriesPointItem(DateTime ti, List<double> list)
        {

            // The caller's list is stored by reference, replacing the empty list from the field
            // initializer, so later changes to that list show through this item. A null list is
            // stored as null.
            time = ti;
            ListData = list;
        }
        public SeriesPointItem(DateTime ti, List<double> list, string Co)
        {

            time = ti;
            ListData = list;
            Color = Co;
        }

        /// <summary>
        /// The default width of 1 matches the field's initializer, so leaving it out keeps the same
        /// width as the shorter constructors.
        /// </summary>
        public SeriesPointItem(DateTime ti, List<double> list, string te, string Co, int wd = 1)
        {

            time = ti;
            ListData = list;
            Color = Co;
            Text = te;
            width = wd;
        }
    }

    public class SeriesListPoint
    {
        public string name;
        public LineType type;
        public Color color;
        public Color_Schemes schemes;
        public int width = 1;
        public bool IsShow = true;

        /// <summary>
        /// Points of the line in the order they were added; each point can override colour, text
        /// and width.
        /// </summary>
        public List<SeriesPointItem> ListData = new List<SeriesPointItem>();
        /// <summary>
        /// low and high start as NaN until a range is assigned, and any comparison with NaN is
        /// false.
        /// </summary>
        public double low = double.NaN;
        public double high = double.NaN;
        /// <summary>The top of the line's own (right) axis; NaN for a line on the shared axis.</summary>
        public double ya_high = double.NaN;
    }


    public class RangeStatisticCaptionBar : UserControl
    {

        public DockPanel dock_panel;
        public Label title_label;
        public SystemButtonGroup sys_group;
        public SystemButton close_button;


        /// <summary>
        /// The close button is added first and docked right, then the title docked left. Because
        /// LastChildFill is false, the title does not stretch over the gap. The single-space
        /// content keeps the label's height before a real title is set.
        /// </summary>
        public RangeStatisticCaptionBar()
        {
            dock_panel = new DockPanel();
            title_label = new Label() { Padding = new Thickness(6, 3, 6, 3) };
            sys_group = new SystemButtonGroup();
            close_button = new SystemButton("DrawingGroup.CloseBtn", "") { MinHeight = 24, MinWidth = 24 };


            title_label.FontSize = Weldalio.UI.Theme.Fonts.Smaller;
            Height = 32;
            dock_panel.LastChildFill = false;
            Content = dock_panel;
            title_label.Content = " ";
            close_button.FontSize = Weldalio.UI.Theme.Fonts.Normal;
            dock_panel.Children.Add(close_button);
            DockPanel.SetDock(close_button, Dock.Right);
            dock_panel.Children.Add(title_label);
            DockPanel.SetDock(title_label, Dock.Left);


            // A left press anywhere on the bar, outside the close button, lets the user move the
            // host window.
            this.MouseDown += on_mouse_down;
        }

        private void on_mouse_down(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The drag applies only when the host window is a WeldalioWindow; in any other
                // window the press is ignored.
                var window = Window.GetWindow(sender as DependencyObject) as UI.Controls.WeldalioWindow;
                if (window != null)
                {
                    // DragMove throws InvalidOperationException unless the left button is down, so
                    // the pressed-state check above must stay in front of it.
                    window.DragMove();
                }
            }
        }
        


        /// <summary>
        /// Builds a transparent, borderless, non-focusable button that shows the given element with
        /// the given padding.
        /// </summary>
        Button make_system_button(Thickness padding, FrameworkElement image)
        {
            Button button = new Button()
            {
                Padding = padding,
                Content = image,
                Background = System.Windows.Media.Brushes.Transparent,
                BorderThickness = ThickNessHelper.zero,
                Focusable = false
            };
            return button;
        }

    }

    public class RangeStatisticTime : UserControl
    {
        Grid grid;
        Label start_timer = new Label
        {
            BorderThickness = new Thickness(1),
            Margin = new Thickness(2),
            VerticalContentAlignment = VerticalAlignment.Center,
        };
        Label end_timer = new Label
        {
            BorderThickness = new Thickness(1),
            Margin = new Thickness(2),
            VerticalContentAlignment = VerticalAlignment.Center
        };
        /// <summary>
        /// Fixed at 74 by 46 so that the two-line count text set in set_data fits in the column it
        /// shares across both rows.
        /// </summary>
        Label count_result = new Label
        {
            Width = 74,
            Height = 46,
            BorderThickness = new Thickness(1),
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Center
        };
        public RangeStatisticTime()
        {
            grid = new Grid() { Margin = new Thickness(0, 3, 0, 3) };
            
            
            Border border = new Border() { BorderThickness = new Thickness { Bottom = 1 } };
            border.SetBorderBrushKey(Weldalio.UI.BrushKeys.L1);
            Content = border;
          
            // The code that follows uses columns 0 to 2 and rows 0 to 1; only the first two
            // columns get fixed widths of 65 and 91 here.
            Weldalio.Sdk.Controls.controls_helper.set_grid_column_row(grid,3, 2);
            (grid.ColumnDefinitions[0]).Width = new GridLength(65);
            (grid.ColumnDefinitions[0]).MinWidth = 65;
            (grid.ColumnDefinitions[1]).Width = new GridLength(91);
            (grid.ColumnDefinitions[1]).MinWidth = 91;

            
            border.Child = grid;
            Label start_label = new Label { Content = "起始时间", Padding = new Thickness(6, 3, 6, 3) };
            start_label.FontSize = Weldalio.UI.Theme.Fonts.Smaller;
            Label end_label = new Label { Content = "终止时间", Padding = new Thickness(6, 3, 6, 3) };
            end_label.FontSize = Weldalio.UI.Theme.Fonts.Smaller;
            #region ResourceKeyBrush
            #region InitMarginLabel
            start_timer.SetBorderBrushKey(Weldalio.UI.BrushKeys.L1);
            end_timer.SetBorderBrushKey(Weldalio.UI.BrushKeys.L1);
            count_result.SetBackgroundKey(Weldalio.UI.BrushKeys.F3);
            #endregion
            // Layout: the start label and start time sit in row 0, the end label and end time in
            // row 1, labels in column 0, times in column 1, and the count in column 2 spanning
            // both rows.
            grid.Children.Add(start_label);
            grid.Children.Add(end_label);
            grid.Children.Add(start_timer);
            grid.Children.Add(end_timer);
            grid.Children.Add(count_result);
            Grid.SetRow(end_label, 1);
            Grid.SetColumn(start_timer, 1);
            Grid.SetColumn(end_timer, 1);
            Grid.SetRow(end_timer, 1);
            Grid.SetColumn(count_result, 2);
            Grid.SetRowSpan(count_result, 2);
            #endregion
            start_timer.FontSize = Weldalio.UI.Theme.Fonts.Smaller;
            end_timer.FontSize = Weldalio.UI.Theme.Fonts.Smaller;
            count_result.FontSize = Weldalio.UI.Theme.Fonts.Smaller;
        }
        /// <summary>
        /// Picks the time format from the period. Intraday trend and minute periods show month,
        /// day, hours and minutes without a year. Second periods add seconds. All other periods
        /// show the full date with no time.
        /// </summary>
        public void set_data(Weldalio.Sdk.ModuleModel.base_statistic_data data)
        {

            // Trend and minute periods are tested before second periods, so a period that passes
            // this test never reaches the seconds format.
            if (data.period == Periods.trend || data.period.IsMinute)
            {

                start_timer.Content = data.start_timer.ToString("MM-dd HH:mm");
                end_timer.Content = data.end_timer.ToString("MM-dd HH:mm");

            }
            else 
            if (data.period.IsSecond)
            {

                start_timer.Content = data.start_timer.ToString("MM-dd HH:mm:ss");
                end_timer.Content = data.end_timer.ToString("MM-dd HH:mm:ss");

            }
            else
            {
                start_timer.Content = data.start_timer.ToString("yyyy-MM-dd");
                end_timer.Content = data.end_timer.ToString("yyyy-MM-dd");
            }

            // The count goes on a second line after the newline, indented by spaces. A count of 25
            // shows its caption on the first line and "25" on the second.
            count_result.Content ="周期个数:\n    "+data.count.ToString();
           
        }
        
    }

}

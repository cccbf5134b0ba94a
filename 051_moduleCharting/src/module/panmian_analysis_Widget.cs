/*
 * Shows four PanmianAnalysis charts as a strip that pages left and right. init builds a one-row,
 * four-column grid that holds all four charts. CreateDefaultLayout puts that grid in a canvas
 * together with left and right arrow labels. On each resize, the width decides how many charts fit
 * (max_count), and reload_layout refills the grid with that many charts, starting at first_index.
 * The arrows show only while the pointer is over the canvas and fewer than four charts fit, and
 * each click moves first_index by one.
 */
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

namespace module
{
    public class panmian_analysis_Widget : Widget
    {

        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout wl = new WidgetLayout();
            Canvas canvas = new Canvas();
            // The grid is the first child of the canvas, so the arrows added after it are drawn on
            // top of the charts.
            canvas.Children.Add(grid);
            wl.Content = canvas;

            arrow_left.Content = new WeldalioIcon("ArrowToLeft");
            canvas.Children.Add(arrow_left);

            arrow_right.Content = new WeldalioIcon("ArrowToRight");
            canvas.Children.Add(arrow_right);

            // The arrows start hidden, and mouse_enter shows them only when the view can move in
            // that direction.
            arrow_left.Visibility = Visibility.Hidden;
            arrow_right.Visibility = Visibility.Hidden;

            canvas.MouseEnter += (sender, e) =>
            {
                mouse_enter();
            };
            canvas.MouseLeave += (sender, e) =>
            {
                mouse_leave();
            };
            arrow_left.MouseLeftButtonDown += (sender, e) =>
            {
                // Stops at the first chart, so first_index never goes below zero.
                if (first_index - 1 >= 0)
                {
                    first_index -= 1;
                    reload_layout();
                    // The pointer is still over the canvas, so calling leave and then enter resets
                    // both arrows for the new position, for example hiding the left arrow once
                    // first_index reaches 0.
                    mouse_leave();
                    mouse_enter();
                }
            };
            arrow_right.MouseLeftButtonDown += (sender, e) =>
            {
                // Allows the step only if the moved window still ends within the four charts; for
                // example, with max_count 2 and first_index 1, 1+1+2 = 4 passes and the view moves
                // to money_effect and offshore_funds.
                if (first_index + 1 + max_count <= 4)
                {
                    first_index++;
                    reload_layout();
                    mouse_leave();
                    mouse_enter();
                }
            };
            SizeChanged += (sender, e) =>
            {

                double width = e.NewSize.Width;
                grid.Height = e.NewSize.Height;
                // Allows one chart per 300 pixels, clamped to 1 through 4; for example, a width of
                // 750 gives floor(2.5) = 2 charts, each 375 pixels wide.
                max_count = (int)Math.Floor(width / 300);
                if (max_count > 4)
                {
                    max_count = 4;
                }
                else if (max_count < 1)
                {
                    max_count = 1;
                }
                width = width / (max_count);
                // All four columns get the same pixel width, which replaces the star sizing set in
                // init; the MinWidth of 300 from init keeps each column at 300 pixels even when
                // the widget is narrower than that.
                grid.ColumnDefinitions[0].Width = new GridLength(width, GridUnitType.Pixel);
                grid.ColumnDefinitions[1].Width = new GridLength(width, GridUnitType.Pixel);
                grid.ColumnDefinitions[2].Width = new GridLength(width, GridUnitType.Pixel);
                grid.ColumnDefinitions[3].Width = new GridLength(width, GridUnitType.Pixel);

                double t = (e.NewSize.Height - 38) / 2;
                Canvas.SetLeft(arrow_left, 0);
                Canvas.SetTop(arrow_left, t);

                // The arrow label is 25 pixels wide, so this places it flush with the right edge.
                Canvas.SetLeft(arrow_right, e.NewSize.Width - 25);
                Canvas.SetTop(arrow_right, t);

                // Pulls the window back when it would run past the last chart; for example,
                // first_index 3 with max_count now 2 becomes 2.
                if(first_index + max_count > 4)
                {
                    first_index = 4 - max_count;
                }

                reload_layout();
                // Because leave is called last, the arrows end up hidden after a resize whenever
                // fewer than four charts fit.
                mouse_enter();
                mouse_leave();
            };
            return wl;
        }

        Label arrow_left = new Label() { Width = 25, Height = 60 };
        Label arrow_right = new Label() { Width = 25, Height = 60 };

        void mouse_enter()
        {
            // When all four charts fit, there is nothing to page through, so the arrows are left
            // unchanged.
            if (max_count < 4)
            {
                if (first_index > 0)
                {
                    arrow_left.Visibility = Visibility.Visible;
                }

                if (first_index + max_count < 4)
                {
                    arrow_right.Visibility = Visibility.Visible;
                }
            }


        }

        void mouse_leave()
        {
            if (max_count < 4)
            {
                arrow_left.Visibility = Visibility.Hidden;
                arrow_right.Visibility = Visibility.Hidden;
            }
        }


        void reload_layout()
        {
            // Clearing the grid first drops the previous window's charts, so only the charts now
            // in view stay in the grid.
            grid.Children.Clear();
            // Indexes 0 to 3 map to strength, invest, money_effect and offshore_funds; chart
            // first_index+j goes into column j, so the visible charts always start at column 0.
            int index = first_index;
            for (int j = 0; j < max_count; j++)
            {
                if (index == 0)
                {
                    grid.Children.Add(strength_chart);
                    Grid.SetColumn(strength_chart, j);
                }
                else if (index == 1)
                {
                    grid.Children.Add(invest_chart);
                    Grid.SetColumn(invest_chart, j);
                }
                else if (index == 2)
                {
                    grid.Children.Add(money_effect_chart);
                    Grid.SetColumn(money_effect_chart, j);
                }
                else if (index == 3)
                {
                    grid.Children.Add(offshore_funds_chart);
                    Grid.SetColumn(offshore_funds_chart, j);
                }
                index++;
            }


        }

        Grid grid = new Grid();

        /// <summary>
        /// The number of charts shown at once; it stays at 2 until the first SizeChanged recomputes
        /// it.
        /// </summary>
        int max_count = 2;
        public panmian_analysis_Widget(ViewableModule parent_module) : base(parent_module)
        {
            init();
        }
        /// <summary>
        /// Replaces any existing rows and columns with row_count rows and column_count columns of
        /// default size.
        /// </summary>
        public void set_grid_column_row(Grid grid, int column_count, int row_count)
        {
            grid.RowDefinitions.Clear();
            for (int i = 0; i < row_count; i++)
            {
                RowDefinition gridRow1 = new RowDefinition();
                grid.RowDefinitions.Add(gridRow1);
            }
            grid.ColumnDefinitions.Clear();
            for (int i = 0; i < column_count; i++)
            {
                ColumnDefinition gridColumn1 = new ColumnDefinition();
                grid.ColumnDefinitions.Add(gridColumn1);
            }
        }

        public void init()
        {
            set_grid_column_row(grid, 4, 1);
            grid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            grid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
            grid.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
            grid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);

            grid.ColumnDefinitions[0].MinWidth = 300;
            grid.ColumnDefinitions[1].MinWidth = 300;
            grid.ColumnDefinitions[2].MinWidth = 300;
            grid.ColumnDefinitions[3].MinWidth = 300;


            // Each chart is created once here and reused; reload_layout only moves the charts
            // between columns.
            strength_chart = new PanmianAnalysis(panmian_type.strength);
            money_effect_chart = new PanmianAnalysis(panmian_type.money_effect);
            invest_chart = new PanmianAnalysis(panmian_type.invest);
            offshore_funds_chart = new PanmianAnalysis(panmian_type.offshore_funds);

            // Uses the same order as reload_layout, so all four charts show side by side until the
            // first resize.
            grid.Children.Add(strength_chart);
            grid.Children.Add(invest_chart);
            grid.Children.Add(money_effect_chart);
            grid.Children.Add(offshore_funds_chart);

            Grid.SetColumn(strength_chart, 0);
            Grid.SetColumn(invest_chart, 1);
            Grid.SetColumn(money_effect_chart, 2);
            Grid.SetColumn(offshore_funds_chart, 3);
        }

        /// <summary>
        /// Only the SH and SZ markets restart the data feed; any other market string is ignored.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market == "SH" || market == "SZ")
            {
                RestartDataFeed();
            }
        }

        public PanmianAnalysis strength_chart;
        public PanmianAnalysis invest_chart;
        public PanmianAnalysis money_effect_chart;
        public PanmianAnalysis offshore_funds_chart;
        /// <summary>
        /// The index of the leftmost visible chart, kept between 0 and 4 - max_count.
        /// </summary>
        int first_index = 0;
        public override void StartDataFeed()
        {

        }

        public override void StopDataFeed()
        {

        }

    }
}

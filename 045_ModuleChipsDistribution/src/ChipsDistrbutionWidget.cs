/*
 * Builds the chips distribution widget: a bar-chart canvas and a draggable summary grid stacked in
 * one Grid cell. Change notices from the jeton_control trigger UpdateChipsData. It copies bounds
 * and totals into the canvas and hands the shared cloud data to the series to plot. It then fills
 * the grid from the cost values that plot produced. StartDataFeed recalculates only on the first
 * start or after a StopDataFeed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Controls;
using Weldalio.Core;
using static Weldalio.Sdk.Misc.formulas;
using Weldalio.DataModel.Business;
using Weldalio.UI.Controls;

namespace Module.ChipsDistribution
{
    // Summary:
    //		Widget for chips distribution module
    public class ChipsDistrbutionWidget : Widget, i_jeton_control_setable, ISecuritySettable
    {
        public Security _security = new Security(Markets.ShanghaiStockA, new Code("600000"));
        /// <summary>
        /// True until the first StartDataFeed, and again after each StopDataFeed.
        /// </summary>
        private bool need_reupdate = true;
        public jeton_control data_control = new jeton_control();
        public ChipCanvas main_canvas = new ChipCanvas() { Background = Brushes.Tomato };
        chips_security_grid chip_grid = new chips_security_grid();

        public ChipsDistrbutionWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            data_control.related_control = this;
            // Before the canvas has a height, setting Height lets the SizeChanged handler run the
            // first full update once layout gives it a size.
            data_control.nofify_changed += (sender, e) =>
                {
                    if (main_canvas.ActualHeight > 0)
                    {
                        UpdateChipsData();
                    }
                    else
                    {
                        main_canvas.Height = data_control.height;
                    }
                };
        }

        public jeton_control get_jeton_control
        {
            get { return data_control; }
            // The setter discards the assigned value.
            set { }
        }

        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                _security = value;
                // Forwards the security to the grid, which picks decimal places from its market.
                chip_grid.security = value;
            }
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            Grid main_panel = new Grid() { Background = Brushes.Green };
            main_panel.SetBackgroundKey("Brush.Module");

            WidgetLayout layout = new WidgetLayout()
            {
                Content = main_panel,
                BorderThickness = new Thickness(0D),
                BorderBrush = Brushes.Orange
            };

            main_canvas.Margin = new Thickness(0, -1, 0, 0);
            // The first change from zero to a positive height runs a full update; any other resize
            // only replots the current data at the new size.
            main_canvas.SizeChanged += (sender, e) =>
                {
                    if (e.NewSize.Height > 0)
                    {
                        if (e.PreviousSize.Height <= 0)
                        {
                            UpdateChipsData();
                            return;
                        }
                    }
                    main_canvas._series.plot();
                };

            main_canvas.SetBackgroundKey("Brush.Module");
            main_canvas.VerticalAlignment = VerticalAlignment.Top;

            main_panel.Children.Add(main_canvas);
            main_panel.Children.Add(chip_grid);
            // The grid shares the canvas's cell with a high z-index so it overlays the chart. Its
            // top margin places its 200-pixel body at the bottom, and margin_max limits how far it
            // can be dragged.
            Panel.SetZIndex(chip_grid, 1000);
            main_panel.SizeChanged += (sender, e) =>
            {
                chip_grid.margin_max = Math.Max(0, main_panel.ActualHeight - 200);
                chip_grid.Margin = new Thickness(0, Math.Max(0, main_panel.ActualHeight - 200), 0, 0);
            };
            return layout;
        }

        public void UpdateChipsData()
        {
            CCloudDataList main_series_data = formulas._cloud_data_list;
            // Order matters: the costs are cleared first and the bounds set next. Assigning
            // series_data then plots and fills the costs, and only after that does the grid read
            // them.
            main_canvas.clear();
            main_canvas.close = data_control.Close;
            main_canvas.Height = data_control.height;
            main_canvas.max_jeton = main_series_data.m_fMaxJeton;
            main_canvas.max = data_control.max_price;
            main_canvas.percent_first_open = data_control.percent_first_open;
            main_canvas.min = data_control.min_price;
            main_canvas.total_jeton = main_series_data.m_fAllJeton;
            main_canvas._series.series_data = main_series_data.list_data;
            // Minute periods show the full timestamp; other periods show only the date.
            chip_grid.set_result(data_control.period.IsMinute ?
                                 data_control.timer.ToString() : data_control.timer.ToString("yyyy/MM/dd"), main_canvas, data_control);
        }

        public override void StartDataFeed()
        {
            if (need_reupdate)
            {
                // Reloads the source data and recomputes chips for the current timer and market,
                // then marks the data as current.
                data_control.get_data_from_main_series_data(security.Market);
                data_control.re_calc_jeton(data_control.timer, _security.Market);
                need_reupdate = false;
            }
        }

        public override void StopDataFeed()
        {
            need_reupdate = true;
        }

        public override void MarketChanged(string market)
        {
        }
    }
}

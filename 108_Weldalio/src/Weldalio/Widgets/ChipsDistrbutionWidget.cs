/*
 * Shows a chip-distribution view for one security: a ChipCanvas chart, with a draggable
 * chips_security_grid summary layered above it in the same Grid. A jeton_control produces the data
 * and signals through nofify_changed and notifyClearData. In response, the widget copies its
 * prices and the shared formulas._cloud_data_list into the canvas and rebuilds the grid text. An
 * update needs the canvas to have a real height, so the first update is deferred: the change
 * handler only sets the height, and the canvas SizeChanged handler runs the update once the height
 * becomes positive. StartDataFeed loads data only once per start/stop cycle.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    public class ChipsDistrbutionWidget : Widget, i_jeton_control_setable, ISecuritySettable, INewThemeColorChangedInterface, IWeekEventLanguage
    {
        public Security _security = new Security(Markets.ShanghaiStockA, "600000");

        /// <summary>
        /// This flag is true until StartDataFeed has loaded data; StopDataFeed sets it back so that
        /// the next start reloads.
        /// </summary>
        private bool need_reupdate = true;

        public jeton_control data_control = new jeton_control();

        public ChipCanvas main_canvas = new ChipCanvas();
        private chips_security_grid chip_grid = new chips_security_grid();

        /// <summary>
        /// Always true; assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always returns data_control; assignments are ignored.
        /// </summary>
        public jeton_control get_jeton_control
        {
            get
            {
                return data_control;
            }
            set
            {
            }
        }

        public ChipsDistrbutionWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            Child = CreateDefaultLayout();
            base.SetBackgroundKey(BrushKeys.F1);
            base.WidgetKey = WidgetKeys.ChipsDistribution;
            data_control.related_control = this;
            data_control.nofify_changed += delegate
            {
                // Until the canvas has been laid out with a height, only its Height is set. The
                // resulting SizeChanged event then performs the update.
                if (main_canvas.ActualHeight > 0.0)
                {
                    UpdateChipsData();
                }
                else
                {
                    main_canvas.Height = (double)data_control.height;
                }
            };
            data_control.notifyClearData += delegate
            {
                if (main_canvas.ActualHeight > 0.0)
                {
                    ClearChipData();
                }
            };
        }

        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                // The security is passed on to the grid, so set_result picks its decimal count
                // from the same market.
                _security = value;
                chip_grid.security = value;
            }
        }

        Security ISecuritySettable.Security { get => security; set => security = value; }

        public void HandleThemeColorChanged()
        {
            // Invoke runs the redraw on the UI thread, and a hidden widget skips it.
            base.Dispatcher.Invoke((Action)delegate
            {
                if (base.IsVisible)
                {
                    main_canvas._series.plot();
                }
            });
        }

        /// <summary>
        /// The grid is rebuilt because set_result fetches the localized range suffix each time it
        /// builds the rows. Exceptions are swallowed, and the method returns true in every case.
        /// </summary>
        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            try
            {
                base.Dispatcher.Invoke((Action)delegate
                {
                    // Minute periods show the full timer value; other periods show only
                    // year/month/day.
                    chip_grid.set_result(data_control.period.IsMinute ? data_control.timer.ToString() : data_control.timer.ToString("yyyy/MM/dd"), main_canvas, data_control);
                });
            }
            catch
            {
            }
            return true;
        }

        public UserControl CreateDefaultLayout()
        {
            Grid main_panel = new Grid();
            UserControl control = new UserControl
            {
                Content = main_panel,
                BorderThickness = ThickNessHelper.zero,
                BorderBrush = Brushes.Orange
            };
            control.SetDefaultFontConfig();
            main_canvas.Margin = new Thickness(0.0, -1.0, 0.0, 0.0);
            main_canvas.SizeChanged += delegate(object sender, SizeChangedEventArgs e)
            {
                // The first change from zero height to a positive height runs a full data update;
                // every other resize only replots the series.
                if (!(e.NewSize.Height <= 0.0) && e.PreviousSize.Height <= 0.0)
                {
                    UpdateChipsData();
                }
                else
                {
                    main_canvas._series.plot();
                }
            };
            main_canvas.VerticalAlignment = VerticalAlignment.Top;
            main_panel.Children.Add(main_canvas);
            main_panel.Children.Add(chip_grid);
            // The high Z-index keeps the grid drawn above the canvas it overlaps.
            System.Windows.Controls.Panel.SetZIndex(chip_grid, 1000);
            main_panel.SizeChanged += delegate
            {
                // The grid is 210 pixels high, so a top margin of panel height minus 210 places it
                // at the bottom. For example, a 500-pixel panel gives 290, which is also the
                // furthest the grid can be dragged down. Panels shorter than 210 pixels give 0.
                chip_grid.margin_max = Math.Max(0.0, main_panel.ActualHeight - 210.0);
                chip_grid.Margin = new Thickness(0.0, Math.Max(0.0, main_panel.ActualHeight - 210.0), 0.0, 0.0);
            };
            return control;
        }

        public void ClearChipData()
        {
            main_canvas.clear();
            // Replacing the shared list with an empty one means a later UpdateChipsData reads
            // empty data instead of the previous security's data.
            main_canvas._series.series_data = new List<formulas.CCloudData>();
            data_control.cursor_close = double.NaN;
            data_control.Close = double.NaN;
            formulas._cloud_data_list = new formulas.CCloudDataList();
            // An empty timer makes the time row show "--".
            chip_grid.set_result(string.Empty, main_canvas, data_control);
        }

        public void UpdateChipsData()
        {
            formulas.CCloudDataList cloud_data_list = formulas._cloud_data_list;
            // The average and cost bounds are reset before the new values are copied in.
            main_canvas.clear();
            main_canvas.close = data_control.Close;
            main_canvas.Height = (double)data_control.height;
            main_canvas.max_jeton = cloud_data_list.m_fMaxJeton;
            main_canvas.max = data_control.max_price;
            main_canvas.percent_first_open = data_control.percent_first_open;
            main_canvas.min = data_control.min_price;
            main_canvas.total_jeton = cloud_data_list.m_fAllJeton;
            main_canvas._series.series_data = cloud_data_list.list_data;
            // The grid is rebuilt last, so it reads the canvas fields after the series data has
            // been assigned.
            chip_grid.set_result(data_control.period.IsMinute ? data_control.timer.ToString() : data_control.timer.ToString("yyyy/MM/dd"), main_canvas, data_control);
        }

        public override void StartDataFeed()
        {
            if (need_reupdate)
            {
                // The steps run in this order: request the data, take it from the main series for
                // the current market, then recalculate at data_control.timer.
                RequestData();
                data_control.get_data_from_main_series_data(security.Market);
                data_control.re_calc_jeton(data_control.timer, _security.Market);
                need_reupdate = false;
            }
        }

        private void RequestData()
        {
            if (data_control != null)
            {
                data_control.invoke();
            }
        }

        private bool IsRequestInfoIsCurSecurity(IEnumerable<DataResponseV2> responses)
        {
            bool found = false;
            foreach (DataResponseV2 response in responses)
            {
                if (response.requestSecurity == _security)
                {
                    found = true;
                    break;
                }
            }
            return found;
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

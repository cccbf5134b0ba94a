/*
 * Builds a volume column series for one chart group's tick chart on this pack's own canvas.
 * GetSeriesData reads the tick cache of the group's main series and takes the slice set by the
 * group's shared start index and the visible count. It adds one column per tick carrying volume
 * and latest price, sets both y axes from 0 to the largest volume, then redraws grid lines and
 * axes. Both summary_from_position overloads return null, so this pack offers no hover values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Widgets;
using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Media.Animation;
using Weldalio.Core;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;

namespace Weldalio.Widgets
{
    public class TickVolumePack : TickBasePack
    {
        public override string pack_name
        {
            get { return "成交量"; }
            set { }
        }

        public override string display_name
        {
            get
            {
                return "成交量";
            }
            set { }
        }

        private column_series volume_series = new column_series();

        public TickVolumePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // Showing a zero base matches the 0..max y range that GetSeriesData always sets here.
            parent_canvas.axis_y.show_base_zero = true;
            parent_canvas.add_series(volume_series);

            parent_canvas.grid_lines.family = chart_family.finance;
            parent_canvas.axis_x.family = chart_family.finance;
             this.parent_canvas.SizeChanged += new System.Windows.SizeChangedEventHandler(delegate(object sender, System.Windows.SizeChangedEventArgs e)
            {
                if (this.parent_canvas.IsVisible)
                {
                cal_y_axis_count();
                this.parent_canvas.re_plot_all_serieses();
                }
            });
        }

		/// <summary>
		/// Only the column series is told about a theme change; the axes and grid are left as they
		/// are.
		/// </summary>
		public override void DoThemeColorChanged()
        {
            volume_series.DoThemeColorChanged();
        }
        column_series_data volume_series_data = new column_series_data();

        public override void ClearDataCache()
        {
            parent_canvas.axis_x.clear();
            volume_series_data.points.Clear();
            volume_series.series_data = volume_series_data;
        }

        /// <summary>
        /// Carries the last usable volume from tick to tick within one rebuild and is reset to 0 at
        /// the start of each.
        /// </summary>
        double last_volume = 0;

        public override void GetSeriesData()
        {
            // Any failure while rebuilding is written to debug output and otherwise swallowed. A
            // tick missing the volume or latest field is read as NaN.
            try
            {
                GroupGather group_gather;

                if (!ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group_gather)) return;
                if (group_gather.main_serise == null) return;

                Dictionary<DateTime, Dictionary<Field, FieldValue>> data = (group_gather.main_serise as TickBasePack).tick_series_cache_dic;
                // With no ticks, the columns and x scales are emptied and the grid and axes are
                // redrawn, so no old columns are left drawn.
                if (data == null || data.Count == 0)
                {
                    volume_series_data.points.Clear();
                    volume_series.series_data = volume_series_data;
                    parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                    parent_canvas.axis_x.set_scales(new List<DateTime>());
                    parent_canvas.plot_gridlines();
                    parent_canvas.plot_axes();
                    return;
                }

                volume_series_data.points.Clear();
                List<DateTime> series = new List<DateTime>();
                List<DateTime> dates = data.Keys.ToList();
                int VisibleCount = GetVisibleCount();
                TickInfo tickInfo = tick_instance.get_instance().get_tick_info(m_group_manager_id);
                // The same clamping as the position pack: with 50 ticks, StartIndex 10 and 30
                // visible, the slice is 10..40.
                int StartIndex = tickInfo.StartIndex > data.Count - 1 ? data.Count - 1 : tickInfo.StartIndex;
                int EndIndex = tickInfo.StartIndex + VisibleCount > data.Count - 1 ? data.Count - 1 : tickInfo.StartIndex + VisibleCount;
                // max starts at 0, so the y range never goes below zero even when every volume is
                // NaN or missing.
                double max = 0;
                last_volume = 0;
                int count = 0;
                // The seed "0" never equals a date string, so the first tick always counts as a
                // new minute.
                string ticmin = "0";
                for (int index = StartIndex; index <= EndIndex; index++)
                {
                    DateTime date = dates[index];
                    if (data.ContainsKey(date))
                    {
                        string date_str = date.ToString("yyyyMMdd HH:mm");
                        if (!date_str.Equals(ticmin))
                        {
                            count++;
                            ticmin = date_str;
                        }
                        series.Add(date);
                        Dictionary<Field, FieldValue> fields = data[date];
                        // A missing field is read as NaN.
                        FieldValue volume_value, price_value;
                        double volume = fields.TryGetValue(QuoteFields.latest_transaction_volume, out volume_value) ? volume_value.ValueAsDouble() : double.NaN;
                        double price = fields.TryGetValue(QuoteFields.latest, out price_value) ? price_value.ValueAsDouble() : double.NaN;
                        // A NaN or MinValue volume repeats the previous tick's volume. A NaN price
                        // is passed on unchanged.
                        if (Double.IsNaN(volume) || volume == double.MinValue) volume = last_volume;
                        volume_series_data.points.Add(new column_point(0, volume, date, price, ""));
                        last_volume = volume;
                        if (volume > max) max = volume;
                    }
                }
                parent_canvas.axis_x.SetTickmins(count);
                parent_canvas.axis_y.show_unit = true;
                parent_canvas.axis_ya.show_unit = true;
                parent_canvas.axis_y.set_single_range(0, max);
                parent_canvas.axis_ya.set_single_range(0, max);
                // The scales and grid count must be set before plot_gridlines and plot_axes run,
                // or the redraw uses the previous slice.
                parent_canvas.axis_x.set_scales(series);
                parent_canvas.grid_lines.set_axis_count(series.Count);
                cal_y_axis_count();
                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();
                volume_series.series_data = volume_series_data;
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
        }
		
        /// <summary>
        /// No hover values for volume; both overloads give null, not an empty list.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            return null;
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            return null;
        }
    }
}

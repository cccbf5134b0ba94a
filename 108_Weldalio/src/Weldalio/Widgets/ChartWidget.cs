using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Markets = Weldalio.DataModel.Business.Markets;
using chart_family = Weldalio.Sdk.chart_family;

namespace Weldalio.Widgets
{
    /// <summary>
    /// One chart of a chart group (the trend, candle or tick view, or one of the panes under it),
    /// the widget ChartModule makes for WidgetKeys.Charting, for the chart groups.
    /// It shows a Chart, and its pack (the series, data requests and pushes of one
    /// indicator) is chosen by name: the indicator keys name the pack classes of this
    /// namespace, so set_series_pack makes the SecuritySeriesPack of that name. The security,
    /// data feed, zoom and cross-line summaries go to the pack.
    /// </summary>
    public class ChartWidget : Widget, ISecuritySettable, IZoomable, i_summaryable, i_zoominable
    {
        private static readonly ConcurrentDictionary<string, Type> pack_types = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Whether this chart answers for the group when the cross line's values are shown.</summary>
        public bool is_summary_reporter;
        public Chart core_chart;
        public SecuritySeriesPack _series_pack;
        private Security _security = Security.BadSecurity;

        public ChartWidget(ViewableModule parent_module) : base(parent_module)
        {
            FocusVisualStyle = null;
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            core_chart = new Chart();
            return new WidgetLayout { Content = core_chart };
        }

        /// <summary>
        /// The pack class a key names: a SecuritySeriesPack of this namespace with that name
        /// (letter case aside), or null when there is none.
        /// </summary>
        public static Type find_pack_type(string series_pack_name)
        {
            return pack_types.GetOrAdd(series_pack_name ?? "", name => typeof(ChartWidget).Assembly.GetTypes()
                .FirstOrDefault(t => t.Namespace == typeof(ChartWidget).Namespace && !t.IsAbstract
                    && typeof(SecuritySeriesPack).IsAssignableFrom(t) && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Makes the pack the key names, with the group arguments when its constructor takes them,
        /// and shows it; a key that names no pack keeps the current one.
        /// </summary>
        public void set_series_pack(string series_pack_name, chart_family family, bool is_main_series_in_group = false,
            int group_manager_id = -1, BasicChartType type = BasicChartType.index)
        {
            core_chart.canvas.ClipToBounds = true;
            core_chart._BasicChartType = type;
            group_id = group_manager_id;
            Type pack_type = find_pack_type(series_pack_name);
            if (pack_type != null)
            {
                ConstructorInfo in_group = pack_type.GetConstructor(new[] { typeof(ChartWidget), typeof(bool), typeof(int) });
                series_pack = (SecuritySeriesPack)(in_group != null
                    ? in_group.Invoke(new object[] { this, is_main_series_in_group, group_manager_id })
                    : Activator.CreateInstance(pack_type, this));
                if (series_pack is TrendAndMaPack && type != BasicChartType.mulit_period)
                    core_chart.RegisteredMulityTrend();
                // the big-trade pane is drawn over the trend chart
                if (series_pack is BigTradePack)
                    core_chart.canvas.SetBackgroundKey("Brush.Transparent");
            }
            if (series_pack != null)
                series_pack.family = family;
        }

        /// <summary>
        /// The chart group manager's id of the group this chart is in (-1: none), as set_series_pack was given.
        /// </summary>
        public int group_id { get; private set; } = -1;

        public void set_mask(chart_grid_mask chart_Grid_Mask)
        {
            core_chart.canvas.mask = chart_Grid_Mask;
        }

        public SecuritySeriesPack series_pack
        {
            get { return _series_pack; }
            set
            {
                _series_pack = value;
                core_chart.top_bar.Content = value.pack_name;
            }
        }

        public Security Security
        {
            get { return _security; }
            set
            {
                if (_security == value)
                    return;
                _security = value;
                series_pack.Security = value;
                // the grid lines of these markets' days are laid out as the Shanghai/Shenzhen day
                core_chart.canvas.axis_x.isSHfundBond = value.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB,
                        Markets.ShenzhenFund, Markets.ShanghaiFund, Markets.ShenzhenBond, Markets.ShanghaiBond, Markets.ShanghaiRisk);
            }
        }

        public Security security
        {
            get { return Security; }
            set { Security = value; }
        }

        public override void StartDataFeed()
        {
            series_pack.StartDataFeed();
        }

        public override void StopDataFeed()
        {
            series_pack.StopDataFeed();
        }

        public override void MarketChanged(string market)
        {
            series_pack.MarketChanged(market);
        }

        public void zoom_in(bool menu_is_show_cross_line, string sel_date)
        {
            (series_pack as IZoomable)?.zoom_in(menu_is_show_cross_line, sel_date);
        }

        public void zoom_out(bool menu_is_show_cross_line, string sel_date)
        {
            (series_pack as IZoomable)?.zoom_out(menu_is_show_cross_line, sel_date);
        }

        public void zoom_reset()
        {
            (series_pack as IZoomable)?.zoom_reset();
        }

        public bool is_can_zoom_in()
        {
            return (series_pack as i_zoominable)?.is_can_zoom_in() ?? false;
        }

        public void zoom_in(Rect rect)
        {
            (series_pack as i_zoominable)?.zoom_in(rect);
        }

        public DateTime get_date_time(double mouse_x)
        {
            return series_pack.get_date_time(mouse_x);
        }

        public List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            return series_pack.summary_from_position(mouse_x);
        }

        /// <summary>The values at date_time, with the point before it for the change.</summary>
        public List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time)
        {
            return series_pack.summary_from_position(date_time, series_pack.get_date_time_before(date_time));
        }
    }
}

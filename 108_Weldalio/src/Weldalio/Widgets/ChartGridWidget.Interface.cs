using System;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The chart grid's IQuotationChartSet members as the page and the drawing code read them
    /// (drawline_instance, the quotation pages): the partials hold them as get_/set_ methods, whose names
    /// a property of the same name would take, so they are answered here explicitly.
    /// </summary>
    public partial class ChartGridWidget
    {
        Grid IQuotationChartSet.dock_grid { set => set_dock_grid(value); }

        object IQuotationChartSet.cur_main_chart_widget => get_cur_main_chart_widget();

        object IQuotationChartSet.DrawingCanvas => get_DrawingCanvas();

        object IQuotationChartSet.candle_DrawingCanvas => get_candle_DrawingCanvas();

        object IQuotationChartSet.trend_DrawingCanvas => get_trend_DrawingCanvas();

        object IQuotationChartSet.cur_statistic => get_cur_statistic();

        ChartInfo IQuotationChartSet.chart_info { get => get_chart_info(); set => set_chart_info(value); }

        /// <summary>Raised with the security the grid moved to, for the window that holds it.</summary>
        public event SendSecurityInfoMessage SendProcessMessage;

        /// <summary>The security of the chart shown (the trend, candle or tick group), else the grid's.</summary>
        public Security GetFocusedWidgetSecurity()
        {
            return (get_cur_main_chart_widget() as ISecuritySettable)?.Security ?? Security;
        }

        /// <summary>The tab bar is laid out again, so its tab names follow the new language (when next shown, if hidden).</summary>
        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                language_changed_while_hidden = true;
                return true;
            }
            bNeedResetTablist = true;
            Dispatcher.Invoke((Action)(() => update_security_tab_by_list_box(false, is_show_period_combobox(false), true)));
            return true;
        }
    }
}

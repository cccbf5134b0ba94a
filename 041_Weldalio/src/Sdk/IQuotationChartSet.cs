using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The chart grid of a quotation page (intraday, candle and tick charts under one tab bar), as
    /// the pages that hold it drive it.
    /// </summary>
    public interface IQuotationChartSet
    {
        /// <summary>
        /// Shows the chart a page code names ("TREND", a period key, ...); false when the code
        /// names none.
        /// </summary>
        bool change_page(string code);

        /// <summary>
        /// The indicator packs of the intraday chart.
        /// </summary>
        HashSet<string> TrendIndicator { get; set; }

        /// <summary>
        /// The indicator packs of the candle chart.
        /// </summary>
        HashSet<string> CandleIndicator { get; set; }

        /// <summary>
        /// Whether the chart shown lets the page show its panels around it.
        /// </summary>
        bool IsArroundContainerSupport { get; }

        /// <summary>
        /// The list the chart steps through (page up and down) and the security shown from it.
        /// </summary>
        void set_lastSecurities(ICollection<Security> securities, Security currentsecurity);

        /// <summary>
        /// The grid the chart's floating windows dock in.
        /// </summary>
        Grid dock_grid { set; }

        /// <summary>
        /// The chart group shown now (the drawing code reads its main chart).
        /// </summary>
        object cur_main_chart_widget { get; }

        /// <summary>
        /// The drawing canvas of the chart shown, of the candle chart and of the intraday chart.
        /// </summary>
        object DrawingCanvas { get; }

        object candle_DrawingCanvas { get; }

        object trend_DrawingCanvas { get; }

        /// <summary>
        /// The range-statistic window of the chart shown.
        /// </summary>
        object cur_statistic { get; }

        /// <summary>
        /// Shows the candle chart's range statistic again from its stored start and end.
        /// </summary>
        void load_statistic_in_Candle();

        /// <summary>
        /// Shows or hides the moving-average lines of the chart shown (the quotation page's toggle).
        /// </summary>
        void change_ma_show();

        /// <summary>
        /// The selected chart tab and its period, as a sub-page hands it on to the next one.
        /// </summary>
        ChartInfo chart_info { get; set; }

        /// <summary>
        /// Whether the intraday, candle or tick chart is the one shown (the quotation page asks
        /// before it steps periods or records the page's period).
        /// </summary>
        bool TrendVisibility { get; }

        bool CandleVisibility { get; }

        bool TickVisibility { get; }

        /// <summary>
        /// The candle chart's period holder.
        /// </summary>
        IPeriodSettable get_period_settable();

        /// <summary>
        /// Shows the given period and its tab button (the pack name, when given, is the
        /// multi-chart cells' indicator to show with it).
        /// </summary>
        void change_period_and_button(Period period, string pack_name);

        /// <summary>
        /// Moves the candle chart's time axis to the given time (stepping to the next or previous
        /// candle first when the cross line moves).
        /// </summary>
        void get_datetime(DateTime datetime, bool is_page_up_or_down, bool is_move_cross);
    }
}

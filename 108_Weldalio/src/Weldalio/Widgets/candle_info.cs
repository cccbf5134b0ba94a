/*
 * Per-chart-group layout and loading state, fetched by group id through candle_instance; indicator
 * packs read its plot start index, bar spacing and bar width to align their panes with the main
 * candles.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Widgets;
using Weldalio.Sdk.Misc;

namespace Weldalio.Widgets
{
    public class candle_info
    {
        public int m_total_count = 0;
        /// <summary>
        /// Starts at -1; drawing loops skip negative indices.
        /// </summary>
        public int m_plot_start_index = -1;
        public bool m_is_need_request = false;
        public bool m_is_data_to_left_end = false;
        public bool m_is_candle_reply = false;
        public DateTime m_zoom_in_out_sel_date = new DateTime(1, 1, 1);
        public bool is_need_zoom_kline = false;
        public bool is_zooming_kline = false;
        public double interval_width = 2;
        public double point_width = 5;
        public int m_visble_kline_count = 0;
        public RightArgs right_opt = new RightArgs() { Status = RightStatus.Inactive };
    }
}

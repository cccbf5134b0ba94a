using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

namespace Weldalio.Widgets
{
    /// <summary>
    /// State the candle charts share: each chart group's candle_info
    /// (zoom, first visible candle, request state), made on the group's first ask; the locked
    /// zoom; the candle drag in progress (one at a time, whichever pack it started on); when each
    /// group last asked for ticks; and which codes the server marked as margin-trading or
    /// connect-eligible.
    /// </summary>
    public class candle_instance
    {
        private static readonly candle_instance instance = new candle_instance();
        private readonly Dictionary<int, candle_info> group_candle_infos = new Dictionary<int, candle_info>();

        public lock_candle_zoom_info lock_candle_zoom_info = new lock_candle_zoom_info();
        /// <summary>Whether the candle chart leaves its right end blank while it waits for data.</summary>
        public bool show_blank;
        public bool is_state_in_draging;
        public Point mouse_drag_src_point = new Point(-1, -1);
        public SecuritySeriesPack draging_pack;
        public Dictionary<int, DateTime> dic_groupid_to_pre_request_tick_count = new Dictionary<int, DateTime>();
        public Dictionary<string, bool> dic_code_is_lgt = new Dictionary<string, bool>();
        public Dictionary<string, bool> dic_code_is_rzrq = new Dictionary<string, bool>();
        /// <summary>Runs from the first use; the candle series log their drawing times against it.</summary>
        public Stopwatch stopwatch = Stopwatch.StartNew();

        public static candle_instance get_instance()
        {
            return instance;
        }

        /// <summary>The group's candle state, made the first time the group asks.</summary>
        public candle_info get_candle_info(int group_manager_id)
        {
            lock (group_candle_infos)
            {
                if (!group_candle_infos.TryGetValue(group_manager_id, out candle_info info))
                    group_candle_infos[group_manager_id] = info = new candle_info();
                return info;
            }
        }
    }
}

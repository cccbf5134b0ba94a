/*
 * Keeps one process-wide registry that maps group ids to the series packs of each chart group, and
 * hands out new group ids.
 */
using System.Collections.Generic;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using System.Windows.Controls;
using System.ComponentModel.Composition.Hosting;

namespace Module.Charting
{
    /// <summary>
    /// One group's main series pack plus the other packs in it; the set ignores duplicates.
    /// </summary>
    public class GroupGather
    {
        public SecuritySeriesPack main_serise = null;
        public HashSet<SecuritySeriesPack> all_other_serise = new HashSet<SecuritySeriesPack>();
    }

    public class ChartGroupManager
    {
        private ChartGroupManager()
        {

        }
        public bool lock_float_window_update = false;
        static ChartGroupManager instance = null;
        public Dictionary<int, GroupGather> m_dic_group_id_to_series_pack = new Dictionary<int, GroupGather>();
        int group_id = 0;
        public static ChartGroupManager get_instance()
        {
            if (instance == null)
            {
                instance = new ChartGroupManager();
            }
            return instance;
        }
          
        /// <summary>
        /// Counts up from 1 and wraps back to 1 after 100000, so ids stay in 1 to 100000 and can
        /// repeat after that many calls.
        /// </summary>
        public int get_new_group_id()
        {
            group_id++;
            if (group_id > 100000)
                group_id = 1;
            return group_id;
        }
 
    }
}
